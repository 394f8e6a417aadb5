using System;

namespace Quanotra.Banking.Base.Exceptions
{
	/// <summary>
	/// Raised when a resource file or an embedded resource cannot be read.
	/// </summary>
	public class ResourceException : Exception
	{
		public ResourceException(string message, Exception innerException = null)
			: base(message, innerException)
		{
		}
	}
}
