/*
 * Factory for report ids: Create builds a new ClxReportId from the two strings without checking
 * them, and the parameterless constructor gives the Factory base no converters.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Clx;
using Quanotra.Banking.Model.Clx.Factories;

namespace Quanotra.Banking.Model.Implementation.Clx.Factories
{

    internal class ClxReportIdFactory : Factory<IClxReportId, ClxReportId>, IClxReportIdFactory, IJsonSerializable<IClxReportId>
    {
        #region Constructor
        public ClxReportIdFactory() : base() { }
        #endregion

        #region Public Methods
        #region IClxReportIdFactory Implementation
        public IClxReportId Create(string reportId, string deleteLink)
        {
            return new ClxReportId(reportId, deleteLink);
        }
        #endregion
        #endregion
    }
}
