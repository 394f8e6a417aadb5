/*
 * Builds a report id value from a report id and a delete link, with JSON conversion.
 */
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Clx.Factories
{
    public interface IClxReportIdFactory : IJsonSerializable<IClxReportId>
    {
        IClxReportId Create(string reportId, string deleteLink);
    }
}
