/*
 * Declares storing, deleting, reading and existence checks for status reports; every call takes a
 * user config, and the last three identify a report by payment id.
 */
namespace Quanotra.Banking.Engine.StatusReport
{
	using Quanotra.Banking.Base.Config;
	using Quanotra.Banking.Model.StatusReport;

	public interface IStatusReportEngine
	{
		/// <summary>
		/// The params array lets callers pass one report, several, or none in a single call.
		/// </summary>
		void SetStatusReports(IUserConfig config, params IStatusReport[] statusReports);
		void DeleteStatusReport(IUserConfig config, string paymentId);

		IStatusReport GetStatusReport(IUserConfig config, string paymentId);
		bool StatusReportExists(IUserConfig config, string paymentId);
	}
}
