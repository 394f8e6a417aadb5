/*
 * Exception for DTA failures; it passes the layer code, the label "Dta" and the enum member's name
 * (e.g. "MissingIban") to BankingException.
 */
using Quanotra.Banking.Base.Exceptions;
using System;

namespace Quanotra.Banking.Business.Exceptions
{
	public class DtaException : BankingException
	{
		public DtaException(string message, Errors code, Exception innerException = null)
			: base(message, Base.LayerInfo.Code, "Dta", code.ToString(), innerException)
		{

		}

		public enum Errors
		{
			IbansMissmatch = 0,
			MissingIban = 1
		}
	}
}
