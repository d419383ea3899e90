/*
 * Shows the last command-line argument in a window holding one PrmChromeBrowser: an existing .html
 * file as markup, an existing .pdf file as bytes, and anything else as a URL after preloading it.
 * ChromeBrowser is initialized first, with debugging when --debug is among the arguments, and
 * uninitialized when the form closes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ChromeBrowser;
using cyviRix.Prm.Client.UI.BaseControls;
using log4net.Config;

namespace ChromeBrowserExample
{
	// Does the host program's part: ChromeBrowserExample.exe [--debug] page.html|file.pdf|url
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			BasicConfigurator.Configure();
			string target = args.Last();
			// The extension is lower-cased, so Report.PDF counts as a PDF; a target that is not an
			// existing file gets null and falls to the URL branch.
			string extension = File.Exists(target) ? Path.GetExtension(target).ToLowerInvariant() : null;
			ChromeBrowserUtil.Initialize(new ChromeBrowserSettings { enableDebug = args.Contains("--debug") });
			PrmForm form = new PrmForm { Text = "ChromeBrowserExample" };
			PrmChromeBrowser browser = new PrmChromeBrowser();
			browser.SetupBrowserDebugEvents("Example");
			browser.AddressChanged += (sender, e) => Console.WriteLine("Address changed: " + browser.Address);
			browser.Redirected += (sender, e) => Console.WriteLine("Redirected: " + e.Url);
			form.Controls.Add(browser);
			form.FormClosed += (sender, e) => ChromeBrowserUtil.Uninitialize();
			form.Load += async (sender, e) =>
			{
				if (extension == ".html")
				{
					await browser.LoadHtml(File.ReadAllText(target));
				}
				else if (extension == ".pdf")
				{
					await browser.LoadPdf(File.ReadAllBytes(target));
				}
				else
				{
					Console.WriteLine("Preloaded: " + await ChromeBrowserUtil.Preload(target));
					browser.NavigateToUrl(target);
				}
			};
			Application.Run(form);
		}
	}
}
