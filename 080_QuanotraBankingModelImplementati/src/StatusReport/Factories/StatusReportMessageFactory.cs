/*
 * Creates IStatusReportMessage objects from info and code; unlike the other factories here, it has
 * no Factory base.
 */
using Quanotra.Banking.Model.StatusReport;
using Quanotra.Banking.Model.StatusReport.Factories;

namespace Quanotra.Banking.Model.Implementation.StatusReport.Factories
{
	internal class StatusReportMessageFactory : IStatusReportMessageFactory
	{
		public IStatusReportMessage Create(string info, string code)
		{
			return new StatusReportMessage(info, code);
		}
	}
}
