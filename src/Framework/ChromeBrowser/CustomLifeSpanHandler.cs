/*
 * Keeps CefSharp's default browser lifetime: popups are allowed and created by CEF itself, and
 * close requests go ahead normally.
 */
using CefSharp;

namespace ChromeBrowser
{
	public class CustomLifeSpanHandler : ILifeSpanHandler
	{
		public bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName,
			WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo,
			IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
		{
			// A null new browser together with false tells CEF to create the popup window on its
			// own.
			newBrowser = null;
			return false;
		}

		public void OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
		{
		}

		public bool DoClose(IWebBrowser browserControl, IBrowser browser)
		{
			// False lets the normal close sequence continue.
			return false;
		}

		public void OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
		{
		}

	}
}
