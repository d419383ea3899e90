/*
 * Decides what happens when a page starts a download. With an override Action set, the action runs
 * instead of saving, and the CEF callback is disposed without being used. Otherwise the save
 * dialog opens with the suggested file name. The override can be swapped at any time through
 * CallbackOverride.
 */
using System;
using CefSharp;

namespace ChromeBrowser
{
	public class CustomDownloadHandler : IDownloadHandler
	{
		private Action _callbackOverride;

		public CustomDownloadHandler()
		{
			_callbackOverride = null;
		}
		public CustomDownloadHandler(Action callbackOverride)
		{
			_callbackOverride = callbackOverride;
		}

		public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
		{
			if (_callbackOverride != null)
			{
				// Continue is never called on this path, so no file is written.
				using (callback)
				{
					_callbackOverride();
				}
			}
			else
			{
				if (callback.IsDisposed)
				{
					return;
				}
				using (callback)
				{
					callback.Continue(downloadItem.SuggestedFileName, showDialog: true);
				}
			}
		}

		public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
		{

		}

		public Action CallbackOverride
		{
			set
			{
				_callbackOverride = value;
			}
			get
			{
				return _callbackOverride;
			}
		}
	}
}
