// A stand-in for CefSharp: the handler classes and browser extensions that ChromeBrowser uses. See README.md.
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace CefSharp
{
	public class ResourceHandler : IResourceHandler
	{
		internal byte[] Data { get; private set; }

		public static ResourceHandler FromString(string text, Encoding encoding, bool autoDisposeStream, string mimeType)
		{
			return FromByteArray((encoding ?? Encoding.UTF8).GetBytes(text), mimeType);
		}

		/// <summary>
		/// The MIME type is ignored here, unlike CefSharp, which serves the bytes with that type.
		/// </summary>
		public static ResourceHandler FromByteArray(byte[] data, string mimeType)
		{
			return new ResourceHandler { Data = data };
		}
	}

	public class DownloadItem
	{
		public string SuggestedFileName { get; set; }
	}

	public class MenuModel : IMenuModel
	{
		private readonly List<KeyValuePair<CefMenuCommand, string>> items = new List<KeyValuePair<CefMenuCommand, string>>();

		public int Count => items.Count;

		public void Clear()
		{
			items.Clear();
		}

		public void AddItem(CefMenuCommand commandId, string label)
		{
			items.Add(new KeyValuePair<CefMenuCommand, string>(commandId, label));
		}

		public CefMenuCommand GetCommandIdAt(int index)
		{
			return items[index].Key;
		}

		public string GetLabelAt(int index)
		{
			return items[index].Value;
		}
	}

	public static class WebBrowserExtensions
	{
		/// <summary>
		/// Gives the text of the last load decoded as UTF-8 whatever its charset, where CefSharp
		/// asks Chromium for the main frame's source.
		/// </summary>
		public static Task<string> GetSourceAsync(this IWebBrowser browser)
		{
			return Task.FromResult(((BrowserCore)browser.GetBrowser()).Source);
		}

		// DevTools and printing are Chromium's own windows, which this stand-in has not.
		public static void ShowDevTools(this IBrowser browser)
		{
		}

		public static void Print(this IWebBrowser browser)
		{
		}
	}
}

namespace CefSharp.Handler
{
	public class ResourceRequestHandler : IResourceRequestHandler
	{
		CefReturnValue IResourceRequestHandler.OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
		{
			return OnBeforeResourceLoad(chromiumWebBrowser, browser, frame, request, callback);
		}

		IResourceHandler IResourceRequestHandler.GetResourceHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
		{
			return GetResourceHandler(chromiumWebBrowser, browser, frame, request);
		}

		protected virtual CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
		{
			return CefReturnValue.Continue;
		}

		protected virtual IResourceHandler GetResourceHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
		{
			return null;
		}
	}
}
