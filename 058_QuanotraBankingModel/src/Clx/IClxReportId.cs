/*
 * Pairs a report identifier with its delete link, both as strings.
 */
namespace Quanotra.Banking.Model.Clx
{
    public interface IClxReportId
    {
        string ReportId { get; }

        string DeleteLink { get; }
    }
}
