// A stand-in for CefSharp.WinForms: a Control that loads through BrowserCore and draws no page. See README.md.
using System;
using System.Windows.Forms;
using CefSharp.JavascriptBinding;

namespace CefSharp.WinForms
{
	public class ChromiumWebBrowser : Control, IWebBrowser
	{
		private readonly BrowserCore core;
		private readonly string initialAddress;

		public ChromiumWebBrowser(string address)
		{
			core = new BrowserCore(this);
			initialAddress = address;
		}

		public event EventHandler IsBrowserInitializedChanged;
		public event EventHandler<AddressChangedEventArgs> AddressChanged { add { core.AddressChanged += value; } remove { core.AddressChanged -= value; } }
		public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged { add { core.LoadingStateChanged += value; } remove { core.LoadingStateChanged -= value; } }
		public event EventHandler<LoadErrorEventArgs> LoadError { add { core.LoadError += value; } remove { core.LoadError -= value; } }
		// No JavaScript runs here, so these are never raised.
		public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage { add { } remove { } }
		public event EventHandler<StatusMessageEventArgs> StatusMessage { add { } remove { } }

		public IRequestHandler RequestHandler { get { return core.RequestHandler; } set { core.RequestHandler = value; } }
		public IDownloadHandler DownloadHandler { get { return core.DownloadHandler; } set { core.DownloadHandler = value; } }
		public IContextMenuHandler MenuHandler { get; set; }
		public ILifeSpanHandler LifeSpanHandler { get; set; }
		public IFocusHandler FocusHandler { get; set; }
		public JavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();
		public bool IsBrowserInitialized { get; private set; }
		public string Address => core.Address;

		public void Load(string url)
		{
			core.Load(url);
		}

		public IBrowser GetBrowser()
		{
			return core;
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// Reports the browser ready as soon as the window handle exists, where CefSharp waits
			// until Chromium has created its browser.
			IsBrowserInitialized = true;
			IsBrowserInitializedChanged?.Invoke(this, EventArgs.Empty);
			if (!string.IsNullOrEmpty(initialAddress))
			{
				Load(initialAddress);
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			FocusHandler?.OnGotFocus(this, core);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button != MouseButtons.Right || MenuHandler == null)
			{
				return;
			}
			// The menu is built from the handler's model on right mouse-up, with a null frame and
			// null parameters, where CefSharp passes both.
			MenuModel model = new MenuModel();
			MenuHandler.OnBeforeContextMenu(this, core, null, null, model);
			if (model.Count == 0)
			{
				return;
			}
			ContextMenuStrip menu = new ContextMenuStrip();
			for (int i = 0; i < model.Count; i++)
			{
				CefMenuCommand commandId = model.GetCommandIdAt(i);
				menu.Items.Add(model.GetLabelAt(i), null, (sender, args) => MenuHandler.OnContextMenuCommand(this, core, null, null, commandId, default(CefEventFlags)));
			}
			menu.Show(this, e.Location);
		}
	}
}

namespace CefSharp.WinForms.Internals
{
	public class DefaultFocusHandler : IFocusHandler
	{
		public virtual void OnGotFocus(IWebBrowser chromiumWebBrowser, IBrowser browser)
		{
		}
	}
}
