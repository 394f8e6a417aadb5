/*
 * Exception carrying a parsed SoapFault whose ToString text becomes the message; a null fault
 * throws while that message is built.
 */
using System;

namespace Quanotra.Xml.Soap
{
	public sealed class SoapFaultException : Exception
	{
		public SoapFaultException(SoapFault fault, Exception innerException)
			: base (fault.ToString (), innerException)
		{
			this.fault = fault;
		}


		public SoapFault Fault
		{
			get
			{
				return this.fault;
			}
		}

		#region Private Fields

		private readonly SoapFault fault;

		#endregion Private Fields
	}
}
