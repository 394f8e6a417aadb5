/*
 * Exception type carrying a message and an optional inner exception as its cause.
 */
using System;

namespace Quanotra.Banking.Base.Exceptions
{
	public class AppConfigException : Exception
	{
		public AppConfigException(string message, Exception innerException = null)
			: base(message, innerException)
		{
		}
	}
}
