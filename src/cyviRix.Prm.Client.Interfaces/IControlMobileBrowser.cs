/*
 * Declares a single operation for reloading a mobile browser's current page.
 */
namespace cyviRix.Prm.Client.Interfaces
{
	public interface IControlMobileBrowser
	{
		void ReloadCurrentPage();
	}
}
