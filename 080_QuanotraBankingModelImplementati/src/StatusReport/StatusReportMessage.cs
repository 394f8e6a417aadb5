/*
 * Holds one status report entry's text and code; the factory's info argument lands in Information.
 */
using Quanotra.Banking.Model.StatusReport;

namespace Quanotra.Banking.Model.Implementation.StatusReport
{
	internal class StatusReportMessage : IStatusReportMessage
	{
		public StatusReportMessage(string information, string code)
		{
			this.Information = information;
			this.Code = code;
		}

		public string Information { get; }

		public string Code { get; }
	}
}
