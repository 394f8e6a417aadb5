/*
 * Banking exception in the "Version" category under LayerInfo.Code, with UnsupportedEventVersion
 * as its only error code.
 */
using System;
using Quanotra.Banking.Base.Exceptions;

namespace Quanotra.Banking.EventStore.Exceptions
{
	public class VersionException : BankingException
	{
		public enum Errors {
			UnsupportedEventVersion,
		}

		public VersionException(string message, Errors code, Exception innerException = null) : 
			base(message, LayerInfo.Code, "Version", code.ToString(), innerException)
		{
		}
	}
}
