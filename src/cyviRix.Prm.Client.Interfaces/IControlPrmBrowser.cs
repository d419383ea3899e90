/*
 * Declares what a browser control exposes: its parent form, disposal state and control creation.
 */
namespace cyviRix.Prm.Client.Interfaces
{
	public interface IControlPrmBrowser
	{
		IPrmForm ParentForm { get; set; }
		bool IsDisposed { get; }
		void CreateControl();
	}
}
