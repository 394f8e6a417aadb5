using System;

namespace Quanotra.Security
{
	/// <summary>
	/// The signature was invalid (missing or tampered)
	/// </summary>
	public class SignatureException : Exception
	{
		/// <summary>
		/// Lets callers tell an absent signature from one that failed verification.
		/// </summary>
		public enum Reasons
		{
			Missing, //	The signature was missing
			Tampered, // The signature has been tampered with
		}


		public SignatureException(Reasons reason)
		{
			this.Reason = reason;
		}

		public SignatureException(Reasons reason, string message)
			: base(message)
		{
			this.Reason = reason;
		}

		public SignatureException(Reasons reason, string message, Exception innerException)
			: base(message, innerException)
		{
			this.Reason = reason;
		}


		/// <summary>
		/// Set once by the constructor and read-only to callers.
		/// </summary>
		public SignatureException.Reasons Reason { get; private set; }
	}
}
