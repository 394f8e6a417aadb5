/*
 * Converts camt.054 v4 bank-to-customer notification documents into BVR notifications. Parse walks
 * each document through nested levels: notifications, entries, entry details and transaction
 * details. Each level passes down the message id, notification id, the per-level indexes and
 * entry-level values (client BVR number, client QR-IBAN, reversal flag, booking and value dates)
 * so the innermost method can build one notification per transaction. Transactions that cannot be
 * identified or matched to a client come back as null and are dropped in Parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Implementation.Resources.Camt054.V4;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Business.Implementation.Bvr.Parsers
{
    /// <summary>
    /// V4 of PostFinance's messages following the camt.054 messaging standard.
    /// Cf. documentation for the ISO standard:
    ///     https://www.six-interbank-clearing.com/dam/downloads/en/standardization/iso/swiss-recommendations/implementation-guidelines.pdf
    /// Cf. for PostFinance's implementation specifics:
    ///     https://www.sps-bulletin.admin.ch/slm/BinaryDocumentServlet?documentId=28531
    ///     https://www.sps-bulletin.admin.ch/slm/BinaryDocumentServlet?documentId=28557
    /// </summary>
    internal class BvrCamt054v4Parser
    {
        /// <summary>
        /// Parses every camt.054 v4 document and never throws for a bad file: a document that fails
        /// is logged, listed as ignored with Invalid, and the other documents still go
        /// on.
        /// </summary>
        public IParsingResult<Model.Bvr.IBvrNotification> Parse(IUserConfig config, IEnumerable<DocumentFile> documents, Action<double> onProgression)
        {
            // Each processed document appends its results through Concat. Each document's part is
            // already a list, so the chain never re-runs parsing.
            IEnumerable<Model.Bvr.IBvrNotification> bvrs = new List<Model.Bvr.IBvrNotification>();
            var ignoredFiles = new List<IParsingFileError>();
            documents.Progress(onProgression, doc =>
            {
                try
                {
                    // ToList forces the lazy SelectMany chain to run inside the try. Without it,
                    // an exception from a bad document would only surface when the caller
                    // enumerates the result, outside this per-document catch. Null results from
                    // ParseTransactionDetails are filtered out here.
                    bvrs = bvrs.Concat(this.ParseDocument(config, doc)
                        .Where(bvr => bvr != null)
                        .ToList());
                }
                catch (Exception ex)
                {
                    // The whole file is listed as ignored, not just the failing transaction.
                    // Anything this file added before the exception is discarded because the
                    // Concat above never ran.
                    ignoredFiles.Add(new ParsingFileError(doc.FileName, ParsingError.Invalid.ToString(), false));
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::Bvr - File {0} does not have a valid camt format and is ignored", doc.FileName);
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);
                }
            });
            return new ParsingResult<Model.Bvr.IBvrNotification>(bvrs, ignoredFiles);
        }

        private IEnumerable<Model.Bvr.IBvrNotification> ParseDocument(IUserConfig config, DocumentFile document)
        {
            // A file with no notification list yields nothing and is not reported as ignored. If
            // the payload is not this v4 Document type, the cast throws and Parse treats the file
            // as invalid.
            if (((Document)document.Document)?.BkToCstmrDbtCdtNtfctn?.Ntfctn == null)
            {
                return new List<Model.Bvr.IBvrNotification>();
            }
            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::Bvr - Parsing file {0}", document.FileName);
            // The message id may be null when the group header is absent. It is only passed on as
            // input to the transaction identification.
            string msgId = ((Document)document.Document)?.BkToCstmrDbtCdtNtfctn?.GrpHdr?.MsgId;
            // SelectMany's index overload supplies the 0-based notification position used in the
            // transaction identification.
            return ((Document)document.Document)?.BkToCstmrDbtCdtNtfctn?.Ntfctn
                .Ensure()
                .SelectMany((ntfc, index)
                    => this.ParseNotification(config, document.FileName, msgId, ntfc, index));
        }

        private IEnumerable<Model.Bvr.IBvrNotification> ParseNotification(IUserConfig config, string fileName, string msgId, AccountNotification7 notification, int ntfcIndex)
        {
            if (notification?.Ntry == null)
            {
                return new List<Model.Bvr.IBvrNotification>();
            }
            // The notification id and the 0-based entry index from the SelectMany below feed the
            // per-transaction identification.
            string ntfcId = notification?.Id;
            return notification?.Ntry
                .Ensure()
                .SelectMany((entry, index)
                    => this.ParseEntry(config, fileName, msgId, ntfcId, ntfcIndex, entry, index));
        }

        private IEnumerable<Model.Bvr.IBvrNotification> ParseEntry(IUserConfig config, string fileName, string msgId, string ntfcId, int ntfcIndex, ReportEntry4 entry, int entryIndex)
        {
            if (entry?.NtryDtls == null)
            {
                return new List<Model.Bvr.IBvrNotification>();
            }
            // The booking date becomes processingDate and the value date becomes
            // comptabilisationDate. Both are handed down to every transaction of this entry.
            var processingDate = entry?.BookgDt?.Item.ToNullable();
            var comptabilisationDate = entry?.ValDt?.Item.ToNullable();
            // The client BVR number and QR-IBAN read from the entry are fallbacks for each
            // transaction. The transaction level can override the BVR number from its EndToEndId.
            string clientBvrNumber = entry.ExtractClientBvrNumber();
            string clientQrIban = entry.ExtractClientQrIban();
            bool? reversalIndicator = entry?.RvslInd;
            return entry?.NtryDtls
                .Ensure()
                .SelectMany((entryDetails, index)
                    => this.ParseEntryDetails(config, fileName, msgId, ntfcId, ntfcIndex, entryIndex, entryDetails, index, clientBvrNumber, clientQrIban, reversalIndicator, comptabilisationDate, processingDate));
        }

        private IEnumerable<Model.Bvr.IBvrNotification> ParseEntryDetails(IUserConfig config, string fileName, string msgId, string ntfcId, int ntfcIndex, int entryIndex, EntryDetails3 entryDetails, int entryDetailsIndex, string clientBvrNumber, string clientQrIban, bool? reversalIndicator, DateTime? comptabilisationDate, DateTime? processingDate)
        {
            if (entryDetails?.TxDtls != null)
            {
                int index = 0;
                foreach (var details in entryDetails?.TxDtls)
                {
                    // The index is incremented before use, so transaction indexes are 1-based
                    // (first transaction gets 1). The notification, entry and details indexes are
                    // 0-based.
                    int i = index;
                    index = ++i;
                    yield return this.ParseTransactionDetails(config, fileName, msgId, ntfcId, ntfcIndex, entryIndex, entryDetailsIndex, details, index, clientBvrNumber, clientQrIban, reversalIndicator, comptabilisationDate, processingDate);
                }
            }
        }

        private Model.Bvr.IBvrNotification ParseTransactionDetails(IUserConfig config, string fileName, string msgId, string ntfcId, int ntfcIndex, int entryIndex, int entryDetailsIndex, EntryTransaction4 details, int txIndex, string clientBvrNumber, string clientQrIban, bool? reversalIndicator, DateTime? comptabilisationDate, DateTime? processingDate)
        {
            // The identification combines the client numbers, message and notification ids and all
            // four indexes. When it is null the transaction is skipped.
            string id = details?.ExtractIdentification(clientBvrNumber, clientQrIban, msgId, ntfcId, ntfcIndex, entryIndex, entryDetailsIndex, txIndex);
            // Only the first proprietary reference is read. Its type is mapped through the code
            // table, so unknown codes give a null code.
            string code = details?.Refs?.Prtry?[0]?.Tp?.ExtractTransactionCode();
            if (id != null)
            {
                // The id is replaced by its SHA-256 encoding, so the notification carries the hash
                // rather than the raw composed identification.
                id = InterfaceProvider.Provide<Base.Crypto.IHashEncoder>().EncodeWithSha256(id);
                string family = details?.BkTxCd?.Domn?.Fmly?.SubFmlyCd;
                bool isCredit = details?.CdtDbtInd == CreditDebitCode.CRDT;
                // A reference parsed from a "chdd-" EndToEndId takes precedence over the
                // structured remittance information.
                string bvr = details?.Refs?.EndToEndId?.ExtractBvrReferenceNumberFromEndToEndId() ?? details?.RmtInf?.Strd?.ExtractBvrReferenceNumber();
                string cur = details?.Amt?.Ccy;
                decimal? amt = details?.Amt?.Value;
                // The first of acceptance date-time, interbank settlement date and trade
                // settlement date that has a value is used.
                DateTime? processingDt = details?.RltdDts?.AccptncDtTm.ToNullable()
                    ?? details?.RltdDts?.IntrBkSttlmDt.ToNullable()
                    ?? details?.RltdDts?.TradActvtyCtrctlSttlmDt.ToNullable();
                string errorText = details?.RmtInf?.ExtractRejectionCode();
                // The charges currency falls back to the transaction currency when no
                // total-charges amount exists. The charges amount itself then stays null.
                string chargesCcy = details?.Chrgs?.TtlChrgsAndTaxAmt != null ? details?.Chrgs?.TtlChrgsAndTaxAmt?.Ccy : cur;
                decimal? chargesAmt = details?.Chrgs?.TtlChrgsAndTaxAmt?.Value;
                // A client number embedded in a "chdd-" EndToEndId overrides the one taken from
                // the entry.
                string bvrClientNumber = details?.Refs?.EndToEndId?.ExtractClientBvrNumberFromEndToEnd() ?? clientBvrNumber;
                Model.Payment.IParty debtor = details?.ExtractDebtor();
                Model.Payment.IParty creditor = details?.ExtractCreditor();
                // For a credit the creditor's account is checked, for a debit the debtor's. The
                // IBAN is kept only if it is a QR-IBAN.
                string senderQrIban = (isCredit ? creditor?.Account?.Iban : debtor?.Account?.Iban)?.ExtractClientQrIban();
                // The transaction is dropped only when all three client identifiers are blank. At
                // least one must identify the client.
                if (!(string.IsNullOrWhiteSpace(bvrClientNumber) && string.IsNullOrWhiteSpace(clientQrIban) && string.IsNullOrWhiteSpace(senderQrIban)))
                {
                    // Without a BVR reference there is nothing to report, so null is returned.
                    if (!string.IsNullOrWhiteSpace(bvr))
                    {
                        // When a sender QR-IBAN was found, the BVR client number is passed as
                        // null. The entry-level QR-IBAN is preferred over the sender's. A missing
                        // amount becomes 0.00.
                        var bvrNotification = InterfaceProvider.Provide<Model.Bvr.IBvrNotificationFactory>().Create(id, default, code,
                                family,
                                isCredit,
                                reversalIndicator,
                                !string.IsNullOrWhiteSpace(senderQrIban) ? null : bvrClientNumber,
                                clientQrIban.EnsureNull() ?? senderQrIban.EnsureNull(),
                                bvr, cur, amt ?? 0.00M,
                                debtor,
                                creditor,
                                processingDt,
                                processingDate,
                                comptabilisationDate,
                                errorText,
                                chargesCcy, chargesAmt, null,
                                fileName);
                        // The created notification is handed to V11Generator.GenerateLine, and its
                        // return value is what Parse collects.
                        return new V11Generator().GenerateLine(config, bvrNotification);
                    }
                }
            }
            // Null marks a skipped transaction. Parse removes these before building the result.
            return null;
        }
    }
}
