/*
 * Exception that carries a parsed SalaryDeclarationFault and uses the fault's zero-indent text as
 * its message. TryWrap turns a SOAP fault exception into one when the fault detail parses as a
 * salary declaration fault.
 */
using Quanotra.Xml.Soap;
using System;

namespace Quanotra.Brirelio.Model
{
	public class SalaryDeclarationException : Exception
	{
		private readonly SalaryDeclarationFault fault;


		public SalaryDeclarationException(SalaryDeclarationFault fault, Exception innerException)
			: base(fault.ToString(Indent.Zero), innerException)
		{
			this.fault = fault;
		}

		public static Exception TryWrap(SoapFaultException innerException)
		{
			var detail = innerException.Fault.Detail;

			if (detail != null)
			{
				var fault = SalaryDeclarationFault.TryCreate(detail);

				if (fault != null)
					return new SalaryDeclarationException(fault, innerException);
			}

			// Null when the SOAP fault has no detail or the detail isn't a salary declaration
			// fault; in that case nothing is wrapped.
			return null;
		}

		public SalaryDeclarationFault Fault
		{
			get { return fault; }
		}
	}
}
