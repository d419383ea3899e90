/*
 * Configures and starts the CefSharp offscreen runtime for the process, and offers helpers that
 * warm it up by loading a page in a windowless browser. Initialize builds CefSettings from the
 * caller's flags and the static high-DPI switch. It then registers the two schemes served from
 * memory by CustomResourceRequestHandler and calls Cef.Initialize. Uninitialize shuts the runtime
 * down. EnableHighDPISupport only has an effect if it is set before Initialize runs.
 */
using System;
using System.Threading.Tasks;
using CefSharp;
using CefSharp.OffScreen;
using cyviRix.Prm.Client.Data;

namespace ChromeBrowser
{
	public class ChromeBrowserSettings
	{
		public bool enableDebug { get; set; }

		public bool enableHardwareAcceleration { get; set; }

	}

	public static class ChromeBrowserUtil
	{
		private static bool enableHighDPISupport = false;

		public static void Initialize(ChromeBrowserSettings browserSettings)
		{
			CefSettings settings = new CefSettings
			{
				LogSeverity = LogSeverity.Disable,
				WindowlessRenderingEnabled = true
			};

			settings.CefCommandLineArgs.Add("enable-media-stream", "1");

			if (browserSettings.enableDebug)
			{
				settings.LogSeverity = LogSeverity.Error;
				// With debugging on, errors are logged and DevTools can be reached on the fixed
				// port 9222.
				settings.RemoteDebuggingPort = 9222;
			}

			if (enableHighDPISupport)
			{
				Cef.EnableHighDPISupport();
			}

			// Command-line switches are read at Cef.Initialize, so this choice holds for the whole
			// runtime.
			if (!browserSettings.enableHardwareAcceleration)
			{
				settings.CefCommandLineArgs.Add("disable-gpu", "");
			}

			// The schemes must be registered before Cef.Initialize, or the largehtml and largepdf
			// URLs loaded by PrmChromeBrowser would not reach the custom handler.
			SetupCustomSchemes(settings);

			CefSharpSettings.SubprocessExitIfParentProcessClosed = true;
			CefSharpSettings.WcfEnabled = true;
			CefSharpSettings.WcfTimeout = TimeSpan.FromMilliseconds(500);
			Cef.Initialize(settings);
		}

		private static void SetupCustomSchemes(CefSettings cefSettings)
		{
			cefSettings.RegisterScheme(new CefCustomScheme()
			{
				SchemeName = CustomResourceRequestHandler.HtmlScheme,
			});
			cefSettings.RegisterScheme(new CefCustomScheme()
			{
				SchemeName = CustomResourceRequestHandler.PdfScheme
			});
		}

		public static void Uninitialize()
		{ 
			Cef.Shutdown();
		}

		public static bool EnableHighDPISupport
		{
			set
			{
				enableHighDPISupport = value;
			}
			get
			{
				return enableHighDPISupport;
			}
		}

		/// <summary>
		/// Returns false without loading anything when preloadFiles is false; otherwise it returns
		/// the result of loading the start page URL.
		/// </summary>
		public static async Task<bool> PreloadStartPage(bool preloadFiles = true)
		{
			if (!preloadFiles)
			{
				return false;
			}
			return await Preload(MobileSetup.PrmWebIndexUrl);
		}

		public static async Task<bool> Preload(string url)
		{
			return await WindowlessBrowser.LoadSingleUrlThenClose(url);
		}
	}
}
