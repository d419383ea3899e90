using CefSharp;
using CefSharp.WinForms;


namespace ChromeBrowser
{
	public class CustomMenuHandler : IContextMenuHandler
	{
		/// <summary>
		/// Ids start above CustomFirst so they cannot collide with CEF's built-in commands.
		/// </summary>
		private const CefMenuCommand ShowDevToolsCommand = CefMenuCommand.CustomFirst + 1;
		private const CefMenuCommand ReloadPageCommand = CefMenuCommand.CustomFirst + 2;
		private const CefMenuCommand OpenInDefaultBrowserCommand = CefMenuCommand.CustomFirst + 29;

		private PrmChromeBrowser _parent;
		public CustomMenuHandler()
		{
		}

		public CustomMenuHandler(PrmChromeBrowser parent)
		{
			_parent = parent;
		}

		public void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
		{
			// The default menu is replaced entirely. With no parent, or with neither debugging nor
			// support mode on, the model stays empty and no menu is shown.
			model.Clear(); //Remove all menu options

			//Add new menu options

			if ((_parent != null) && _parent.doesAllowDebuging())
			{
				model.AddItem(ShowDevToolsCommand, "Show DevTools"); //Add a new option for showing DevTools
				model.AddItem(ReloadPageCommand, "Reload Page"); //Add a new option for reloading the page
				model.AddItem(OpenInDefaultBrowserCommand, "Open in Default Browser"); //Add a new option for opening in Default Browser page
				return;
			}
			
			// Support mode offers only DevTools.
			if (_parent != null && _parent.IsCefSupportMode)
			{
				model.AddItem(ShowDevToolsCommand, "Show DevTools");
			}

		}

		public bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
		{
			if (commandId == ShowDevToolsCommand)
			{
				browser.ShowDevTools(); //Show the DevTools
			}
			else if (commandId == ReloadPageCommand)
			{
				browser.Reload();
				// Once this reload finishes loading, OnLoadingStateChanged also asks the parent to
				// reload through its mobile browser.
				browserControl.LoadingStateChanged += OnLoadingStateChanged;
			}
			else if (commandId == OpenInDefaultBrowserCommand && _parent != null && _parent.doesAllowDebuging())
			{
				// Runs only if debugging is still allowed at the moment the command is chosen.
				_parent.launchDebug();
			}

			return false; //Return true if handled here, false if CefSharp should process the event
		}

		private void OnLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
		{
			// Acts on the first finished load and then unsubscribes, so each Reload Page choice
			// triggers at most one parent reload.
			if (!e.IsLoading)
			{
				var browser = sender as IWebBrowser;
				if (browser != null)
				{
					browser.LoadingStateChanged -= OnLoadingStateChanged;
				}
				if (_parent != null)
				{
					_parent.ReloadPage();
				}
			}
		}

		public void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
		{
			
		}
		public bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
		{
			return false; //Return true to handle your own context menu
		}
	}
}
