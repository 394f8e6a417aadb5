/*
 * Builds status reports from the group-level part of a status report. When the original message id
 * carries a GUID, the group status and its reason messages are applied to every transaction of
 * every order in the payment file definition. Otherwise the shared empty list is returned.
 */
using System.Collections.Generic;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Business.Implementation.Resources.Pain002.V3;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Business.Implementation.StatusReport
{
    internal static class HeaderParser
    {
        public static IEnumerable<StatusReport> Parse(this OriginalGroupInformation20 group, IUserConfig config, string fileName, IPaymentFileDefinition paymentFileDef)
        {
            if (group != null)
            {
                var xmlId = group.OrgnlMsgId.ExtractMsgIdGuid ();

                if (xmlId != System.Guid.Empty)
                {
                    var messages = group.StsRsnInf.Parse ();

                    return paymentFileDef.CreateStatusReports(xmlId, fileName, group.GrpSts, messages);
                }
            }

            return ParsingExtensions.EmptyStatusReportsList;
        }
    }
}
