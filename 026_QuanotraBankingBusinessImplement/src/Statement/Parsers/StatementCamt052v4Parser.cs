/*
 * Turns camt.052 version 4 account report documents into statement reports, nesting down document,
 * report (Rpt), entry (Ntry), entry details (NtryDtls) and transaction details (TxDtls), with one
 * private method per level. Report and transaction ids are SHA-256 hashes of message id, report
 * id, references and 1-based positions, so the same input order yields the same ids. Null results
 * are filtered out at every level. An exception thrown anywhere while a document is parsed marks
 * that whole file as invalid and logs it, and the remaining documents are still parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Implementation.Bvr.Parsers;
using Quanotra.Banking.Business.Implementation.Resources.Camt052.V4;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Statement.Factories;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Business.Implementation.Statement.Parsers
{
	internal class StatementCamt052v4Parser
	{
		/// <summary>
		/// Walks the documents through the Progress helper and returns every statement found along
		/// with one error entry per rejected file.
		/// </summary>
		public IParsingResult<IStatementReport> Parse(
			IUserConfig config,
			IEnumerable<DocumentFile> documents,
			Action<double> onProgression
		)
		{
			IEnumerable<IStatementReport> statements = new List<IStatementReport>();
			var ignoredFiles = new List<IParsingFileError>();

			documents.Progress(
				onProgression,
				doc =>
				{
					try
					{
						// ToList forces the parse to run inside the try, so a failure is caught
						// here rather than later, when the combined result is enumerated. A file
						// whose document is not a Document becomes null and fails when
						// ParseDocument reads it, which lands in the catch.
						var newStatements = ParseDocument(config, doc.Document as Document, doc.FileName)
							.Where(statement => statement != null)
							.ToList();

						// The accumulator is a growing Concat chain over lists that were already
						// materialized, so statements from earlier files are kept.
						statements = statements.Concat(newStatements);
					}
					catch (Exception e)
					{
						ignoredFiles.Add(
							new ParsingFileError(doc.FileName, ParsingError.Invalid.ToString(), false)
						);
						Quanotra.Banking.Base
							.InterfaceProvider.Provide<ILogger>()
							.WriteLine(
								config,
								"Business::Statement - File {0} does not have a valid camt format and is ignored",
								doc.FileName
							);
						Quanotra.Banking.Base
							.InterfaceProvider.Provide<ILogger>()
							.WriteLine(config, e);
					}
				}
			);

			return new ParsingResult<IStatementReport>(statements, ignoredFiles);
		}

		/// <summary>
		/// Reads the message id and page number once from the group header and passes them to every
		/// report in the document.
		/// </summary>
		private IEnumerable<IStatementReport> ParseDocument(
			IUserConfig config,
			Document document,
			string fileName
		)
		{
			var msgId = document.BkToCstmrAcctRpt?.GrpHdr?.MsgId;
			var pgNb = document.BkToCstmrAcctRpt?.GrpHdr?.MsgPgntn?.PgNb;
			int? pageNo = null;

			if (!string.IsNullOrWhiteSpace(pgNb))
			{
				// A page number that is not numeric makes int.Parse throw, and Parse then ignores
				// the whole file.
				pageNo = int.Parse(pgNb);
			}

			// index + 1 gives 1-based report positions, and these become part of the hashed ids.
			return document
				?.BkToCstmrAcctRpt
				?.Rpt
				.Ensure()
				.Select(
					(rpt, index) => ParseReport(config, fileName, msgId, index + 1, pageNo, rpt)
				)
				.Where(report => report != null)
				.ToList();
		}

		/// <summary>
		/// Builds one statement report from a report that has entries. A report whose Ntry is null
		/// or empty returns null and is dropped by the caller.
		/// </summary>
		private IStatementReport ParseReport(
			IUserConfig config,
			string fileName,
			string msgId,
			int rptIndex,
			int? pageNo,
			AccountReport16 report
		)
		{
			if (report?.Ntry?.Length > 0)
			{
				var statementReportFactory =
					Quanotra.Banking.Base.InterfaceProvider.Provide<IStatementReportFactory>();
				var hashEncoder =
					Quanotra.Banking.Base.InterfaceProvider.Provide<IHashEncoder>();

				var rptId = report?.Id;
				// Missing ids count as empty strings and slashes become dashes. For example, msgId
				// "A/1", rptId "R" and rptIndex 2 give "A-1R-2" before hashing.
				var repId = hashEncoder.EncodeWithSha256(
					((msgId ?? "") + (rptId ?? "") + "-" + rptIndex).Replace("/", "-")
				);
				var seqNb = (int)report?.ElctrncSeqNb.Value;
				var owner = report?.Acct?.ExtractOwner(config);
				var from = report?.FrToDt?.FrDtTm;
				var to = report?.FrToDt?.ToDtTm;
				var balance = report?.Bal?.ExtractBalance(config);
				// Each entry gets the owner's IBAN and its own 1-based position, and these feed
				// the transaction id.
				var statementTransactions = report
					?.Ntry
					.Ensure()
					.Select(
						(entry, index) =>
							ParseEntry(
								config,
								entry,
								owner?.Account?.Iban,
								msgId,
								rptId,
								rptIndex,
								index + 1
							)
					)
					.Where(transaction => transaction != null)
					.ToList();

				return statementReportFactory.Create(
					repId,
					pageNo,
					seqNb,
					owner,
					from,
					to,
					balance,
					statementTransactions,
					fileName
				);
			}

			return null;
		}

		/// <summary>
		/// Maps one entry to a transaction and, unless the entry is grouped, to its detail lines.
		/// The entry's AmtDtls and Chrgs then go to HandleCharges.
		/// </summary>
		private IStatementTransaction ParseEntry(
			IUserConfig config,
			ReportEntry4 entry,
			string iban,
			string msgId,
			string rptId,
			int rptIndex,
			int entryIndex
		)
		{
			var transactionFactory =
				Quanotra.Banking.Base.InterfaceProvider.Provide<IStatementTransactionFactory>();
			var hashEncoder =
				Quanotra.Banking.Base.InterfaceProvider.Provide<IHashEncoder>();

			var entryId = entry.AcctSvcrRef;
			var entryRef = entry.NtryRef;
			// For example, msgId "M", rptId "R", entry ref "E", NtryRef null, rptIndex 1 and
			// entryIndex 3 give "MRE-1-3" before hashing.
			var txnId = hashEncoder.EncodeWithSha256(
				(
					(msgId ?? "")
					+ (rptId ?? "")
					+ (entryId ?? "")
					+ (entryRef ?? "")
					+ "-"
					+ rptIndex
					+ "-"
					+ entryIndex
				).Replace("/", "-")
			);
			var execDate = entry.BookgDt?.Item;
			var valDate = entry.ValDt?.Item;
			var isCredit = entry.CdtDbtInd == CreditDebitCode.CRDT;
			var accountingText = entry.AddtlNtryInf;
			var bvrNumber = entry.ExtractClientBvrNumber();
			var qrIban = entry.ExtractClientQrIban();
			var transactionCodes = entry.BkTxCd.ExtractCodes();
			var totalAmount = entry?.Amt.Extract(config, entry?.AmtDtls);
			// Stays null when the reversal flag is absent, so "not stated" is kept apart from
			// false.
			bool? isReversed = null;
			if (entry.RvslIndSpecified)
			{
				isReversed = entry.RvslInd;
			}
			var txnType = entry.ExtractType(
				config,
				transactionCodes,
				isCredit,
				isReversed,
				accountingText,
				bvrNumber,
				qrIban
			);
			var ntryDtls = entry.NtryDtls.Ensure();

			// The count is taken once so the detail levels can tell whether this entry holds
			// exactly one NtryDtls block.
			var ntryDtlsCount = ntryDtls.Count();
			var isGrouped = entry.IsGrouped();
			// A grouped entry gets no detail lines, and isGrouped is passed on to HandleCharges.
			var statementTransactionDetails = isGrouped
				? new List<IStatementTransactionDetail>()
				: ntryDtls
					.SelectMany(
						(entryDetails, index) =>
							ParseEntryDetails(
								config,
								entryDetails,
								bvrNumber,
								qrIban,
								msgId,
								rptId,
								rptIndex,
								entryId,
								entryRef,
								entryIndex,
								index + 1,
								isCredit,
								accountingText,
								transactionCodes,
								ntryDtlsCount == 1,
								totalAmount,
								entry.AmtDtls,
								entry.Chrgs
							)
					)
					.Where(detail => detail != null)
					.ToList();

			// Every parsed transaction starts with Pending status.
			return transactionFactory
				.Create(
					txnId,
					TransactionStatus.Pending,
					txnType,
					null,
					iban,
					bvrNumber,
					qrIban,
					isCredit,
					isReversed,
					transactionCodes,
					execDate,
					valDate,
					totalAmount,
					null,
					accountingText,
					statementTransactionDetails
				)
				.HandleCharges(isGrouped, entry.AmtDtls, entry.Chrgs);
		}

		/// <summary>
		/// Expands one NtryDtls block into its TxDtls. The batch message id and payment info id are
		/// shared by all transactions in the block. The result is lazy and is materialized by
		/// ParseEntry's ToList.
		/// </summary>
		private IEnumerable<IStatementTransactionDetail> ParseEntryDetails(
			IUserConfig config,
			EntryDetails3 entryDetails,
			string bvrNumber,
			string qrIban,
			string msgId,
			string rptId,
			int rptIndex,
			string entryId,
			string entryRef,
			int entryIndex,
			int detailsIndex,
			bool isCredit,
			string transactionAccountingText,
			IBankTransactionCodes transactionCodes,
			bool isSingleDetail,
			IAmountInfo totalAmount,
			AmountAndCurrencyExchange3 totalAmountDetails,
			Charges4 totalCharges
		)
		{
			var detailsMsgId = entryDetails.Btch?.MsgId;
			var detailsPmtId = entryDetails.Btch?.PmtInfId;
			var txDtls = entryDetails.TxDtls.Ensure();
			var txDtlsCount = txDtls.Count();

			return txDtls.SelectMany(
				(transactionDetails, index) =>
					ParseTransactionDetails(
						config,
						transactionDetails,
						bvrNumber,
						qrIban,
						msgId,
						rptId,
						rptIndex,
						entryId,
						entryRef,
						entryIndex,
						detailsMsgId,
						detailsPmtId,
						detailsIndex,
						index + 1,
						isCredit,
						transactionAccountingText,
						transactionCodes,
						isSingleDetail && txDtlsCount == 1,
						totalAmount,
						totalAmountDetails,
						totalCharges
					)
			);
		}

		/// <summary>
		/// Builds the detail line for one TxDtls. Any value the transaction does not give is taken
		/// from the entry-level arguments.
		/// </summary>
		private IEnumerable<IStatementTransactionDetail> ParseTransactionDetails(
			IUserConfig config,
			EntryTransaction4 transactionDetails,
			string bvrNumber,
			string qrIban,
			string msgId,
			string rptId,
			int rptIndex,
			string entryId,
			string entryRef,
			int entryIndex,
			string detailsMsgId,
			string detailsPmtId,
			int detailsIndex,
			int transactionIndex,
			bool entryIsCredit,
			string transactionAccountingText,
			IBankTransactionCodes transactionCodes,
			bool isSingleDetail,
			IAmountInfo totalAmount,
			AmountAndCurrencyExchange3 totalAmountDetails,
			Charges4 totalCharges
		)
		{
			var transactionDetailFactory =
				Quanotra.Banking.Base.InterfaceProvider.Provide<IStatementTransactionDetailFactory>();
			var id = transactionDetails?.ExtractIdentification(
				msgId,
				rptId,
				rptIndex,
				entryId,
				entryRef,
				entryIndex,
				detailsMsgId,
				detailsPmtId,
				detailsIndex,
				transactionIndex
			);
			// A transaction without its own credit/debit flag takes the entry's direction.
			var isCredit = transactionDetails.CdtDbtIndSpecified
				? transactionDetails.CdtDbtInd == CreditDebitCode.CRDT
				: entryIsCredit;
			var counterParty = ExtractCounterParty(
				config,
				transactionDetails,
				isCredit
			);
			var ownParty = ExtractOwnParty(
				config,
				transactionDetails,
				isCredit
			);
			// The transaction's own bank codes win, and the entry's codes are used only when
			// extraction yields null.
			var bankTransactionCodes =
				transactionDetails?.BkTxCd.ExtractCodes() ?? transactionCodes;
			var txnAmount = transactionDetails?.Amt.Extract(
				config,
				transactionDetails?.AmtDtls
			);
			var remittanceInformation = transactionDetails?.RmtInf.ExtractRemittanceInformation(
				config,
				transactionDetails?.Refs?.EndToEndId
			);

			var transactionBvrNumber = transactionDetails
				?.Refs
				?.EndToEndId
				.ExtractClientBvrNumberFromEndToEnd();
			var groupNumber = transactionDetails?.Refs?.EndToEndId.ExtractCorrelationId(
				transactionDetails?.Refs?.InstrId
			);

			// A blank AddtlTxInf falls back to the entry's AddtlNtryInf.
			var accountingText = !string.IsNullOrWhiteSpace(transactionDetails?.AddtlTxInf)
				? transactionDetails?.AddtlTxInf
				: transactionAccountingText;

			var ownAccountQrIban = ownParty?.Account?.Iban.ExtractClientQrIban();
			// The BVR number taken from the end-to-end id comes before the entry's. The entry's
			// QR-IBAN comes before one taken from the own account's IBAN.
			var transactionBvrClientNumber =
				transactionBvrNumber.EnsureNull() ?? bvrNumber.EnsureNull();
			var transactionQrIban = qrIban.EnsureNull() ?? ownAccountQrIban.EnsureNull();

			var txnType = transactionDetails.ExtractType(
				config,
				bankTransactionCodes,
				isCredit,
				null,
				remittanceInformation,
				accountingText,
				transactionBvrClientNumber,
				transactionQrIban
			);

			// Only for a sole detail, when its currency is given and differs from the entry
			// total's, the entry total replaces it. For example, an entry of CHF 100 with one EUR
			// 95 detail reports CHF 100. With a blank detail currency, the detail amount is kept.
			var transactionAmount =
				isSingleDetail
				&& !string.IsNullOrWhiteSpace(txnAmount?.Currency)
				&& txnAmount?.Currency != totalAmount?.Currency
					? totalAmount
					: txnAmount;

			return transactionDetailFactory
				.Create(
					id,
					TransactionStatus.Pending,
					txnType,
					null,
					isCredit,
					bankTransactionCodes,
					counterParty,
					transactionAmount,
					null,
					!string.IsNullOrWhiteSpace(ownAccountQrIban) ? null : transactionBvrClientNumber,
					transactionQrIban,
					remittanceInformation,
					accountingText
				)
				.WithGroupNumber(groupNumber)
				.HandleCharges(
					isSingleDetail,
					totalAmount,
					totalAmountDetails,
					transactionDetails.AmtDtls,
					totalCharges,
					transactionDetails.Chrgs
				);
		}

		/// <summary>
		/// For a credit the counterparty is the debtor side (party, account, agent), and for a
		/// debit it is the creditor side.
		/// </summary>
		private IParty ExtractCounterParty(
			IUserConfig config,
			EntryTransaction4 transactionDetails,
			bool isCredit
		)
		{
			if (isCredit)
			{
				return StatementExtensions.ExtractParty(
					config,
					transactionDetails.RltdPties?.Dbtr,
					transactionDetails.RltdPties?.DbtrAcct,
					transactionDetails.RltdAgts?.DbtrAgt
				);
			}
			else
			{
				return StatementExtensions.ExtractParty(
					config,
					transactionDetails.RltdPties?.Cdtr,
					transactionDetails.RltdPties?.CdtrAcct,
					transactionDetails.RltdAgts?.CdtrAgt
				);
			}
		}

		/// <summary>
		/// The mirror of ExtractCounterParty: for a credit the own side is the creditor, and for a
		/// debit it is the debtor.
		/// </summary>
		private IParty ExtractOwnParty(
			IUserConfig config,
			EntryTransaction4 transactionDetails,
			bool isCredit
		)
		{
			if (isCredit)
			{
				return StatementExtensions.ExtractParty(
					config,
					transactionDetails.RltdPties?.Cdtr,
					transactionDetails.RltdPties?.CdtrAcct,
					transactionDetails.RltdAgts?.CdtrAgt
				);
			}
			else
			{
				return StatementExtensions.ExtractParty(
					config,
					transactionDetails.RltdPties?.Dbtr,
					transactionDetails.RltdPties?.DbtrAcct,
					transactionDetails.RltdAgts?.DbtrAgt
				);
			}
		}
	}
}
