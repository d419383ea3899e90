/*
 * Exposes one shared RuntimeContext, created once, whose mobile URL can be set.
 */
namespace cyviRix.Prm.Client.Data
{
	public static class PrmApplication
	{
		public static RuntimeContext RuntimeContext { get; } = new RuntimeContext();
	}

	public class RuntimeContext
	{
		public string MobileUrl { get; set; }
	}
}
