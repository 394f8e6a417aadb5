/*
 * Shared helpers for turning pain.002 content into StatusReport objects. The CreateStatusReport
 * overloads fan one status out from a single transaction id, to a list of ids, and to all orders
 * of a payment file definition, dropping null results. The Extract methods read the message GUID
 * and the sequence number from the original message id, and the Parse methods turn reason
 * information into StatusReportMessage objects with cleaned-up additional information lines.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Model.StatusReport;
using System.Linq;
using System.Text.RegularExpressions;
using Quanotra.Banking.Business.Implementation.Resources.Pain002.V3;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Business.Implementation.StatusReport
{
    internal static class ParsingExtensions
    {
        /// <summary>
        /// A single shared instance is returned by every parser when there are no reports, so
        /// nothing may add to it.
        /// </summary>
        public static IEnumerable<StatusReport> EmptyStatusReportsList = new List<StatusReport>();

        public static StatusReport CreateStatusReport(this string transactionId, Guid orderId, string fileName, string xmlStatus, IEnumerable<StatusReportMessage> messages = null, Dictionary<string, string> fields = null)
        {
            if (transactionId != null && orderId != Guid.Empty)
            {
                // Only the exact text RJCT counts as a rejection; every other status text is
                // reported as accepted.
                var type = xmlStatus == "RJCT" ? StatusReportTypes.Rejected : StatusReportTypes.Accepted;

                return new StatusReport(orderId, transactionId, type, messages ?? new List<StatusReportMessage>(), fields ?? new Dictionary<string, string>(), fileName);
            }

            // No report is created without a transaction id or with an empty order GUID; the
            // collection overloads filter these nulls out.
            return null;
        }

        public static IEnumerable<StatusReport> CreateStatusReports(this IEnumerable<string> orderTransactionsIds, Guid orderId, string fileName, TransactionGroupStatus3Code status, IEnumerable<StatusReportMessage> messages = null, Dictionary<string, string> fields = null)
        {
            if (orderTransactionsIds != null && orderId != Guid.Empty)
            {
                return orderTransactionsIds.Select(transactionId => transactionId.CreateStatusReport(orderId, fileName, status.ToString(), messages, fields)).Where(report => report != null).ToList();
            }

            return EmptyStatusReportsList;
        }

        public static IEnumerable<StatusReport> CreateStatusReports(this IPaymentFileDefinition fileDef, Guid orderId, string fileName, TransactionGroupStatus3Code status, IEnumerable<StatusReportMessage> messages = null, Dictionary<string, string> fields = null)
        {
            if (fileDef != null && orderId != Guid.Empty)
            {
                // Orders maps each order id to its transaction ids, so one status applies to every
                // transaction of every order, and all of these reports carry the message GUID as
                // orderId.
                return fileDef.Orders.SelectMany(order => order.Value.CreateStatusReports(orderId, fileName, status, messages, fields)).Where(report => report != null).ToList();
            }

            return EmptyStatusReportsList;
        }

        public static Guid ExtractDocumentIdentification(this Document doc)
        {
            var id = doc?.CstmrPmtStsRpt?.OrgnlGrpInfAndSts?.OrgnlMsgId?.ExtractMsgIdGuid();

            // Yields Guid.Empty when any element on the path is missing or the extracted GUID is
            // empty, so callers only need to compare against Guid.Empty.
            return id != null && id != Guid.Empty ? new Guid(id.Value.ToString("N")) : Guid.Empty;
        }

        public static int? ExtractDocumentSequenceNumber(this Document doc)
        {
            return doc?.CstmrPmtStsRpt?.OrgnlGrpInfAndSts?.OrgnlMsgId?.ExtractMsgIdSequenceNumber();
        }

        public static IEnumerable<StatusReportMessage> Parse(this StatusReasonInformation8[] statuses)
        {
            // A null array yields null rather than an empty list; CreateStatusReport replaces null
            // messages with an empty list.
            return statuses?.Select(status => status.Parse()).Where(status => status != null).ToList();
        }

        public static StatusReportMessage Parse(this StatusReasonInformation8 status)
        {
            if (status != null)
            {
                var code = status.Rsn?.Item?.ToString();

                return new StatusReportMessage(status.AddtlInf.ExtractMessage(), code);
            }

            return null;
        }

        /// <summary>
        /// The greedy first part makes the capture the text after the last semicolon, so X;Y;Some
        /// text gives Some text, while a line with no semicolon fails to match and is kept whole.
        /// </summary>
        static Regex AdditionalInfoPattern = new Regex("^.+;(.+)$");

        private static string ExtractMessage(this string[] additionalInformation)
        {
            if (additionalInformation != null)
            {
                return string.Join(
                    Environment.NewLine,
                    additionalInformation.Select((info) =>
                    {
                        var regexMatch = AdditionalInfoPattern.Match(info);
                        if (regexMatch.Success)
                        {
                            return regexMatch.Groups[1].Value;
                        }
                        return info;
                    }).ToList());
            }

            // Missing additional information becomes an empty message text rather than null.
            return "";
        }
    }
}
