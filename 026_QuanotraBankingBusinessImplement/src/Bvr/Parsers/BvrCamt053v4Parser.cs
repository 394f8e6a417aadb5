/*
 * Turns the transactions of camt.053 statements into BVR notifications, each passed through the
 * V11 generator. Parse walks the documents with progress reporting and handles failures one file
 * at a time. ParseDocument flattens statements, entries, entry details and transactions and
 * records the position of each. ParseTransaction then decides whether a transaction qualifies and
 * builds the notification. A transaction qualifies only when it yields an identification, a BVR
 * reference and at least one of a client BVR number, an entry QR-IBAN or a sender QR-IBAN; all
 * other transactions come back as null and are filtered out.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Implementation.Resources.Camt053.V4;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Business.Implementation.Bvr.Parsers
{
    /// <summary>
    /// Reads BVR/QR payments from camt.053 statements the way BvrCamt054v4Parser reads them from
    /// camt.054: one notification for each transaction that has a client BVR number or QR-IBAN and
    /// a BVR reference, turned into its V11 line. With ignoreCamt53 the statements give nothing.
    /// </summary>
    internal class BvrCamt053v4Parser
    {
        public IParsingResult<IBvrNotification> Parse(IUserConfig config, IEnumerable<DocumentFile> documents, bool ignoreCamt53, Action<double> onProgression)
        {
            IEnumerable<IBvrNotification> bvrs = new List<IBvrNotification>();
            var ignoredFiles = new List<IParsingFileError>();
            // When the flag is set no document is opened, and the result holds neither
            // notifications nor ignored files.
            if (ignoreCamt53)
            {
                return new ParsingResult<IBvrNotification>(bvrs, ignoredFiles);
            }
            documents.Progress(onProgression, doc =>
            {
                try
                {
                    // Concat is lazy, so ToList forces this document's walk to run here, inside
                    // the try. Without it a broken file would throw later, when the caller
                    // enumerates the result, instead of being caught and listed. The null filter
                    // drops the transactions that ParseTransaction rejected.
                    bvrs = bvrs.Concat(ParseDocument(config, doc).Where(bvr => bvr != null).ToList());
                }
                catch (Exception ex)
                {
                    // The whole file is dropped and reported as invalid, including any
                    // transactions read before the failure. The message and the exception are
                    // logged as two separate lines, and the remaining documents are still
                    // processed.
                    ignoredFiles.Add(new ParsingFileError(doc.FileName, ParsingError.Invalid.ToString(), false));
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::Bvr - File {0} does not have a valid camt format and is ignored", doc.FileName);
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);
                }
            });
            return new ParsingResult<IBvrNotification>(bvrs, ignoredFiles);
        }

        private IEnumerable<IBvrNotification> ParseDocument(IUserConfig config, DocumentFile document)
        {
            // A payload of another type makes the cast throw, and Parse catches that. A null
            // payload or a missing BkToCstmrStmt leads through the null-conditional chain to the
            // empty fallback below.
            var statement = ((Document)document.Document)?.BkToCstmrStmt;
            // The group header's message id is shared by every statement in the file and goes into
            // each transaction's identification.
            string msgId = statement?.GrpHdr?.MsgId;
            // Statement, entry and details positions are zero-based, while the transaction
            // position is shifted to one-based. For example, the second transaction of the first
            // details of the first entry of the first statement is passed as 0, 0, 0, 2.
            return statement?.Stmt.Ensure().SelectMany((stmt, stmtIndex) =>
                stmt.Ntry.Ensure().SelectMany((entry, entryIndex) =>
                    entry.NtryDtls.Ensure().SelectMany((details, detailsIndex) =>
                        details.TxDtls.Ensure().Select((tx, txIndex) =>
                            ParseTransaction(config, document.FileName, msgId, stmt.Id, stmtIndex, entryIndex, entry, detailsIndex, tx, txIndex + 1)))))
                ?? Enumerable.Empty<IBvrNotification>();
        }

        private IBvrNotification ParseTransaction(IUserConfig config, string fileName, string msgId, string stmtId, int stmtIndex, int entryIndex, ReportEntry4 entry, int entryDetailsIndex, EntryTransaction4 details, int txIndex)
        {
            string clientBvrNumber = entry.ExtractClientBvrNumber();
            string clientQrIban = entry.ExtractClientQrIban();
            string id = details.ExtractIdentification(clientBvrNumber, clientQrIban, msgId, stmtId, stmtIndex, entryIndex, entryDetailsIndex, txIndex);
            // The reference extracted from the end-to-end id takes priority. Structured remittance
            // information is only consulted when the first source gives null; an empty string from
            // it is then rejected by the blank check below.
            string bvr = details.Refs?.EndToEndId?.ExtractBvrReferenceNumberFromEndToEndId() ?? details.RmtInf?.Strd?.ExtractBvrReferenceNumber();
            if (id == null || string.IsNullOrWhiteSpace(bvr))
            {
                return null;
            }

            // The transaction's own credit/debit indicator applies only when it was present in the
            // XML; otherwise the entry's indicator is used.
            bool isCredit = (details.CdtDbtIndSpecified ? details.CdtDbtInd : entry.CdtDbtInd) == CreditDebitCode.CRDT;
            // A client number carried in the end-to-end id overrides the one taken from the entry.
            string bvrClientNumber = details.Refs?.EndToEndId?.ExtractClientBvrNumberFromEndToEnd() ?? clientBvrNumber;
            IParty debtor = details.ExtractDebtor();
            IParty creditor = details.ExtractCreditor();
            // For a credit the creditor's account IBAN is examined, and for a debit the debtor's.
            string senderQrIban = (isCredit ? creditor?.Account?.Iban : debtor?.Account?.Iban)?.ExtractClientQrIban();
            if (string.IsNullOrWhiteSpace(bvrClientNumber) && string.IsNullOrWhiteSpace(clientQrIban) && string.IsNullOrWhiteSpace(senderQrIban))
            {
                return null;
            }

            string currency = details.Amt?.Ccy;
            // The id goes through the SHA-256 encoder before it becomes the notification key. When
            // a sender QR-IBAN exists, the client BVR number is passed as null, and the entry's
            // QR-IBAN is preferred over the sender's. Only the first proprietary reference's type
            // gives the transaction code. A missing amount becomes 0.00. The transaction date
            // tries acceptance, then interbank settlement, then trade settlement. Charges keep
            // their own currency when present and otherwise take the transaction's.
            var notification = InterfaceProvider.Provide<IBvrNotificationFactory>().Create(
                InterfaceProvider.Provide<IHashEncoder>().EncodeWithSha256(id),
                BvrStatuses.Unacked,
                details.Refs?.Prtry?[0]?.Tp?.ExtractTransactionCode(),
                details.BkTxCd?.Domn?.Fmly?.SubFmlyCd,
                isCredit,
                entry.RvslIndSpecified ? entry.RvslInd : null,
                !string.IsNullOrWhiteSpace(senderQrIban) ? null : bvrClientNumber,
                clientQrIban.EnsureNull() ?? senderQrIban.EnsureNull(),
                bvr,
                currency,
                details.Amt?.Value ?? 0.00M,
                debtor,
                creditor,
                details.RltdDts?.AccptncDtTm.ToNullable() ?? details.RltdDts?.IntrBkSttlmDt.ToNullable() ?? details.RltdDts?.TradActvtyCtrctlSttlmDt.ToNullable(),
                entry.BookgDt?.Item.ToNullable(),
                entry.ValDt?.Item.ToNullable(),
                details.RmtInf?.ExtractRejectionCode(),
                details.Chrgs?.TtlChrgsAndTaxAmt != null ? details.Chrgs.TtlChrgsAndTaxAmt.Ccy : currency,
                details.Chrgs?.TtlChrgsAndTaxAmt?.Value,
                details.ExtractBvImageRef(bvrClientNumber),
                fileName);
            // A new generator is created for each transaction, and the notification it returns is
            // what Parse collects and filters for null.
            return new V11Generator().GenerateLine(config, notification);
        }
    }
}
