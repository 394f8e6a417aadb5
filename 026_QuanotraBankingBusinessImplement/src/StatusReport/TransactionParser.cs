/*
 * Builds status reports from the transaction entries of a payment order, one per entry that has an
 * original end-to-end id. Each report uses the entry's own status, its reason messages and the
 * flattened fields of its original transaction reference, and it is keyed by the original message
 * GUID.
 */
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Business.Implementation.Resources.Pain002.V3;

namespace Quanotra.Banking.Business.Implementation.StatusReport
{
    internal static class TransactionParser
    {
        public static IEnumerable<StatusReport> Parse(this PaymentTransactionInformation25[] transactions, IUserConfig config, System.Guid xmlMsgId, string fileName)
        {
            if (transactions != null)
            {
                return transactions.Select(transaction => transaction.Parse(config, xmlMsgId, fileName)).Where(report => report != null).ToList();
            }

            return ParsingExtensions.EmptyStatusReportsList;
        }

        private static StatusReport Parse(this PaymentTransactionInformation25 transaction, IUserConfig config, System.Guid xmlMsgId, string fileName)
        {
            // Entries without an end-to-end id yield null, which the array overload filters out.
            if (transaction.OrgnlEndToEndId != null)
            {
                var messages = transaction.StsRsnInf.Parse();
                var fields = transaction.OrgnlTxRef.ParseFields();

                return transaction.OrgnlEndToEndId.CreateStatusReport(xmlMsgId, fileName, transaction.TxSts.ToString(), messages, fields);
            }

            return null;
        }
    }
}
