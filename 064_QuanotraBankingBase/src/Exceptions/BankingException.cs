/*
 * Defines three exception types that carry a message and an optional inner cause. BankingException
 * also computes an ErrorCode, and takes it from a wrapped BankingException so the code survives
 * rewrapping.
 */
using System;

namespace Quanotra.Banking.Base.Exceptions
{
	public class BankingException : Exception
	{
		public BankingException(string message, string layer, string exceptionName, string errorCode, Exception innerException = null)
			: base(message, innerException)
		{
			if (innerException != null && innerException is BankingException)
			{
				ErrorCode = (innerException as BankingException).ErrorCode;
				return;
			}
			// The parts are joined with no separator: for example, layer "A", name "B" and code
			// "01" give "AB01".
			ErrorCode = layer + exceptionName + errorCode;
		}
		public string ErrorCode { get; }
	}

	public class PlatformException : Exception
	{
		public PlatformException(string message, Exception innerException = null)
			: base(message, innerException)
		{
		}
	}

	public class PortInsuffisanceException : Exception
	{
		public PortInsuffisanceException(string message, Exception innerException = null) : base(message, innerException) { }
	}
}
