// A stand-in for CefSharp: the one way of loading that both ChromiumWebBrowsers share, in place of Chromium's.
// It asks the handlers as Chromium does, fetches with System.Net and draws nothing. See README.md.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Mime;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp
{
	internal class BrowserCore : IBrowser
	{
		private readonly IWebBrowser owner;

		public BrowserCore(IWebBrowser owner)
		{
			this.owner = owner;
		}

		public event EventHandler<AddressChangedEventArgs> AddressChanged;
		public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
		public event EventHandler<LoadErrorEventArgs> LoadError;

		public IRequestHandler RequestHandler { get; set; }
		public IDownloadHandler DownloadHandler { get; set; }
		public string Address { get; private set; }
		public string Source { get; private set; }
		/// <summary>
		/// Fixed at false here, whereas CefSharp reports true for a popup window.
		/// </summary>
		public bool IsPopup => false;

		public void Reload()
		{
			Load(Address);
		}

		public void Load(string url)
		{
			Task.Run(() => Navigate(new Request(url)));
		}

		private void Navigate(Request request)
		{
			if (Cancels(request, false))
			{
				return;
			}
			LoadingStateChanged?.Invoke(owner, new LoadingStateChangedEventArgs(true));
			try
			{
				request = Fetch(request);
			}
			catch (Exception e)
			{
				LoadError?.Invoke(owner, new LoadErrorEventArgs(e is NotSupportedException ? CefErrorCode.UnknownUrlScheme : CefErrorCode.Failed, e.Message));
			}
			if (request != null)
			{
				Address = request.Url;
				AddressChanged?.Invoke(owner, new AddressChangedEventArgs());
			}
			LoadingStateChanged?.Invoke(owner, new LoadingStateChangedEventArgs(false));
		}

		private bool Cancels(Request request, bool isRedirect)
		{
			// The frame passed is null here, unlike CefSharp, which passes the frame being
			// navigated.
			return RequestHandler != null && RequestHandler.OnBeforeBrowse(owner, this, null, request, false, isRedirect);
		}

		// Gives the request whose page was loaded, or null when the load was stopped or went to a download.
		private Request Fetch(Request request)
		{
			string scheme = new Uri(request.Url).Scheme;
			if (!Cef.IsKnownScheme(scheme))
			{
				throw new NotSupportedException("Unknown URL scheme: " + scheme);
			}
			bool disableDefaultHandling = false;
			IResourceRequestHandler handler = RequestHandler?.GetResourceRequestHandler(owner, this, null, request, true, false, null, ref disableDefaultHandling);
			if (handler != null)
			{
				// The returned CefReturnValue is ignored here, while CefSharp stops the request
				// when a handler returns Cancel.
				handler.OnBeforeResourceLoad(owner, this, null, request, null);
				// Only a ResourceHandler is served from; any other IResourceHandler falls through
				// to a network fetch, unlike CefSharp, which reads from whatever handler is
				// returned.
				ResourceHandler resource = handler.GetResourceHandler(owner, this, null, request) as ResourceHandler;
				if (resource != null)
				{
					Source = Encoding.UTF8.GetString(resource.Data);
					return request;
				}
			}
			WebRequest webRequest = WebRequest.Create(request.Url);
			webRequest.Headers.Add(request.Headers);
			if (webRequest is HttpWebRequest httpRequest)
			{
				httpRequest.AllowAutoRedirect = false;
			}
			WebResponse response;
			try
			{
				response = webRequest.GetResponse();
			}
			catch (WebException e) when (e.Response != null)
			{
				response = e.Response;
			}
			using (response)
			using (MemoryStream data = new MemoryStream())
			{
				string location = response.Headers["Location"];
				if (location != null)
				{
					Request redirect = new Request(new Uri(new Uri(request.Url), location).ToString());
					return Cancels(redirect, true) ? null : Fetch(redirect);
				}
				response.GetResponseStream().CopyTo(data);
				string disposition = response.Headers["Content-Disposition"];
				if (disposition != null && disposition.StartsWith("attachment", StringComparison.OrdinalIgnoreCase))
				{
					DownloadItem item = new DownloadItem { SuggestedFileName = new ContentDisposition(disposition).FileName };
					DownloadHandler?.OnBeforeDownload(owner, this, item, new BeforeDownloadCallback(data.ToArray()));
					return null;
				}
				Source = Encoding.UTF8.GetString(data.ToArray());
				return request;
			}
		}
	}

	internal class Request : IRequest
	{
		public Request(string url)
		{
			Url = url;
		}

		public string Url { get; }
		public string ReferrerUrl { get; } = string.Empty;
		public TransitionType TransitionType { get; }
		public NameValueCollection Headers { get; set; } = new NameValueCollection();
	}

	internal class BeforeDownloadCallback : IBeforeDownloadCallback
	{
		private readonly byte[] data;

		public BeforeDownloadCallback(byte[] data)
		{
			this.data = data;
		}

		public bool IsDisposed { get; private set; }

		public void Continue(string downloadPath, bool showDialog)
		{
			if (showDialog)
			{
				using (SaveFileDialog dialog = new SaveFileDialog { FileName = downloadPath })
				{
					if (dialog.ShowDialog() != DialogResult.OK)
					{
						return;
					}
					downloadPath = dialog.FileName;
				}
			}
			File.WriteAllBytes(downloadPath, data);
		}

		public void Dispose()
		{
			IsDisposed = true;
		}
	}
}
