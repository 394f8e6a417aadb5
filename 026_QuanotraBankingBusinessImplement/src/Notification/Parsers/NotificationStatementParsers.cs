/*
 * Extracts payment-order notifications from the debit transactions of camt.053 statements and
 * camt.052 reports. The abstract base owns Parse and the mapping to results; each subclass only
 * flattens its own document type into Transaction records through Transactions. For each debit,
 * Parse looks for an order Guid in the message or payment-information id. When one is found, it
 * asks the payment file definitions for the matching payment ids and emits one tuple of order id,
 * payment id, file name and booking date per payment id. A file that throws is listed as invalid
 * and skipped, while the remaining files are still read.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Storage.Log;
using Camt052V4 = Quanotra.Banking.Business.Implementation.Resources.Camt052.V4;
using Camt053V4 = Quanotra.Banking.Business.Implementation.Resources.Camt053.V4;

namespace Quanotra.Banking.Business.Implementation.Notification.Parsers
{
    /// <summary>
    /// Reads the booked debits of camt.053 statements and camt.052 reports as notifications, the
    /// way NotificationCamt054v4Parser reads camt.054: each debit transaction whose message or
    /// payment-information id carries an order Guid yields the order id, its payment ids, the file
    /// name and the entry's booking date.
    /// </summary>
    internal abstract class NotificationStatementParser
    {
        /// <summary>
        /// One debit or credit transaction: batch or transaction references, direction and the
        /// entry's booking date.
        /// </summary>
        protected record Transaction(string MsgId, string PmtInfId, string InstrId, string EndToEndId, bool IsCredit, DateTime? BookingDate);

        /// <summary>
        /// Receives the untyped payload of a document. If the payload has the wrong type, the cast
        /// in the override throws, and Parse turns that into an invalid-file entry.
        /// </summary>
        protected abstract IEnumerable<Transaction> Transactions(object document);

        public IParsingResult<Tuple<Guid, string, string, DateTime?>> Parse(
            IUserConfig config,
            IEnumerable<DocumentFile> documents,
            IEnumerable<IPaymentFileDefinition> definitions,
            Action<double> onProgression
        )
        {
            IEnumerable<Tuple<Guid, string, string, DateTime?>> notifs = new List<Tuple<Guid, string, string, DateTime?>>();
            var ignoredFiles = new List<IParsingFileError>();
            documents.Progress(onProgression, doc =>
            {
                try
                {
                    // Credits are discarded before any matching takes place. ToList runs the lazy
                    // query inside the try, so a bad file is caught here rather than when the
                    // caller enumerates the result.
                    notifs = notifs.Concat(Transactions(doc.Document)
                        .Where(transaction => !transaction.IsCredit)
                        .SelectMany(transaction => Notifications(transaction, definitions, doc.FileName))
                        .ToList());
                }
                catch (Exception e)
                {
                    // The whole file is reported as invalid, even when some of its transactions
                    // were read before the failure.
                    ignoredFiles.Add(new ParsingFileError(doc.FileName, ParsingError.Invalid.ToString(), false));
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::Notification - File {0} does not have a valid camt format and is ignored", doc.FileName);
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, e);
                }
            });
            return new ParsingResult<Tuple<Guid, string, string, DateTime?>>(notifs, ignoredFiles);
        }

        private static IEnumerable<Tuple<Guid, string, string, DateTime?>> Notifications(Transaction transaction, IEnumerable<IPaymentFileDefinition> definitions, string fileName)
        {
            // Guid.Empty means neither id carried an order, and the transaction then contributes
            // nothing. Otherwise one tuple is produced per payment id the definitions return,
            // which may be none.
            var orderId = IdExtensions.TryExtractGuid(transaction.MsgId, transaction.PmtInfId);
            return orderId == Guid.Empty
                ? Enumerable.Empty<Tuple<Guid, string, string, DateTime?>>()
                : definitions.ExtractPaymentsIds(transaction.MsgId, transaction.PmtInfId, transaction.InstrId, transaction.EndToEndId)
                    .Select(paymentId => Tuple.Create(orderId, paymentId, fileName, transaction.BookingDate));
        }
    }

    internal class NotificationCamt053v4Parser : NotificationStatementParser
    {
        /// <summary>
        /// Batch message and payment-information ids take precedence over the transaction's own
        /// references field by field, so a batch without MsgId still falls back to the
        /// transaction's MsgId. Transactions without references are skipped, the entry's direction
        /// is used when the transaction has none, and a missing booking date stays null.
        /// </summary>
        protected override IEnumerable<Transaction> Transactions(object document) =>
            from statement in ((Camt053V4.Document)document)?.BkToCstmrStmt?.Stmt ?? Enumerable.Empty<Camt053V4.AccountStatement4>()
            from entry in statement?.Ntry ?? Enumerable.Empty<Camt053V4.ReportEntry4>()
            from details in entry?.NtryDtls ?? Enumerable.Empty<Camt053V4.EntryDetails3>()
            from tx in details?.TxDtls ?? Enumerable.Empty<Camt053V4.EntryTransaction4>()
            where tx.Refs != null
            select new Transaction(details.Btch?.MsgId ?? tx.Refs.MsgId, details.Btch?.PmtInfId ?? tx.Refs.PmtInfId, tx.Refs.InstrId, tx.Refs.EndToEndId,
                (tx.CdtDbtIndSpecified ? tx.CdtDbtInd : entry.CdtDbtInd) == Camt053V4.CreditDebitCode.CRDT, entry.BookgDt?.Item.ToNullable());
    }

    /// <summary>
    /// Same flattening as the camt.053 subclass, but over the reports of a camt.052 document and
    /// with the camt.052 types.
    /// </summary>
    internal class NotificationCamt052v4Parser : NotificationStatementParser
    {
        /// <summary>
        /// Any missing level (document, report list, entries, details or transactions) yields an
        /// empty sequence instead of an exception.
        /// </summary>
        protected override IEnumerable<Transaction> Transactions(object document) =>
            from report in ((Camt052V4.Document)document)?.BkToCstmrAcctRpt?.Rpt ?? Enumerable.Empty<Camt052V4.AccountReport16>()
            from entry in report?.Ntry ?? Enumerable.Empty<Camt052V4.ReportEntry4>()
            from details in entry?.NtryDtls ?? Enumerable.Empty<Camt052V4.EntryDetails3>()
            from tx in details?.TxDtls ?? Enumerable.Empty<Camt052V4.EntryTransaction4>()
            where tx.Refs != null
            select new Transaction(details.Btch?.MsgId ?? tx.Refs.MsgId, details.Btch?.PmtInfId ?? tx.Refs.PmtInfId, tx.Refs.InstrId, tx.Refs.EndToEndId,
                (tx.CdtDbtIndSpecified ? tx.CdtDbtInd : entry.CdtDbtInd) == Camt052V4.CreditDebitCode.CRDT, entry.BookgDt?.Item.ToNullable());
    }
}
