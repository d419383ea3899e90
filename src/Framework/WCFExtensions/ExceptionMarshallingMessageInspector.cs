/*
 * Holds one Guid, generated when the class is first initialized and fixed from then on.
 */
using System;

namespace Framework.WCFExtensions
{
	public class ExceptionMarshallingMessageInspector
	{
		public static readonly Guid CustomSessionId = Guid.NewGuid();
	}
}
