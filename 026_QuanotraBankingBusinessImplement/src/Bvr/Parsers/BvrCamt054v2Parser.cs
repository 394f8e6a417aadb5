/*
 * Turns camt.054 version 2 debit/credit notification documents into BVR notifications. Parse runs
 * each document with progress reporting, then the private methods descend through notifications,
 * entries, entry details and transactions. Each level passes down the message id, the notification
 * id, positional indexes and entry-level values such as dates, client BVR number, QR-IBAN, credit
 * flag and reversal indicator. ParseTransactionDetails builds a hashed identification and, when
 * both a client identifier and a BVR reference are present, creates a notification and returns
 * what V11Generator.GenerateLine makes of it; otherwise it returns null. A document that throws is
 * recorded as an ignored file and logged, and the remaining documents are still parsed.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Implementation.Resources.Camt054.V2;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Storage.Log;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.Bvr.Parsers
{
  internal class BvrCamt054v2Parser
  {
    public IParsingResult<IBvrNotification> Parse(IUserConfig config, IEnumerable<DocumentFile> documents, Action<double> onProgression)
    {
      IEnumerable<IBvrNotification> bvrs = new List<IBvrNotification>();
      List<IParsingFileError> ignoredFiles = new List<IParsingFileError>();
      documents.Progress(onProgression, doc =>
      {
        try
        {
          // ToList forces the lazy SelectMany chain to run inside this try, so exceptions from any
          // nested level are caught here for this file. Null results from ParseTransactionDetails
          // are dropped.
          bvrs = bvrs.Concat(ParseDocument(config, doc).Where(bvr => bvr != null).ToList());
        }
        catch (Exception ex)
        {
          ignoredFiles.Add(new ParsingFileError(doc.FileName, ParsingError.Invalid.ToString(), false));
          InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::Bvr - File {0} does not have a valid camt format and is ignored", doc.FileName);
          InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);
          return;
        }
      });
      return new ParsingResult<IBvrNotification>(bvrs, ignoredFiles);
    }

    private IEnumerable<IBvrNotification> ParseDocument(IUserConfig config, DocumentFile document)
    {
      // The cast to Document throws if the payload is another type, and Parse then lists the file
      // as invalid. A document with no notifications yields an empty list and is not reported.
      if (((Document)document.Document)?.BkToCstmrDbtCdtNtfctn?.Ntfctn == null)
      {
        return new List<IBvrNotification>();
      }

      InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::Bvr - Parsing file {0}", document.FileName);
      var msgId = ((Document)document.Document)?.BkToCstmrDbtCdtNtfctn?.GrpHdr?.MsgId;

      // If the notification is not a BankToCustomerDebitCreditNotificationV02, the `as` cast makes
      // this return null. The Where call in Parse then throws, so the file ends up in the ignored
      // list.
      return (((Document)document.Document)?.BkToCstmrDbtCdtNtfctn as BankToCustomerDebitCreditNotificationV02)?.Ntfctn
        .Ensure()
        .SelectMany((ntfc, index) => ParseNotification(config, document.FileName, msgId, ntfc, index));
    }

    private IEnumerable<IBvrNotification> ParseNotification(IUserConfig config, string fileName, string msgId, AccountNotification2 notification, int ntfcIndex)
    {
      if (notification?.Ntry is null)
      {
        return new List<IBvrNotification>();
      }

      string ntfcId = notification?.Id;

      return notification
        .Ntry
        .Ensure()
        .SelectMany((entry, index) => ParseEntry(config, fileName, msgId, ntfcId, ntfcIndex, entry, index));
    }

    private IEnumerable<IBvrNotification> ParseEntry(IUserConfig config, string fileName, string msgId, string ntfcId, int ntfcIndex, ReportEntry2 entry, int entryIndex)
    {
      if (entry?.NtryDtls == null)
      {
        return new List<IBvrNotification>();
      }

      var processingDate = entry?.BookgDt?.Item.ToNullable();
      var comptabilisationDate = entry?.ValDt?.Item.ToNullable();
      string clientBvrNumber = entry?.ExtractClientBvrNumber();
      string clientQrIban = entry?.ExtractClientQrIban();
      var isCredit = entry?.CdtDbtInd == CreditDebitCode.CRDT;
      var reversalIndicator = entry?.RvslInd;

      return entry?
        .NtryDtls
        .Ensure()
        .SelectMany((entryDetails, index) => ParseEntryDetails(config, fileName, msgId, ntfcId, ntfcIndex, entryIndex, entryDetails, index, clientBvrNumber, clientQrIban, reversalIndicator, isCredit, comptabilisationDate, processingDate));
    }

    private IEnumerable<IBvrNotification> ParseEntryDetails(IUserConfig config, string fileName, string msgId, string ntfcId, int ntfcIndex, int entryIndex, EntryDetails1 entryDetails, int entryDetailsIndex, string clientBvrNumber, string clientQrIban, bool? reversalIndicator, bool isCredit, DateTime? comptabilisationDate, DateTime? processingDate)
    {
      if (entryDetails?.TxDtls != null)
      {
        int index = 0;
        // Transaction positions are numbered from 1 through the pre-increment, while notification,
        // entry and entry-details positions are zero-based. For example, the first transaction of
        // the first entry gets entryIndex 0 and txIndex 1.
        foreach (EntryTransaction2 txDetails in entryDetails?.TxDtls)
        {
          yield return ParseTransactionDetails(config, fileName, msgId, ntfcId, ntfcIndex, entryIndex, entryDetailsIndex, txDetails, ++index, clientBvrNumber, clientQrIban, reversalIndicator, isCredit, comptabilisationDate, processingDate);
        }
      }
    }

    private IBvrNotification ParseTransactionDetails(IUserConfig config, string fileName, string msgId, string ntfcId, int ntfcIndex, int entryIndex, int entryDetailsIndex, EntryTransaction2 details, int txIndex, string clientBvrNumber, string clientQrIban, bool? reversalIndicator, bool isCredit, DateTime? comptabilisationDate, DateTime? processingDate)
    {
      // The identification combines reference values with all four positions, so otherwise
      // identical transactions at different positions get different values. A null identification
      // skips the transaction.
      var bkTxCdCode = details?.ExtractIdentification(clientBvrNumber, clientQrIban, msgId, ntfcId, ntfcIndex, entryIndex, entryDetailsIndex, txIndex);
      var transactionCode = details?.Refs?.Prtry?.Tp?.ExtractTransactionCode();
      if (bkTxCdCode != null)
      {
        bkTxCdCode = InterfaceProvider.Provide<IHashEncoder>().EncodeWithSha256(bkTxCdCode);
        var subFamilyCode = details?.BkTxCd?.Domn?.Fmly?.SubFmlyCd;
        // A BVR reference taken from the end-to-end id takes precedence over one from structured
        // remittance information.
        var bvrNumberRef = details?.Refs?.EndToEndId?.ExtractBvrReferenceNumberFromEndToEndId() ?? details?.RmtInf?.Strd?.ExtractBvrReferenceNumber();
        var currencyCode = details?.AmtDtls?.InstdAmt?.Amt?.Ccy;
        var amount = details?.AmtDtls?.InstdAmt?.Amt?.Value;
        // The submission date falls back from acceptance date-time to interbank settlement date,
        // then to trade settlement date.
        var bookingDate = details?.RltdDts?.AccptncDtTm.ToNullable() ?? details?.RltdDts?.IntrBkSttlmDt.ToNullable() ?? details?.RltdDts?.TradActvtyCtrctlSttlmDt.ToNullable();
        var rejectionCode = details?.RmtInf?.ExtractRejectionCode();
        // Only the first charges record is read. When it has no total, the charges currency falls
        // back to the instructed amount's currency.
        var chargesCurrencyCode = details?.Chrgs is not null && details?.Chrgs[0] is not null && details?.Chrgs[0]?.TtlChrgsAndTaxAmt is not null
          ? details?.Chrgs?[0]?.TtlChrgsAndTaxAmt?.Ccy
          : currencyCode;
        var chargesAmount = details?.Chrgs?[0]?.TtlChrgsAndTaxAmt?.Value;
        var clientBvrNumberStructured = details?.Refs?.EndToEndId?.ExtractClientBvrNumberFromEndToEnd() ?? clientBvrNumber;
        var debtor = details?.ExtractDebtor();
        var creditor = details?.ExtractCreditor();
        // For a debit the debtor's account IBAN is checked for a QR-IBAN; for a credit the
        // creditor's is checked.
        var debtorClientQrIban = !isCredit ? debtor?.Account?.Iban?.ExtractClientQrIban() : creditor?.Account?.Iban?.ExtractClientQrIban();

        // A notification is created only when at least one client identifier is non-blank and the
        // BVR reference is non-blank.
        if ((!string.IsNullOrWhiteSpace(clientBvrNumberStructured) || !string.IsNullOrWhiteSpace(clientQrIban) || !string.IsNullOrWhiteSpace(debtorClientQrIban)) && !string.IsNullOrWhiteSpace(bvrNumberRef))
        {
          // The client BVR number is dropped whenever a counterparty QR-IBAN was found. The
          // entry-level QR-IBAN wins over the counterparty one, and a missing amount becomes 0.00.
          IBvrNotification bvrNotification = InterfaceProvider.Provide<IBvrNotificationFactory>().Create(
          identification: bkTxCdCode,
          status: BvrStatuses.Unacked,
          transactionCode: transactionCode,
          bankTransactionCode: subFamilyCode,
          isCredit: isCredit,
          reversalIndicator: reversalIndicator,
          clientBvrNumber: string.IsNullOrWhiteSpace(debtorClientQrIban) ? clientBvrNumberStructured : null,
          clientQrIban: clientQrIban.EnsureNull() ?? debtorClientQrIban.EnsureNull(),
          bvrReferenceNumber: bvrNumberRef,
          currency: currencyCode,
          amount: amount ?? 0.00m,
          debtor: debtor,
          creditor: creditor,
          submissionDate: bookingDate,
          processingDate: processingDate,
          comptabilisationDate: comptabilisationDate,
          rejectionCode: rejectionCode,
          taxCurrency: chargesCurrencyCode,
          taxAmount: chargesAmount,
          bvImageRef: null,
          fileName: fileName);

          return new V11Generator().GenerateLine(config, bvrNotification);
        }
      }
      // Transactions without an identification or the required references end here, and the null
      // is filtered out in Parse.
      return null;
    }
  }
}
