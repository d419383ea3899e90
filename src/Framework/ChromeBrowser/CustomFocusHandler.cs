/*
 * When the main (non-popup) browser gains focus, focus moves to the control that contains
 * PrmChromeBrowser, on the UI thread, before CefSharp's default focus handling runs.
 */
using CefSharp;
using CefSharp.WinForms.Internals;

namespace ChromeBrowser
{
	public class CustomFocusHandler : DefaultFocusHandler
	{
		private readonly PrmChromeBrowser _parent;

		public CustomFocusHandler(PrmChromeBrowser parent)
		{
			_parent = parent;
		}

		private void FocusParentControl()
		{
			_parent.Parent.Focus();
		}

		public override void OnGotFocus(IWebBrowser chromiumWebBrowser, IBrowser browser)
		{
			if (!browser.IsPopup)
			{
				_parent.InvokeOnUiThreadIfRequired(FocusParentControl);
			}
			base.OnGotFocus(chromiumWebBrowser, browser);
		}
	}
}
