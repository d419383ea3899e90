/*
 * Exposes bound .NET members to JavaScript under their exact .NET names, with no change of casing,
 * both for bound methods and for properties of returned objects.
 */
using System.Reflection;
using CefSharp.JavascriptBinding;

namespace ChromeBrowser
{
	public class NoConversionJavascriptNameConverter : IJavascriptNameConverter
	{
		public string ConvertToJavascript(MemberInfo memberInfo)
		{
			return memberInfo.Name;
		}

		public string ConvertReturnedObjectPropertyAndFieldToNameJavascript(MemberInfo memberInfo)
		{
			return memberInfo.Name;
		}
	}
}
