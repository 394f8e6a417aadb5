/*
 * Builds status reports from the order-level part of a status report. Only orders whose original
 * payment information id is a key of the definition's Orders produce output. For each such order,
 * the order status is applied to every transaction id listed for it in the definition, followed by
 * the reports from the order's own transaction entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Business.Implementation.Resources.Pain002.V3;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Business.Implementation.StatusReport
{
    internal static class PaymentOrderParser
    {
        public static IEnumerable<StatusReport> Parse(this OriginalPaymentInformation1[] paymentOrders, IUserConfig config, Guid xmlMsgId, string fileName, Model.Payment.IPaymentFileDefinition paymentFileDef)
        {
            if (paymentOrders != null)
            {
                // An order that is missing from the definition contributes the shared empty list
                // instead of failing on the dictionary lookup.
                return paymentOrders.SelectMany(po => !string.IsNullOrWhiteSpace(po.OrgnlPmtInfId) && paymentFileDef.Orders.Keys.Contains(po.OrgnlPmtInfId) ? po.Parse(config, xmlMsgId, po.OrgnlPmtInfId, fileName, paymentFileDef.Orders[po.OrgnlPmtInfId]) : ParsingExtensions.EmptyStatusReportsList);
            }

            return ParsingExtensions.EmptyStatusReportsList;
        }

        private static IEnumerable<StatusReport> Parse(this OriginalPaymentInformation1 paymentOrder, IUserConfig config, Guid xmlMsgId, string xmlOrderId, string fileName, IEnumerable<string> orderDef)
        {
            if (paymentOrder != null)
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::StatusReport - Parsing of xml order with pmtInfId {0}", xmlOrderId);

                if (!string.IsNullOrWhiteSpace(xmlOrderId))
                {
                    var messages = paymentOrder.StsRsnInf.Parse();

                    var orderResult = orderDef.CreateStatusReports(xmlMsgId, fileName, paymentOrder.PmtInfSts, messages).ToList();
                    var transactionsResult = paymentOrder.TxInfAndSts.Parse(config, xmlMsgId, fileName).ToList();

                    // Order-level reports are placed before the transaction-level ones in the
                    // result.
                    return orderResult.Concat(transactionsResult);
                }
            }

            return ParsingExtensions.EmptyStatusReportsList;
        }
    }
}
