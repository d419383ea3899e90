/*
 * Handles every resource request of a PrmChromeBrowser. Before each load it adds headers chosen by
 * URL prefix and a session header. When the browser asks for the matching custom scheme, it serves
 * the HTML string or PDF bytes it was given last. SetHtml or SetPdf stores the content and marks
 * which kind is current; the browser then loads a URL on that scheme, and GetResourceHandler
 * returns the stored data. Headers live in a map from base URL to header name/value pairs:
 * AddHeader fills it and ClearUrl drops one base URL.
 */
using System;
using CefSharp;
using cyviRix.Prm.Client.Data;
using CefSharp.Handler;
using System.Collections.Generic;
using System.Linq;

namespace ChromeBrowser
{
	public class CustomResourceRequestHandler : ResourceRequestHandler
	{
		public static readonly string PdfScheme = "largepdf";
		public static readonly string HtmlScheme = "largehtml";
		/// <summary>
		/// Only the kind set last is served. Calling SetHtml after SetPdf stops largepdf requests
		/// from being answered, even though the PDF bytes are still held.
		/// </summary>
		private PrmChromeBrowser.SchemeType _currentDataType = PrmChromeBrowser.SchemeType.None;
		private byte[] currentPdf;
		private string currentHtml;
		protected IDictionary<String, IDictionary<String, String>> _headerDictionary;

		public CustomResourceRequestHandler()
		{
			_headerDictionary = new Dictionary<String, IDictionary<String, String>>();
		}

		protected override CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
		{
			request.AddHeaders(_headerDictionary);
			request.AddSessionIdIfNecessary();
			return CefReturnValue.Continue;
		}

		public void AddHeader(String baseUrl, String headerKey, String headerValue)
		{
			if (_headerDictionary.ContainsKey(baseUrl))
			{
				IDictionary<String, String> headerMap;
				_headerDictionary.TryGetValue(baseUrl, out headerMap);
				if (headerMap != null)
				{
					// A header with the same key under this base URL is overwritten, not
					// duplicated.
					headerMap[headerKey] = headerValue;
					return;
				}
			}
			IDictionary<String, String> newMapping = new Dictionary<String, String>()
			{
				[headerKey] = headerValue
			};
			_headerDictionary.Add(new KeyValuePair<String, IDictionary<String, String>>(baseUrl, newMapping));
			
		}

		public void ClearUrl(String baseUrl)
		{
			if(_headerDictionary.ContainsKey(baseUrl))
			{
				_headerDictionary.Remove(baseUrl);
			}
		}

		protected override IResourceHandler GetResourceHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
		{
			var scheme = GetScheme(request.Url);
			switch (_currentDataType)
			{
				case PrmChromeBrowser.SchemeType.Html:
					if (!string.IsNullOrEmpty(currentHtml) && scheme == HtmlScheme)
					{
						return ResourceHandler.FromString(currentHtml, encoding: null, autoDisposeStream: true, mimeType: Cef.GetMimeType("html"));
					}

					break;
				case PrmChromeBrowser.SchemeType.Pdf:
					if (currentPdf != null && currentPdf.Any() && scheme == PdfScheme)
					{
						return ResourceHandler.FromByteArray(currentPdf, Cef.GetMimeType("pdf"));
					}

					break;
			}

			// Any other scheme, or empty stored content, returns null, so CEF loads the request in
			// the usual way.
			return null;
		}

		internal void SetHtml(string html)
		{
			_currentDataType = PrmChromeBrowser.SchemeType.Html;
			currentHtml = html;
		}

		internal void SetPdf(byte[] pdf)
		{
			_currentDataType = PrmChromeBrowser.SchemeType.Pdf;
			currentPdf = pdf;
		}

		private string GetScheme(string url)
		{
			var index = url.IndexOf("://", StringComparison.Ordinal);
			if (index == -1)
			{
				return string.Empty;
			}

			return url.Substring(0, index);
		}

	}
}
