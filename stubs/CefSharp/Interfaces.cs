// A stand-in for CefSharp: the interfaces, enums and event arguments that ChromeBrowser uses. See README.md.
using System;
using System.Collections.Specialized;
using System.Security.Cryptography.X509Certificates;

namespace CefSharp
{
	public interface IWebBrowser
	{
		event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
		IBrowser GetBrowser();
	}

	public interface IBrowser
	{
		bool IsPopup { get; }
		void Reload();
	}

	public interface IRequest
	{
		string Url { get; }
		string ReferrerUrl { get; }
		TransitionType TransitionType { get; }
		NameValueCollection Headers { get; set; }
	}

	public interface IRequestHandler
	{
		bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);
		IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling);
		bool OnSelectClientCertificate(IWebBrowser chromiumWebBrowser, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback);
	}

	public interface IResourceRequestHandler
	{
		CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback);
		IResourceHandler GetResourceHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request);
	}

	public interface IDownloadHandler
	{
		void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);
	}

	public interface IBeforeDownloadCallback : IDisposable
	{
		bool IsDisposed { get; }
		void Continue(string downloadPath, bool showDialog);
	}

	public interface IContextMenuHandler
	{
		void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
		bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);
	}

	public interface IMenuModel
	{
		int Count { get; }
		void Clear();
		void AddItem(CefMenuCommand commandId, string label);
		CefMenuCommand GetCommandIdAt(int index);
		string GetLabelAt(int index);
	}

	public interface IFocusHandler
	{
		void OnGotFocus(IWebBrowser chromiumWebBrowser, IBrowser browser);
	}

	// Types that only stand in the signatures that ChromeBrowser implements.
	public interface IFrame { }
	public interface IResourceHandler { }
	public interface ILifeSpanHandler { }
	public interface IPopupFeatures { }
	public interface IWindowInfo { }
	public interface IBrowserSettings { }
	public interface IContextMenuParams { }
	public interface IRunContextMenuCallback { }
	public interface IDownloadItemCallback { }
	public interface IAuthCallback { }
	public interface ISslInfo { }
	public interface IRequestCallback { }
	public interface ISelectClientCertificateCallback : IDisposable { }
	public enum TransitionType { }
	public enum CefEventFlags { }
	public enum WindowOpenDisposition { }
	public enum CefTerminationStatus { }

	/// <summary>
	/// Only Continue is defined; CefSharp also has Cancel and ContinueAsync.
	/// </summary>
	public enum CefReturnValue
	{
		Continue
	}

	/// <summary>
	/// CustomFirst is 1000 here but 26500 in CefSharp, so command ids built on it differ.
	/// </summary>
	public enum CefMenuCommand
	{
		CustomFirst = 1000
	}

	/// <summary>
	/// These are 0 and 1 here, while CefSharp uses Chromium's negative net error numbers.
	/// </summary>
	public enum CefErrorCode
	{
		Failed,
		UnknownUrlScheme
	}

	/// <summary>
	/// Carries no Address here, unlike CefSharp's, which carries the new address.
	/// </summary>
	public class AddressChangedEventArgs : EventArgs
	{
	}

	/// <summary>
	/// Only IsLoading is carried; CefSharp's also has CanGoBack, CanGoForward and the browser.
	/// </summary>
	public class LoadingStateChangedEventArgs : EventArgs
	{
		public LoadingStateChangedEventArgs(bool isLoading)
		{
			IsLoading = isLoading;
		}

		public bool IsLoading { get; }
	}

	public class LoadErrorEventArgs : EventArgs
	{
		public LoadErrorEventArgs(CefErrorCode errorCode, string errorText)
		{
			ErrorCode = errorCode;
			ErrorText = errorText;
		}

		public CefErrorCode ErrorCode { get; }
		public string ErrorText { get; }
	}

	// No JavaScript runs here, so these are never raised.
	public class ConsoleMessageEventArgs : EventArgs
	{
		public string Message { get; }
		public string Source { get; }
		public int Line { get; }
	}

	public class StatusMessageEventArgs : EventArgs
	{
		public string Value { get; }
	}
}
