/*
 * Extension methods that put headers on a CEF request before it is sent;
 * CustomResourceRequestHandler calls both from OnBeforeResourceLoad. Both return the same request,
 * or null for a null request.
 */
using System.Collections.Generic;
using CefSharp;
using Framework.WCFExtensions;
using cyviRix.Prm.Client.Data;

namespace ChromeBrowser
{
	public static class RequestExtensions
	{
		public static IRequest AddSessionIdIfNecessary(this IRequest request)
		{
			if (request == null)
			{
				return null;
			}

			string mobileUrl = PrmApplication.RuntimeContext.MobileUrl;
			var originalUrl = request.Url;
			// Only a URL that starts with the runtime mobile URL, compared case-insensitively,
			// gets the session header. An empty mobile URL or an empty request URL leaves the
			// request unchanged.
			if (string.IsNullOrEmpty(mobileUrl) || string.IsNullOrEmpty(originalUrl) || !originalUrl.StartsWith(mobileUrl, System.StringComparison.CurrentCultureIgnoreCase))
			{
				return request;
			}
			var headers = request.Headers;
			headers["CustomSessionId"] = ExceptionMarshallingMessageInspector.CustomSessionId.ToString();
			request.Headers = headers;

			return request;
		}

		public static IRequest AddHeaders(this IRequest request, IDictionary<string, IDictionary<string, string>> headersToAdd)
		{
			if (request == null)
			{
				return null;
			}

			foreach (var headerMap in headersToAdd)
			{
				var urlPrefix = headerMap.Key;
				var originalUrl = request.Url;
				// Every prefix that the URL starts with adds its headers. With overlapping
				// prefixes, the entry enumerated later overwrites an earlier value for the same
				// header name.
				if (!string.IsNullOrEmpty(urlPrefix) && !string.IsNullOrEmpty(originalUrl) && originalUrl.StartsWith(urlPrefix, System.StringComparison.CurrentCultureIgnoreCase))
				{
					var headers = request.Headers;
					foreach (var headerEntry in headerMap.Value)
					{
						headers[headerEntry.Key] = headerEntry.Value;
					}
					request.Headers = headers;
				}
			}

			return request;
		}
	}
}
