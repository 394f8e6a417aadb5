/*
 * Reads camt.054 V4 bank-to-customer debit/credit notification documents and turns each
 * transaction detail into a BVR notification. Parse loops over the document files. ParseDocument,
 * ParseNotification, ParseEntry and ParseEntryDetails then walk down the document tree, passing
 * the message id, notification id, client reference, reversal flag and dates to
 * ParseTransactionDetails, which builds one notification per transaction. A file that throws
 * during parsing is logged and listed as ignored, and the batch carries on. Transactions skipped
 * as null are filtered out before collection.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Business.Implementation.Resources;
using Quanotra.Banking.Business.Implementation.Resources.Camt054.V4;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Bvr;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quanotra.Banking.Base;
using System.Xml.Serialization;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Storage.Log;
using Document = Quanotra.Banking.Business.Implementation.Resources.Camt054.V4.Document;
using System.Globalization;
using Quanotra.Banking.Base.Extensions;

namespace Quanotra.Banking.Business.Implementation.Bvr.Parsers
{
    internal class BvrCamt054Parser
    {
        /// <summary>
        /// Returns the notifications from all readable files, together with the names of files
        /// whose parsing threw.
        /// </summary>
        public IParsingResult<IBvrNotification> Parse(IUserConfig config, IEnumerable<DocumentFile> documents, Action<double> onProgression)
        {
            // Typed as IEnumerable so that each document's list can be appended with Concat; every
            // piece added is an already built list.
            IEnumerable<IBvrNotification> bvrs = new List<IBvrNotification>();
            var ignoredFiles = new List<string>();

            documents.Progress(onProgression, doc =>
            {
                try
                {
                    // ToList must stay inside the try, because the SelectMany and yield chain
                    // below is lazy. Without it, exceptions from malformed content would surface
                    // later, outside this catch, when the result is enumerated. Null items are
                    // transactions that ParseTransactionDetails chose to skip.
                    bvrs = bvrs.Concat(ParseDocument(config, doc).Where(bvr => bvr != null).ToList());
                }
                catch(Exception e)
                {
                    //Only process files if we can. The file can be wrong format.
                    ignoredFiles.Add(doc.FileName);
                    // The file name, the full exception message and the stack trace are logged as
                    // three separate lines.
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, String.Format(CultureInfo.InvariantCulture, "Business::Bvr - File {0} does not have a valid camt format and is ignored", doc.FileName));
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, e.GetFullMessage());
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, e.StackTrace);
                }
            });

            return new ParsingResult<IBvrNotification>(bvrs, ignoredFiles);
        }

        private IEnumerable<IBvrNotification> ParseDocument(IUserConfig config, DocumentFile document)
        {
            // If the deserialized object is not a camt.054 V4 Document, the cast throws and Parse
            // records the file as ignored. If the notification list is missing, the result is
            // empty and nothing is logged.
            if (((Document)document.Document)?.BkToCstmrDbtCdtNtfctn?.Ntfctn == null) return new List<IBvrNotification>();

            InterfaceProvider.Provide<ILogger>().WriteLine(config, String.Format(CultureInfo.InvariantCulture, "Business::Bvr - Parsing file {0}", document.FileName));

            // The group header message id is shared by every transaction in the file and feeds
            // into its identification.
            var msgId = ((Document)document.Document)?.BkToCstmrDbtCdtNtfctn?.GrpHdr?.MsgId;

            return ((Document)document.Document)?.BkToCstmrDbtCdtNtfctn?.Ntfctn?.SelectMany(ntfc =>
            {
                return ParseNotification(config, document.FileName, msgId, ntfc);
            });
        }
        
        private IEnumerable<IBvrNotification> ParseNotification(IUserConfig config, string fileName,  string msgId, AccountNotification7 notification)
        {
            if (notification?.Ntry == null) return new List<IBvrNotification>();

            // The notification id is passed down alongside the message id for the same
            // identification.
            var ntfcId = notification?.Id;

            return notification?.Ntry?.SelectMany(entry =>
            {
                return ParseEntry(config, fileName, msgId, ntfcId, entry);
            });
        }

        private IEnumerable<IBvrNotification> ParseEntry(IUserConfig config, string fileName, string msgId, string ntfcId, ReportEntry4 entry)
        {
            if (entry?.NtryDtls == null) return new List<IBvrNotification>();

            // The booking date travels as processingDate and is later given as bookingDate, while
            // the value date becomes comptabilisationDate.
            var processingDate = entry?.BookgDt?.Item;
            var comptabilisationDate = entry?.ValDt?.Item;
            // The entry reference is canonicalized once per entry and reused for every transaction
            // under it, both as client reference and inside the identification.
            var clientBvrNumber =
                InterfaceProvider.Provide<IFinanceUtilsFactory>()
                    .CreatePostalAccountUtils()
                    .Canonicalize(entry?.NtryRef);
            var reversalIndicator = entry?.RvslInd;

            return entry?.NtryDtls?.SelectMany(entryDetails =>
            {
                return ParseEntryDetails(config, fileName, msgId, ntfcId, entryDetails, clientBvrNumber, reversalIndicator, comptabilisationDate, processingDate);
            });
        }

        private IEnumerable<IBvrNotification> ParseEntryDetails(IUserConfig config, string fileName, string msgId, string ntfcId, EntryDetails3 entryDetails, string clientBvrNumber, bool? reversalIndicator, DateTime? comptabilisationDate, DateTime? processingDate)
        {
            // This is an iterator, so none of its body runs until the caller enumerates it.
            if (entryDetails?.TxDtls == null) yield break;

            int index = 0;
            foreach (var details in entryDetails?.TxDtls)
            {
                // The index restarts at 1 for each entry-details block. Three transactions get 1,
                // 2 and 3, and a second block under the same entry starts at 1 again, so the index
                // alone does not tell those blocks apart.
                index = index+1; //Start at line #1

                yield return ParseTransactionDetails(config, fileName, msgId, ntfcId, details, index, clientBvrNumber, reversalIndicator, comptabilisationDate, processingDate);
            }
        }

        private IBvrNotification ParseTransactionDetails(IUserConfig config, string fileName, string msgId, string ntfcId, EntryTransaction4 details, int index, string clientBvrNumber, bool? reversalIndicator, DateTime? comptabilisationDate, DateTime? processingDate)
        {
            //Mandatory Fields
            var identification = details?.ExtractIdentification(clientBvrNumber, msgId, ntfcId, index);
            var transactionCode = details?.Refs?.Prtry?[0]?.Tp?.ExtractTransactionCode();
            // A transaction without an identification is dropped by returning null, which Parse
            // filters out.
            if (identification == null) return null;

            // The stored identification is the SHA-256 encoding of the extracted value, not the
            // raw value.
            identification = InterfaceProvider.Provide<IHashEncoder>().EncodeWithSha256(identification);

            var transactionSubCode = details?.BkTxCd?.Domn?.Fmly?.SubFmlyCd;
            // Only an explicit CRDT counts as a credit; a missing indicator is treated as a debit.
            var isCredit = details?.CdtDbtInd == CreditDebitCode1.CRDT;
            var codeLine = details?.RmtInf?.Strd?.ExtractBvrReferenceNumber();

            var paymentCurrency = details?.Amt?.Ccy;
            var paymentAmount = details?.Amt?.Value;

            // Takes the first non-null of acceptance date-time, interbank settlement date and
            // contractual settlement date.
            var valueDate = details?.RltdDts?.AccptncDtTm ?? details?.RltdDts?.IntrBkSttlmDt ?? details?.RltdDts?.TradActvtyCtrctlSttlmDt;
            var rejectCode = details?.RmtInf?.Strd?.ExtractRejectionCode()
                             ?? details?.RmtInf?.Ustrd?.ExtractRejectionCode();

            //Optional Fields
            var commissionCurrency = details?.Chrgs?.TtlChrgsAndTaxAmt == null ? paymentCurrency
                : details?.Chrgs?.TtlChrgsAndTaxAmt?.Ccy;
            // When no total charges are given, the commission currency falls back to the payment
            // currency while this amount stays null.
            var commissionAmount = details?.Chrgs?.TtlChrgsAndTaxAmt?.Value;
            var bvrImageReference = details?.ExtractBvImageRef(clientBvrNumber);

            //Debtor & Creditor
            var debtor = details?.ExtractDebtor();
            var creditor = details?.ExtractCreditor();

            //If we can't read the details of a debit, skip the line. The bank file do not respect the Bvr 54V4 standards
            if (!isCredit && (clientBvrNumber == null || codeLine == null)) return null;
            
            // At this point a debit always has both a client reference and a code line, while
            // credits may lack either. A missing payment amount is stored as 0.00, and each new
            // notification starts as Unacked.
            var bvrNotification = InterfaceProvider.Provide<IBvrNotificationFactory>().Create(
                identification: identification,
                status: BvrStatuses.Unacked,
                transactionCode: transactionCode,
                transactionSubCode: transactionSubCode,
                isCredit: isCredit,
                reversalIndicator: reversalIndicator,
                clientReference: clientBvrNumber,
                codeLine: codeLine,
                paymentCurrency: paymentCurrency,
                paymentAmount: paymentAmount ?? 0.00m,
                debtor: debtor,
                creditor: creditor,
                valueDate: valueDate,
                bookingDate: processingDate,
                comptabilisationDate: comptabilisationDate,
                rejectCode: rejectCode,
                commissionCurrency: commissionCurrency,
                commissionAmount: commissionAmount,
                bvrImageReference: bvrImageReference,
                fileName: fileName
            );

            // The caller receives whatever V11Generator.GenerateLine returns for this
            // notification, not the factory's object directly.
            return new V11Generator().GenerateLine(config, bvrNotification);
        }
    }
}
