/*
 * A WinForms user control that hosts a CefSharp ChromiumWebBrowser and acts as its request
 * handler. It lets the application navigate to URLs, show HTML or PDF held in memory, add headers
 * per URL prefix, and observe redirects and address changes. Setup builds the browser with the
 * custom menu, life-span, download and focus handlers. It also creates one
 * CustomResourceRequestHandler, which GetResourceRequestHandler returns for every request. The
 * underlying browser initializes asynchronously, so NavigateToUrl and LoadEncodedData put off
 * their work until IsBrowserInitializedChanged reports it ready.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using CefSharp.Handler;
using CefSharp.WinForms;
using CefSharp;
using cyviRix.Framework.Util;
using System.Windows.Forms;
using cyviRix.Prm.Client.Data;
using cyviRix.Prm.Client.UI.BaseControls;
using cyviRix.Prm.Client.Interfaces;
using PrmForm = cyviRix.Prm.Client.UI.BaseControls.PrmForm;
using System.Security.Cryptography.X509Certificates;
using Framework.WCFExtensions;
using CefSharp.JavascriptBinding;

namespace ChromeBrowser
{
	public class PrmChromeBrowser : PrmDOUserControl, IRequestHandler, IControlPrmBrowser
	{
		/// <summary>
		/// Holds the referrer, target URL and transition type read from a redirected request at the
		/// moment the redirect is seen.
		/// </summary>
		public class RedirectArguments
		{
			public RedirectArguments(IRequest request)
			{
				ReferrerUrl = request.ReferrerUrl;
				Url = request.Url;
				TransitionType = request.TransitionType;
			}

			public string ReferrerUrl { get; private set; }
			public string Url { get; private set; }
			public TransitionType TransitionType { get; private set; }
		}

		/// <summary>
		/// Optional settings passed at construction. Setup replaces a null instance with defaults,
		/// so InitialUrl starts empty and both callbacks start unset.
		/// </summary>
		public class AdditionalParameters
		{
			public Action PdfDownloadCallback { get; set; }
			/// <summary>
			/// When set, this callback decides every navigation in OnBeforeBrowse instead of the
			/// default logic, and Redirected is then not raised.
			/// </summary>
			public Func<IWebBrowser, IBrowser, IFrame, IRequest, bool, bool, bool> OnBeforeBrowseCallback { get; set; }
            public string InitialUrl { get; set; } = string.Empty;
		}

		/// <summary>
		/// CustomMenuHandler reads this to offer a DevTools item even when debugging is not
		/// allowed.
		/// </summary>
		public bool IsCefSupportMode { get; set; }

        public IControlMobileBrowser MobileBrowser { get; set; }
		public event System.EventHandler Navigated;
		public delegate void RedirectNotification(object sender, RedirectArguments re);
		public event RedirectNotification Redirected;
		private ChromiumWebBrowser browser;
		/// <summary>
		/// Target of the pending or last navigation. Browser_IsBrowserInitializedChanged loads
		/// whatever this holds when it fires; LoadHtml and LoadPdf reset it to empty.
		/// </summary>
		private string _url;
		private bool _allowDebuging;
		private Action _debugCallback;
		/// <summary>
		/// One handler shared by all requests of this browser; it holds the headers and the current
		/// HTML or PDF.
		/// </summary>
		protected CustomResourceRequestHandler _requestHandler;
		public AdditionalParameters _additionalParameters;
		private string _loggingName;
		private IContainer components;

		public event System.EventHandler AddressChanged;
		public String Address { get { return browser.Address; } }


		public PrmChromeBrowser(AdditionalParameters additionalParameters = null)
		{
			InitializeComponent();
			_additionalParameters = additionalParameters;
			Setup();
		}

		private void Setup()
		{
			if (_additionalParameters == null)
			{
				_additionalParameters = new AdditionalParameters();
			}
			_url = _additionalParameters.InitialUrl;
			Dock = DockStyle.Fill;
			_requestHandler = new CustomResourceRequestHandler();
			// This control is set as the request handler, so OnBeforeBrowse and
			// GetResourceRequestHandler below run for this browser.
			browser = new ChromiumWebBrowser(_url)
			{
				RequestHandler = this,
				MenuHandler = new CustomMenuHandler(this),
				LifeSpanHandler = new CustomLifeSpanHandler(),
				DownloadHandler = _additionalParameters?.PdfDownloadCallback == null ? new CustomDownloadHandler() : new CustomDownloadHandler(_additionalParameters.PdfDownloadCallback),
				Dock = DockStyle.Fill,
				FocusHandler = new CustomFocusHandler(this)
			};

			// Legacy binding together with the no-conversion converter exposes registered objects
			// to page script under their exact .NET member names.
			browser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
			browser.JavascriptObjectRepository.NameConverter = new NoConversionJavascriptNameConverter();

			// The browser can only be added once this control has a window handle. Even when the
			// handle already exists, BeginInvoke defers the add to the UI message loop.
			if (!IsHandleCreated)
			{
				HandleCreated += Control_HandleCreated;
			}
			else
			{
				BeginInvoke((Action)(() => Controls.Add(browser)));
			}
			browser.AddressChanged += Browser_AddressChanged;
		}

		public void SetHeader(string baseUrl ,string headerKey, string headerValue)
		{
			_requestHandler.AddHeader(baseUrl, headerKey, headerValue);
		}

		public void ClearHeaderUrl(string baseUrl)
		{
			_requestHandler.ClearUrl(baseUrl);
		}

		private void Browser_AddressChanged(object sender, AddressChangedEventArgs e)
		{
			AddressChanged?.Invoke(this, e);
		}

		public override void LoadData()
		{
			base.LoadData();
		}

		/// <summary>
		/// The handler unsubscribes itself, so a recreated handle does not add the browser a second
		/// time.
		/// </summary>
		private void Control_HandleCreated(object sender, EventArgs e)
		{
			BeginInvoke((Action)(() => { Controls.Add(browser); }));
			HandleCreated -= Control_HandleCreated;
		}

		/// <summary>
		/// For CEF callbacks that arrive off the UI thread. BeginInvoke queues the action without
		/// waiting, so it may run after this method returns.
		/// </summary>
		public void InvokeOnUiThreadIfRequired(Action action)
		{
			if (InvokeRequired)
			{
				BeginInvoke(action);
			}
			else
			{
				action();
			}
		}

		public ChromiumWebBrowser Browser
		{
			get
			{
				return browser;
			}
		}

		/// <summary>
		/// Does nothing when no MobileBrowser is set.
		/// </summary>
		public void ReloadPage()
		{
            if (MobileBrowser == null)
            {
                return;
			}
            MobileBrowser.ReloadCurrentPage();
        }

		/// <summary>
		/// The task completes with true once the HTML has been handed to the browser, which happens
		/// at once if the browser is initialized and otherwise after initialization. It does not
		/// wait for the page to finish loading.
		/// </summary>
		public async Task<bool> LoadHtml(string html)
		{
			_url = string.Empty;
			return await LoadEncodedData(() =>
			{
				SetEncodedHtml(html);
			});
		}

		public async Task<bool> LoadPdf(byte[] pdf)
		{
			_url = string.Empty;
			return await LoadEncodedData(() =>
			{
				SetEncodedPdf(pdf);
			});
		}

		public void Print()
		{
			browser.Print();
		}

		/// <summary>
		/// The task completes with true only after loadCallback has run. If the browser is not
		/// initialized yet, the callback waits for the first IsBrowserInitializedChanged that finds
		/// it initialized.
		/// </summary>
		protected async Task<bool> LoadEncodedData(Action loadCallback)
		{
			TaskCompletionSource<bool> resultTaskSource = new TaskCompletionSource<bool>();
			if (!browser.IsBrowserInitialized)
			{
				EventHandler handler = null;
				handler = (sender, e) =>
				{
					// The event can fire while the browser is not ready, so readiness is checked
					// again and the handler stays subscribed until it is.
					if (!browser.IsBrowserInitialized)
					{
						return;
					}
					// Unsubscribing before the callback runs keeps it from running a second time.
					browser.IsBrowserInitializedChanged -= handler;
					loadCallback();
					resultTaskSource.TrySetResult(true);
				};
				browser.IsBrowserInitializedChanged += handler;
			}
			else
			{
				loadCallback();
				resultTaskSource.TrySetResult(true);
			}

			return await resultTaskSource.Task;
		}

		public enum SchemeType
		{
			None,
			Html,
			Pdf
		}

		public void SetEncodedHtml(string htmlData)
		{
			_requestHandler.SetHtml(htmlData);
			// The host part of the URL plays no role; only the scheme selects the stored content.
			// SetHtml must come first, because the load reads what was stored.
			browser.Load(CustomResourceRequestHandler.HtmlScheme + "://x");
		}

		public void SetEncodedPdf(byte[] pdfData)
		{
			_requestHandler.SetPdf(pdfData);
			browser.Load(CustomResourceRequestHandler.PdfScheme + "://x");
		}

		/// <summary>
		/// Subscribes console, load-error and status logging, with each logged line prefixed by
		/// name.
		/// </summary>
		public void SetupBrowserDebugEvents(string name)
		{
			_loggingName = name;
			Browser.ConsoleMessage += Browser_ConsoleMessage;
			Browser.LoadError += Browser_LoadError;
			Browser.StatusMessage += Browser_StatusMessage;
		}

		private void Browser_StatusMessage(object sender, StatusMessageEventArgs e)
		{
			// Every handler below catches all exceptions, so a logging failure does not escape
			// into CEF's event dispatch.
			try
			{
				if (!String.IsNullOrEmpty(e.Value))
				{
					string text = _loggingName + "  Status Message: " + e.Value;
					Logging.GetLogger("CefConsole", log4net.Core.Level.Info).Info(text);
				}
			}
			catch
			{

			}
		}

		private void Browser_LoadError(object sender, LoadErrorEventArgs e)
		{
			try
			{
				string text = _loggingName + "  ERROR CODE: " + e.ErrorCode.ToString() + " (" + e.ErrorText + ")";
				Logging.GetLogger("CefConsole", log4net.Core.Level.Info).Info(text);
			}
			catch
			{

			}
		}

		private void Browser_ConsoleMessage(object sender, ConsoleMessageEventArgs e)
		{
			try
			{
				// Messages that equal this exact text are not logged.
				if (e.Message == "DralanoCache-Lists-Http")
				{
					return;
				}
				string text;
				// A message reading [object Object] is logged together with its source line and
				// marked as a possible load error.
				if (e.Message == "[object Object]")
				{
					text = _loggingName + "[Possible load error]  Message: " + e.Message + " (" + e.Source + ":" + e.Line.ToString() + ")";
				}
				else
				{
					text = _loggingName + "  Message: " + e.Message + " (" + e.Source + ")";
				}
				Logging.GetLogger("CefConsole", log4net.Core.Level.Info).Info(text);
			}
			catch
			{

			}
		}

		/// <summary>
		/// Stores the callback and passes it to the live download handler, so the next download
		/// uses it. A null callback brings back the save dialog.
		/// </summary>
		public void UpdatePdfDownloadCallback(Action callback)
		{
			_additionalParameters.PdfDownloadCallback = callback;
			var downloadHandler = this.browser.DownloadHandler as CustomDownloadHandler;
			if (downloadHandler != null)
			{
				downloadHandler.CallbackOverride = _additionalParameters.PdfDownloadCallback;
			}
		}

		/// <summary>
		/// Returns true when the load was issued now, and false when it was deferred until the
		/// browser initializes. Only the deferred path raises Navigated, after loading. A later
		/// call made before initialization changes which URL that deferred load uses.
		/// </summary>
		public bool NavigateToUrl(String url)
		{
			_url = url;
			if (!browser.IsBrowserInitialized)
			{
				// Wait for the screen to be initialized but in async way
				// and maybe user clicked a link before it initialized
				browser.IsBrowserInitializedChanged += Browser_IsBrowserInitializedChanged;
				return false;
			}
			//No need to wait because already initialized
			browser.Load(url);
			return true;
		}

		private void Browser_IsBrowserInitializedChanged(object sender, EventArgs e)
		{
			// The ChromeBrowser is now initialized
			if (!browser.IsBrowserInitialized)
			{
				return;
			}
			browser.IsBrowserInitializedChanged -= Browser_IsBrowserInitializedChanged;
			browser.Load(_url);
			OnNavigated(new EventArgs());
		}

		protected virtual void OnNavigated(EventArgs e)
		{
			EventHandler handler = Navigated;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Turns the debug items of the context menu on or off. The callback is what Open in
		/// Default Browser runs through launchDebug.
		/// </summary>
		public void UpdateDebuging(bool allowDebugging, Action callback)
		{
			_allowDebuging = allowDebugging;
			_debugCallback = callback;
		}

		public Boolean doesAllowDebuging()
		{
			return _allowDebuging;
		}

		public void launchDebug()
		{
			_debugCallback();
		}

		/// <summary>
		/// Hides the base ParentForm to match the interface type. Assigning anything that is not a
		/// PrmForm stores null.
		/// </summary>
		public new IPrmForm ParentForm
		{
			get { return base.ParentForm; }
			set { base.ParentForm = value as PrmForm; }
		}

		/// <summary>
		/// Returning false lets the navigation go ahead. A set OnBeforeBrowseCallback takes
		/// precedence, and Redirected is then not raised.
		/// </summary>
		public virtual bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
		{
			if (_additionalParameters?.OnBeforeBrowseCallback != null )
			{
				return _additionalParameters.OnBeforeBrowseCallback(chromiumWebBrowser, browser, frame, request, userGesture, isRedirect);
			}
			if (isRedirect)
			{
				Redirected?.Invoke(this, new RedirectArguments(request));
			}
			return false;
		}


		public void OnDocumentAvailableInMainFrame(IWebBrowser chromiumWebBrowser, IBrowser browser)
		{
		}

		public bool OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
		{
			return false;
		}

		/// <summary>
		/// Every request, whether navigation or subresource, gets the same shared handler, which
		/// adds the headers and serves the custom schemes.
		/// </summary>
		public IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
		{
			return _requestHandler;
		}

		/// <summary>
		/// Returning false cancels the authentication request instead of supplying credentials.
		/// </summary>
		public bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
		{
			return false;
		}

		/// <summary>
		/// Returning false cancels the request instead of continuing past the certificate error.
		/// </summary>
		public bool OnCertificateError(IWebBrowser browserControl, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
		{
			return false;
		}
		public void OnPluginCrashed(IWebBrowser browserControl, IBrowser browser, string pluginPath)
		{
			
		}
		bool IRequestHandler.OnSelectClientCertificate(IWebBrowser browserControl, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
		{
			return OnSelectClientCertificate(browserControl, browser, isProxy, host, port, certificates, callback);
		}

		/// <summary>
		/// Disposes the callback without picking a certificate and returns false; subclasses can
		/// override this.
		/// </summary>
		protected virtual bool OnSelectClientCertificate(IWebBrowser browserControl, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
		{
			callback.Dispose();
			return false;
		}

		public void OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser, CefTerminationStatus status)
		{
			
		}
		public bool OnQuotaRequest(IWebBrowser browserControl, IBrowser browser, string originUrl, long newSize, IRequestCallback callback)
		{
			return false;
		}
		public void OnRenderViewReady(IWebBrowser browserControl, IBrowser browser)
		{
		}

		/// <summary>
		/// The browser is disposed even when disposing is false. It is taken out of Controls first,
		/// so the base Dispose no longer treats it as a child.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			if (browser != null)
			{
				if (Controls != null)
				{
					Controls.Remove(browser);
				}
				browser.Dispose();
			}
			base.Dispose(disposing); // Call base class version
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Name = "PrmChromeBrowser";
			this.ResumeLayout(false);

		}

		/// <summary>
		/// These explicit interface members forward to the inherited Control members.
		/// </summary>
		bool IControlPrmBrowser.IsDisposed => IsDisposed;

		void IControlPrmBrowser.CreateControl()
		{
			base.CreateControl();
		}
	}
}
