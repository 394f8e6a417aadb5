using System;

namespace Quanotra.Brirelio3.ToolBox
{
	/// <summary>
	/// A SOAP fault received from the service; each part holds the inner XML of the fault's child
	/// of that name, or "" when the child is absent.
	/// </summary>
	[Serializable]
	public sealed class SoapFaultException : Exception
	{
		public SoapFaultException(string code, string faultString, string actor, string detail)
			: base(code + ": " + faultString)
		{
			this.Code = code;
			this.FaultString = faultString;
			this.Actor = actor;
			this.Detail = detail;
		}

		public string Code { get; }
		public string FaultString { get; }
		public string Actor { get; }
		public string Detail { get; }
	}
}
