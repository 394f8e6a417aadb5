/*
 * Exception signalling a failed encryption, with constructors for no message, a message, or a
 * message and inner cause.
 */
using System;

namespace Quanotra.Security
{
	/// <summary>
	/// The encryption failed
	/// </summary>
	public class EncryptionException : Exception
	{
		public EncryptionException() { }

		public EncryptionException(string message)
			: base(message) { }

		public EncryptionException(string message, Exception innerException)
			: base(message, innerException) { }
	}
}
