// A stand-in for CefSharp.OffScreen: a browser with no window that loads through BrowserCore. See README.md.
using System;

namespace CefSharp.OffScreen
{
	public class ChromiumWebBrowser : IWebBrowser, IDisposable
	{
		private readonly BrowserCore core;

		public ChromiumWebBrowser()
		{
			core = new BrowserCore(this);
		}

		public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged { add { core.LoadingStateChanged += value; } remove { core.LoadingStateChanged -= value; } }
		public event EventHandler<LoadErrorEventArgs> LoadError { add { core.LoadError += value; } remove { core.LoadError -= value; } }

		public void Load(string url)
		{
			core.Load(url);
		}

		public IBrowser GetBrowser()
		{
			return core;
		}

		// Chromium's browser is not here, so there is nothing to free.
		public void Dispose()
		{
		}
	}
}
