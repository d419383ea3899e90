// A stand-in for CefSharp.JavascriptBinding: the settings are kept, and no JavaScript runs. See README.md.
namespace CefSharp.JavascriptBinding
{
	public interface IJavascriptNameConverter
	{
	}

	public class JavascriptBindingSettings
	{
		public bool LegacyBindingEnabled { get; set; }
	}

	public class JavascriptObjectRepository
	{
		public JavascriptBindingSettings Settings { get; } = new JavascriptBindingSettings();
		public IJavascriptNameConverter NameConverter { get; set; }
	}
}
