/*
 * Keeps one settable, process-wide URL string, null until assigned.
 */
namespace cyviRix.Prm.Client.Data
{
	public static class MobileSetup
	{
		public static string PrmWebIndexUrl { get; set; }
	}
}
