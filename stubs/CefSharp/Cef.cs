// A stand-in for CefSharp: Cef and its settings, with no Chromium behind them. See README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace CefSharp
{
	public static class Cef
	{
		private static readonly string[] BuiltInSchemes = { "http", "https", "file" };
		private static string[] customSchemes = new string[0];

		/// <summary>
		/// Here it only records the scheme names, while CefSharp starts Chromium and returns
		/// whether that succeeded.
		/// </summary>
		public static void Initialize(CefSettings settings)
		{
			customSchemes = settings.CustomSchemes.Select(scheme => scheme.SchemeName).ToArray();
		}

		public static void Shutdown()
		{
			customSchemes = new string[0];
		}

		/// <summary>
		/// Empty here; CefSharp's makes the process DPI-aware.
		/// </summary>
		public static void EnableHighDPISupport()
		{
		}

		public static string GetMimeType(string extension)
		{
			return MimeMapping.GetMimeMapping("." + extension);
		}

		internal static bool IsKnownScheme(string scheme)
		{
			return BuiltInSchemes.Contains(scheme) || customSchemes.Contains(scheme);
		}
	}

	public class CefSettings
	{
		internal readonly List<CefCustomScheme> CustomSchemes = new List<CefCustomScheme>();

		public LogSeverity LogSeverity { get; set; }
		public bool WindowlessRenderingEnabled { get; set; }
		public int RemoteDebuggingPort { get; set; }
		public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();

		public void RegisterScheme(CefCustomScheme scheme)
		{
			CustomSchemes.Add(scheme);
		}
	}

	public class CefCustomScheme
	{
		public string SchemeName { get; set; }
	}

	public static class CefSharpSettings
	{
		public static bool SubprocessExitIfParentProcessClosed { get; set; }
		public static bool WcfEnabled { get; set; }
		public static TimeSpan WcfTimeout { get; set; }
	}

	public enum LogSeverity
	{
		Disable,
		Error
	}
}
