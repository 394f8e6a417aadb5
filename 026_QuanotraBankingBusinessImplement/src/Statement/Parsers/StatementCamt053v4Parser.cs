/*
 * Turns camt.053 version 4 bank-to-customer statement documents into statement reports,
 * transactions and transaction details, each built through a factory obtained from
 * InterfaceProvider. Parse walks the files, and ParseDocument reads the group header's message id
 * and page number for every statement in a file. ParseStatement, ParseEntry, ParseEntryDetails and
 * ParseTransactionDetails then descend statement → entry → entry details → transaction details,
 * handing identifiers and 1-based positions down each level. Those values are concatenated and
 * SHA-256 hashed into ids. The credit or debit direction decides which related party is the
 * counterparty and which is the account owner.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Implementation.Resources.Camt053.V4;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Statement.Factories;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Business.Implementation.Statement.Parsers;

using Bvr.Parsers;

internal class StatementCamt053v4Parser
{
  /// <summary>
  /// Returns the statements parsed from every readable file together with one error per file that
  /// failed; onProgression is only forwarded to the Progress extension.
  /// </summary>
  public IParsingResult<IStatementReport> Parse(IUserConfig config, IEnumerable<DocumentFile> documents, Action<double> onProgression)
  {
    // Typed as IEnumerable so each file's results can be appended with Concat while still starting
    // from an empty list.
    var statements = new List<IStatementReport>() as IEnumerable<IStatementReport>;
    var ignoredFiles = new List<IParsingFileError>();

    documents.Progress(onProgression, doc =>
    {
      try
      {
        // The inner ToList forces the whole document to be parsed inside this try, so a failure
        // surfaces here and not during later enumeration. A Document cast failure is caught the
        // same way. So is a document without BkToCstmrStmt, where ParseDocument returns null and
        // the Where call throws.
        statements = statements.Concat(ParseDocument(config, (Document) doc.Document, doc.FileName).Where(statement => statement != null).ToList());
      }
      catch (Exception exception)
      {
        // Any exception, including a non-numeric page number, marks the whole file as ignored with
        // Invalid; other files still get parsed.
        ignoredFiles.Add(new ParsingFileError(doc.FileName, ParsingError.Invalid.ToString(), false));
        InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::Statement - File {0} does not have a valid camt format and is ignored", doc.FileName);
        InterfaceProvider.Provide<ILogger>().WriteLine(config, exception);
      }
    });

    return new ParsingResult<IStatementReport>(statements, ignoredFiles);
  }

  /// <summary>
  /// Every statement of one file shares the group header's msgId and page number; pageNo stays null
  /// when the page number is blank.
  /// </summary>
  private IEnumerable<IStatementReport> ParseDocument(IUserConfig config, Document document, string fileName)
  {
    //Group part by document
    var msgId = document.BkToCstmrStmt?.GrpHdr?.MsgId;
    var pgNb = document.BkToCstmrStmt?.GrpHdr?.MsgPgntn?.PgNb;
    int? pageNo = null;

    if (!string.IsNullOrWhiteSpace(pgNb))
    {
      pageNo = int.Parse(pgNb);
    }

    var statement = document?.BkToCstmrStmt;

    // Statements are numbered from 1 in document order; statements without entries come back as
    // null and are dropped here.
    return statement?.Stmt.Ensure().Select((stmt, index) => ParseStatement(config, fileName, msgId, index + 1, pageNo, stmt)).Where(report => report != null).ToList();
  }

  /// <summary>
  /// Returns null unless the statement has at least one entry; a null Ntry makes the lifted
  /// comparison false.
  /// </summary>
  private IStatementReport ParseStatement(IUserConfig config, string fileName, string msgId, int stmtIndex, int? pageNo, AccountStatement4 statement)
  {
    if (statement?.Ntry?.Length > 0)
    {
      var factory = InterfaceProvider.Provide<IStatementReportFactory>();
      var encoder = InterfaceProvider.Provide<IHashEncoder>();

      //Par statement
      var stmtId = statement?.Id;
      // Slashes are replaced before hashing, e.g. msgId "M1", stmtId "S/2", position 1 give
      // "M1S/2-1", then "M1S-2-1". The position keeps ids distinct when msgId and stmtId repeat.
      var id = encoder.EncodeWithSha256((
                            (msgId ?? "") +
                            (stmtId ?? "") +
                            "-" +
                            stmtIndex)
                            .Replace("/", "-"));

      // A missing electronic sequence number becomes 0.
      var index = (int) (statement?.ElctrncSeqNb ?? 0);

      var owner = statement?.Acct?.ExtractOwner(config);

      var start = statement?.FrToDt?.FrDtTm;
      var end = statement?.FrToDt?.ToDtTm;

      var balance = statement?.Bal?.ExtractBalance(config);

      // Each entry receives the owner's IBAN and its 1-based position, which flows into the entry
      // and detail ids.
      var entries = statement?.Ntry.Ensure().Select((entry, index) => ParseEntry(config, entry, owner?.Account?.Iban, msgId, stmtId, stmtIndex, index + 1)).Where(transaction => transaction != null).ToList();

      return factory.Create(id, pageNo, index, owner, start, end, balance, entries, fileName);
    }
    else
    {
      return null;
    }
  }

  /// <summary>
  /// Builds one transaction per entry, marked Pending, with its details unless the entry is
  /// grouped.
  /// </summary>
  private IStatementTransaction ParseEntry(IUserConfig config, ReportEntry4 entry, string iban, string msgId, string stmtId, int stmtIndex, int entryIndex)
  {
    var factory = InterfaceProvider.Provide<IStatementTransactionFactory>();
    var encoder = InterfaceProvider.Provide<IHashEncoder>();

    //Par entry
    var entryId = entry.AcctSvcrRef;
    var entryRef = entry.NtryRef;

    // The hash input joins msgId, stmtId, servicer reference and entry reference, then the
    // statement and entry positions. For example "M1", "S1", "R9", null, 1, 3 give "M1S1R9-1-3".
    var id = encoder.EncodeWithSha256(((
                        (msgId ?? "") +
                        (stmtId ?? "") +
                        (entryId ?? "") +
                        (entryRef ?? "")) +
                        "-" +
                        stmtIndex + "-" + entryIndex)
                        .Replace("/", "-"));

    var bookingDate = entry.BookgDt?.Item;
    var valueDate = entry.ValDt?.Item;
    // Any indicator other than CRDT is treated as a debit.
    var isCredit = (entry.CdtDbtInd == Quanotra.Banking.Business.Implementation.Resources.Camt053.V4.CreditDebitCode.CRDT) ? true : false;
    var accountingText = entry.AddtlNtryInf;

    var bvrNumber = entry.ExtractClientBvrNumber();
    var qrIban = entry.ExtractClientQrIban();

    var transactionCodes = entry.BkTxCd.ExtractCodes();

    var totalAmount = entry?.Amt.Extract(config, entry?.AmtDtls);

    bool? isReversed = null;

    // isReversed stays null when the reversal flag is absent, so "not given" stays distinct from
    // false.
    if (entry.RvslIndSpecified)
    {
      isReversed = entry.RvslInd;
    }

    var transactionType = entry.ExtractType(config, transactionCodes, isCredit, isReversed, accountingText, bvrNumber, qrIban);

    var ntryDetails = entry.NtryDtls.Ensure();
    // The count lets the single-detail case be detected when an entry has exactly one details
    // block.
    int ntryDtlsCount = ntryDetails.Count();

    bool entryIsGrouped = entry.IsGrouped();

    // A grouped entry gets an empty detail list; otherwise details from all blocks are flattened
    // in order.
    var transactionDetails = !entryIsGrouped ? ntryDetails.SelectMany((entryDetails, index) =>
      ParseEntryDetails(config, entryDetails, bvrNumber, qrIban, msgId, stmtId, stmtIndex, entryId, entryRef, entryIndex, index + 1, isCredit, accountingText, transactionCodes, ntryDtlsCount == 1, totalAmount, entry.AmtDtls, entry.Chrgs)).Where(detail => detail != null).ToList()
      : new List<IStatementTransactionDetail>();

    return factory.Create(id, TransactionStatus.Pending, transactionType, null, iban, bvrNumber, qrIban, isCredit, isReversed, transactionCodes, bookingDate, valueDate, totalAmount, null, accountingText, transactionDetails).HandleCharges(entryIsGrouped, entry.AmtDtls, entry.Chrgs);
  }

  /// <summary>
  /// isSingleDetail stays true only when the entry has one details block and that block holds
  /// exactly one transaction.
  /// </summary>
  private IEnumerable<IStatementTransactionDetail> ParseEntryDetails(IUserConfig config, EntryDetails3 entryDetails, string bvrNumber, string qrIban, string msgId, string stmtId, int stmtIndex, string entryId, string entryRef, int entryIndex, int detailsIndex,
                                                                     bool isCredit, string transactionAccountingText, IBankTransactionCodes transactionCodes, bool isSingleDetail, IAmountInfo totalAmount, AmountAndCurrencyExchange3 totalAmountDetails, Charges4 totalCharges)
  {
    string detailsMsgId = entryDetails.Btch?.MsgId;
    string detailsPmtId = entryDetails.Btch?.PmtInfId;

    int txDtlsCount = entryDetails.TxDtls.Ensure().Count();

    return entryDetails.TxDtls.Ensure().SelectMany((transactionDetails, index) =>
       ParseTransactionDetails(config, transactionDetails, bvrNumber, qrIban, msgId, stmtId, stmtIndex, entryId, entryRef, entryIndex, detailsMsgId, detailsPmtId, detailsIndex, index + 1, isCredit, transactionAccountingText, transactionCodes, isSingleDetail && txDtlsCount == 1, totalAmount, totalAmountDetails, totalCharges));
  }

  private IEnumerable<IStatementTransactionDetail> ParseTransactionDetails(IUserConfig config, EntryTransaction4 transactionDetails,
                                                                           string bvrNumber, string qrIban, string msgId, string stmtId, int stmtIndex, string entryId, string entryRef, int entryIndex, string detailsMsgId, string detailsPmtId, int detailsIndex, int transactionIndex, bool entryIsCredit, string transactionAccountingText,
                                                                           IBankTransactionCodes transactionCodes, bool isSingleDetail, IAmountInfo totalAmount, AmountAndCurrencyExchange3 totalAmountDetails, Charges4 totalCharges)
  {
    var factory = InterfaceProvider.Provide<IStatementTransactionDetailFactory>();
    var id = transactionDetails?.ExtractIdentification(msgId, stmtId, stmtIndex, entryId, entryRef, entryIndex, detailsMsgId, detailsPmtId, detailsIndex, transactionIndex);

    // The detail's own credit/debit indicator overrides the entry's when it is specified.
    var isCredit = transactionDetails.CdtDbtIndSpecified ? transactionDetails.CdtDbtInd == Quanotra.Banking.Business.Implementation.Resources.Camt053.V4.CreditDebitCode.CRDT : entryIsCredit;
    var otherParty = ExtractCounterParty(config, transactionDetails, isCredit);
    var ownParty = ExtractOwnParty(config, transactionDetails, isCredit);

    //Prend par priorité les détails de type de transaction s'ils existent
    var codes = (transactionDetails?.BkTxCd.ExtractCodes()) ?? transactionCodes;

    var amount = transactionDetails?.Amt.Extract(config, transactionDetails?.AmtDtls);
    var remittanceInformation = transactionDetails?.RmtInf.ExtractRemittanceInformation(config, transactionDetails?.Refs?.EndToEndId);


    var bvrNumberl = transactionDetails?.Refs?.EndToEndId.ExtractClientBvrNumberFromEndToEnd();
    var correlation = transactionDetails?.Refs?.EndToEndId.ExtractCorrelationId(transactionDetails?.Refs?.InstrId);

    //Utilise l'information non structurée de la transaction si elle est définie
    var accountingText = !string.IsNullOrWhiteSpace(transactionDetails?.AddtlTxInf) ? transactionDetails?.AddtlTxInf : transactionAccountingText;

    // A QR IBAN can also come from the owner's account of this detail.
    var downloadFileIban = ownParty?.Account?.Iban.ExtractClientQrIban();
    // Detail-level values win: the end-to-end BVR number over the entry's, and the entry's QR IBAN
    // over the one taken from the owner's account.
    var bvr = bvrNumberl.EnsureNull() ?? bvrNumber.EnsureNull();
    var qrIbanDetail = qrIban.EnsureNull() ?? downloadFileIban.EnsureNull();

    var transactionType = transactionDetails.ExtractType(config, codes, isCredit, null, remittanceInformation, accountingText, bvr, qrIbanDetail);

    // Only for a single detail whose currency is set and differs from the entry's is the entry
    // total used. For example, a detail in EUR under a CHF entry takes the CHF total; otherwise
    // the detail's own amount is kept.
    var selectedAmount = isSingleDetail && !string.IsNullOrWhiteSpace(amount?.Currency) && amount?.Currency != totalAmount?.Currency ? totalAmount : amount;

    // The BVR number is passed only when no QR IBAN was found on the owner's account.
    var detail = factory.Create(id, TransactionStatus.Pending, transactionType, null, isCredit, codes, otherParty, selectedAmount,
                              null, string.IsNullOrWhiteSpace(downloadFileIban) ? bvr : null,
                              qrIbanDetail, remittanceInformation, accountingText).WithGroupNumber(correlation);

    return detail.HandleCharges(isSingleDetail, totalAmount, totalAmountDetails, transactionDetails.AmtDtls, totalCharges, transactionDetails.Chrgs);
  }

  /// <summary>
  /// For a credit the counterparty is the debtor side; for a debit it is the creditor side.
  /// </summary>
  private IParty ExtractCounterParty(IUserConfig config, EntryTransaction4 transactionDetails, bool isCredit)
  {
    if (isCredit)
    {
      //Debiteur pour credit
      return StatementExtensions.ExtractParty(config, transactionDetails.RltdPties?.Dbtr, transactionDetails.RltdPties?.DbtrAcct, transactionDetails.RltdAgts?.DbtrAgt);
    }
    else
    {
      //Créancier pour débit
      return StatementExtensions.ExtractParty(config, transactionDetails.RltdPties?.Cdtr, transactionDetails.RltdPties?.CdtrAcct, transactionDetails.RltdAgts?.CdtrAgt);
    }
  }

  /// <summary>
  /// Mirrors ExtractCounterParty: the owner is the creditor on a credit and the debtor on a debit.
  /// </summary>
  private IParty ExtractOwnParty(IUserConfig config, EntryTransaction4 transactionDetails, bool isCredit)
  {
    if (isCredit)
    {
      //Créancier pour credit
      return StatementExtensions.ExtractParty(config, transactionDetails.RltdPties?.Cdtr, transactionDetails.RltdPties?.CdtrAcct, transactionDetails.RltdAgts?.CdtrAgt);
    }
    else
    {
      //Debiteur pour débit
      return StatementExtensions.ExtractParty(config, transactionDetails.RltdPties?.Dbtr, transactionDetails.RltdPties?.DbtrAcct, transactionDetails.RltdAgts?.DbtrAgt);
    }
  }
}
