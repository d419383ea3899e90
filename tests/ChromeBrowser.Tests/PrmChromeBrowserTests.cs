/*
 * xUnit tests that host PrmChromeBrowser on a PrmForm and load pages from a local TestServer. The
 * tests cover loading, navigation, headers, redirects, the context menu, downloads, preloading and
 * logging. xUnit makes a new instance for each test, so every test gets its own form and server,
 * and Dispose tears them down. The private helpers Show, Load, Wait and Pump keep pumping Windows
 * messages on the test thread until a condition holds, so browser events can be raised and seen.
 * Tests change static state such as ChromeBrowserUtil initialization, MobileUrl and
 * PrmWebIndexUrl, so the assembly attribute makes them run one at a time.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp;
using cyviRix.Framework.Util;
using cyviRix.Prm.Client.Data;
using cyviRix.Prm.Client.Interfaces;
using cyviRix.Prm.Client.UI.BaseControls;
using Framework.WCFExtensions;
using log4net.Appender;
using log4net.Config;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ChromeBrowser.Tests
{
	public class PrmChromeBrowserTests : IDisposable
	{
		private readonly TestServer server = new TestServer();
		private readonly PrmForm form = new PrmForm();

		/// <summary>
		/// Runs after each test, and Uninitialize is called even when the test never initialized
		/// ChromeBrowserUtil.
		/// </summary>
		public void Dispose()
		{
			form.Dispose();
			server.Dispose();
			ChromeBrowserUtil.Uninitialize();
		}

		[Fact]
		public void LoadHtmlAndLoadPdfAreServedThroughTheRegisteredSchemes()
		{
			// With default settings, Initialize is expected to set CefSharpSettings.WcfTimeout to
			// 500 ms.
			ChromeBrowserUtil.Initialize(new ChromeBrowserSettings());
			Assert.Equal(TimeSpan.FromMilliseconds(500), CefSharpSettings.WcfTimeout);
			PrmChromeBrowser browser = new PrmChromeBrowser();
			// LoadHtml is called before the browser is shown, so its task can only finish once
			// Show lets the browser initialize.
			Task<bool> loading = browser.LoadHtml("<p>html</p>");
			Load(browser, () => Show(browser));
			Assert.True(Wait(loading));
			Assert.Equal("largehtml://x", browser.Address);
			Assert.Equal("<p>html</p>", Source(browser));
			Load(browser, () => Wait(browser.LoadPdf(Encoding.UTF8.GetBytes("%PDF-1.4"))));
			Assert.Equal("largepdf://x", browser.Address);
			Assert.Equal("%PDF-1.4", Source(browser));

			// Uninitializing removes the registered schemes, so the next LoadHtml is expected to
			// fail with UnknownUrlScheme.
			ChromeBrowserUtil.Uninitialize();
			LoadErrorEventArgs error = null;
			browser.Browser.LoadError += (sender, e) => error = e;
			Load(browser, () => Wait(browser.LoadHtml("<p>other</p>")));
			Assert.Equal(CefErrorCode.UnknownUrlScheme, error.ErrorCode);
		}

		[Fact]
		public void NavigateToUrlWaitsForTheBrowserThenLoadsAtOnce()
		{
			PrmChromeBrowser browser = new PrmChromeBrowser();
			int navigated = 0, addressChanged = 0;
			browser.Navigated += (sender, e) => navigated++;
			browser.AddressChanged += (sender, e) => addressChanged++;
			// Before initialization NavigateToUrl returns false and keeps the URL, and Show then
			// loads it and raises Navigated and AddressChanged once each.
			Assert.False(browser.NavigateToUrl(server.Url + "first"));
			Load(browser, () => Show(browser));
			Assert.Equal(1, navigated);
			Assert.Equal(1, addressChanged);
			Assert.Equal(server.Url + "first", browser.Address);
			Assert.Equal("<html>/first</html>", Source(browser));

			// Once the browser is initialized, the load starts at once and returns true, and
			// Navigated stays at 1.
			Load(browser, () => Assert.True(browser.NavigateToUrl(server.Url + "second")));
			Assert.Equal(server.Url + "second", browser.Address);
			Assert.Equal(1, navigated);
		}

		[Fact]
		public void HeadersGoOnlyToUrlsUnderTheirBaseUrl()
		{
			PrmChromeBrowser browser = Show(new PrmChromeBrowser());
			// Both headers are kept under the same base URL, so a request under "api" carries both
			// of them.
			browser.SetHeader(server.Url + "api", "X-Token", "secret");
			browser.SetHeader(server.Url + "api", "X-User", "me");
			// URLs under MobileUrl are expected to get CustomSessionId instead of the headers
			// registered for other bases.
			PrmApplication.RuntimeContext.MobileUrl = server.Url + "mobile";
			Load(browser, () => browser.NavigateToUrl(server.Url + "api/page"));
			Load(browser, () => browser.NavigateToUrl(server.Url + "mobile/page"));
			// Removes every header for the base URL, so the later "api/cleared" request carries
			// none.
			browser.ClearHeaderUrl(server.Url + "api");
			Load(browser, () => browser.NavigateToUrl(server.Url + "api/cleared"));

			// A header that was not sent reads as null from the stored NameValueCollection.
			Assert.Equal("secret", server.Requests["/api/page"]["X-Token"]);
			Assert.Equal("me", server.Requests["/api/page"]["X-User"]);
			Assert.Null(server.Requests["/api/page"]["CustomSessionId"]);
			Assert.Null(server.Requests["/mobile/page"]["X-Token"]);
			Assert.Equal(ExceptionMarshallingMessageInspector.CustomSessionId.ToString(), server.Requests["/mobile/page"]["CustomSessionId"]);
			Assert.Null(server.Requests["/api/cleared"]["X-Token"]);
		}

		[Fact]
		public void ServerRedirectRaisesRedirectedUnlessTheCallbackStopsIt()
		{
			PrmChromeBrowser browser = Show(new PrmChromeBrowser());
			string redirectedTo = null;
			browser.Redirected += (sender, e) => redirectedTo = e.Url;
			Load(browser, () => browser.NavigateToUrl(server.Url + "redirect"));
			Assert.Equal(server.Url + "page", redirectedTo);
			Assert.Equal(server.Url + "page", browser.Address);

			// Clearing the controls leaves only the second browser on the form. Clearing the
			// requests makes the "/page" check apply only to that browser.
			form.Controls.Clear();
			server.Requests.Clear();
			bool asked = false;
			// The lambda returns the value of isRedirect, so it lets the first request through and
			// returns true for the redirect, which the test expects to cancel it.
			PrmChromeBrowser stopping = Show(new PrmChromeBrowser(new PrmChromeBrowser.AdditionalParameters
			{
				OnBeforeBrowseCallback = (chromium, cefBrowser, frame, request, userGesture, isRedirect) => asked = isRedirect
			}));
			bool redirected = false;
			stopping.Redirected += (sender, e) => redirected = true;
			Load(stopping, () => stopping.NavigateToUrl(server.Url + "redirect"));
			Assert.True(asked);
			Assert.False(redirected);
			Assert.False(server.Requests.ContainsKey("/page"));
			Assert.Null(stopping.Address);
		}

		[Fact]
		public void ContextMenuOffersDebugItemsOnlyWhenAllowed()
		{
			PrmChromeBrowser browser = Show(new PrmChromeBrowser());
			// The menu is expected to be empty by default. IsCefSupportMode adds only DevTools,
			// and UpdateDebuging(true) adds two more items.
			Assert.Empty(Labels(browser));
			browser.IsCefSupportMode = true;
			Assert.Equal(new[] { "Show DevTools" }, Labels(browser));
			int debugged = 0;
			browser.UpdateDebuging(true, () => debugged++);
			Assert.Equal(new[] { "Show DevTools", "Reload Page", "Open in Default Browser" }, Labels(browser));

			// With a MobileBrowser set, the item at index 1 ("Reload Page") is expected to call
			// ReloadCurrentPage and also request "/page" again.
			MobileBrowser mobile = new MobileBrowser();
			browser.MobileBrowser = mobile;
			Load(browser, () => browser.NavigateToUrl(server.Url + "page"));
			server.Requests.Clear();
			Command(browser, 1);
			Pump(() => mobile.Reloaded == 1);
			Assert.True(server.Requests.ContainsKey("/page"));
			// The item at index 2 is expected to run the action passed to UpdateDebuging exactly
			// once.
			Command(browser, 2);
			Assert.Equal(1, debugged);
		}

		[Fact]
		public void AttachmentCallsTheCurrentPdfDownloadCallback()
		{
			int first = 0, second = 0;
			// The callback from the constructor handles the first attachment. After
			// UpdatePdfDownloadCallback only the new one runs, so each counter ends at 1.
			PrmChromeBrowser browser = Show(new PrmChromeBrowser(new PrmChromeBrowser.AdditionalParameters { PdfDownloadCallback = () => first++ }));
			Load(browser, () => browser.NavigateToUrl(server.Url + "download"));
			browser.UpdatePdfDownloadCallback(() => second++);
			Load(browser, () => browser.NavigateToUrl(server.Url + "download"));
			Assert.Equal(1, first);
			Assert.Equal(1, second);
		}

		[Fact]
		public void PreloadStartPageTellsWhetherTheStartPageLoaded()
		{
			// Passing false returns false with no request made. The default call loads the index
			// and returns true, and an unreachable port gives false.
			MobileSetup.PrmWebIndexUrl = server.Url + "index";
			Assert.False(Wait(ChromeBrowserUtil.PreloadStartPage(false)));
			Assert.Empty(server.Requests);
			Assert.True(Wait(ChromeBrowserUtil.PreloadStartPage()));
			Assert.True(server.Requests.ContainsKey("/index"));
			MobileSetup.PrmWebIndexUrl = "http://127.0.0.1:1/index";
			Assert.False(Wait(ChromeBrowserUtil.PreloadStartPage()));
		}

		[Fact]
		public void DebugEventsLogLoadErrorsToCefConsole()
		{
			// Captures log events in memory, then expects a "CefConsole" entry that starts with
			// the name passed to SetupBrowserDebugEvents and the error code.
			MemoryAppender appender = new MemoryAppender();
			BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(Logging).Assembly), appender);
			PrmChromeBrowser browser = Show(new PrmChromeBrowser());
			browser.SetupBrowserDebugEvents("Main");
			Load(browser, () => browser.NavigateToUrl("unknown://page"));
			Assert.Contains(appender.GetEvents(), e => e.LoggerName == "CefConsole" && e.RenderedMessage.StartsWith("Main  ERROR CODE: UnknownUrlScheme"));
		}

		private class MobileBrowser : IControlMobileBrowser
		{
			/// <summary>
			/// Counts ReloadCurrentPage calls so the context-menu test can wait for one.
			/// </summary>
			public int Reloaded;

			public void ReloadCurrentPage()
			{
				Reloaded++;
			}
		}

		/// <summary>
		/// Adding the browser to the shown form creates it. The helper then pumps until it is
		/// initialized and returns the same instance, so calls can be chained.
		/// </summary>
		private PrmChromeBrowser Show(PrmChromeBrowser browser)
		{
			form.Controls.Add(browser);
			form.Show();
			Pump(() => browser.Browser.IsBrowserInitialized);
			return browser;
		}

		/// <summary>
		/// Calls the menu handler directly with a null frame and null parameters, and builds a new
		/// model each time so it reflects the browser's current flags.
		/// </summary>
		private static MenuModel Menu(PrmChromeBrowser browser)
		{
			MenuModel model = new MenuModel();
			browser.Browser.MenuHandler.OnBeforeContextMenu(browser.Browser, browser.Browser.GetBrowser(), null, null, model);
			return model;
		}

		private static string[] Labels(PrmChromeBrowser browser)
		{
			MenuModel model = Menu(browser);
			return Enumerable.Range(0, model.Count).Select(model.GetLabelAt).ToArray();
		}

		/// <summary>
		/// Looks up the command id at the given position of the current menu, so the index depends
		/// on which items are enabled.
		/// </summary>
		private static void Command(PrmChromeBrowser browser, int index)
		{
			browser.Browser.MenuHandler.OnContextMenuCommand(browser.Browser, browser.Browser.GetBrowser(), null, null, Menu(browser).GetCommandIdAt(index), default(CefEventFlags));
		}

		private static string Source(PrmChromeBrowser browser)
		{
			return Wait(browser.Browser.GetSourceAsync());
		}

		// Runs start and pumps the form's messages until the load that it began has ended.
		private static void Load(PrmChromeBrowser browser, Action start)
		{
			bool ended = false;
			// Uses |= so that once a load has ended, a later IsLoading=true cannot reset the flag.
			// The handler is attached before start runs so the end of the load is not missed.
			EventHandler<LoadingStateChangedEventArgs> handler = (sender, e) => ended |= !e.IsLoading;
			browser.Browser.LoadingStateChanged += handler;
			start();
			Pump(() => ended);
			browser.Browser.LoadingStateChanged -= handler;
		}

		private static T Wait<T>(Task<T> task)
		{
			// Waits by pumping until the task is done, so reading Result never blocks the thread
			// that must keep processing messages.
			Pump(() => task.IsCompleted);
			return task.Result;
		}

		private static void Pump(Func<bool> done)
		{
			// Gives up after 10 seconds with a failed assertion. Each pass handles queued
			// messages, then sleeps 10 ms to avoid a busy loop.
			DateTime timeout = DateTime.Now.AddSeconds(10);
			while (!done())
			{
				Assert.True(DateTime.Now < timeout, "timed out");
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}
	}
}
