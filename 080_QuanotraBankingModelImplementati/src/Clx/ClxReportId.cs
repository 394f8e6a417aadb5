/*
 * Immutable pair of a report identifier and its DeleteLink string, both kept exactly as given.
 */
using Quanotra.Banking.Model.Clx;

namespace Quanotra.Banking.Model.Implementation.Clx
{

    internal class ClxReportId : IClxReportId
    {
        #region Constructor
        public ClxReportId(string reportId, string deleteLink)
        {
            this.ReportId = reportId;
            this.DeleteLink = deleteLink;
        }
        #endregion

        #region Public Properties
        public string ReportId { get; }
        public string DeleteLink { get; }
        #endregion
    }
}
