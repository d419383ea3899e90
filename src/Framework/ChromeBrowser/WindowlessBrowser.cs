/*
 * Loads one URL in a disposable off-screen browser and gives true when loading stops, or false if
 * a load error comes first.
 */
using System.Threading.Tasks;
using CefSharp;
using CefSharp.OffScreen;

namespace ChromeBrowser
{
	public static class WindowlessBrowser
	{
		public static async Task<bool> LoadSingleUrlThenClose(string url)
		{
			TaskCompletionSource<bool> loaded = new TaskCompletionSource<bool>();
			using (ChromiumWebBrowser browser = new ChromiumWebBrowser())
			{
				// TrySetResult keeps only the first outcome, so any later event leaves the result
				// unchanged.
				browser.LoadError += (sender, e) => loaded.TrySetResult(false);
				browser.LoadingStateChanged += (sender, e) =>
				{
					if (!e.IsLoading)
					{
						loaded.TrySetResult(true);
					}
				};
				browser.Load(url);
				return await loaded.Task;
			}
		}
	}
}
