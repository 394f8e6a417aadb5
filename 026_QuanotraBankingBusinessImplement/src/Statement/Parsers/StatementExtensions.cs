/*
 * Maps ISO 20022 camt.052 and camt.053 version 4 message objects into the program's model
 * interfaces: amounts, balances, parties, accounts, addresses, institutions, remittance
 * information, transaction codes and types, and hashed identifiers. Most methods come as a pair,
 * one per message namespace, with identical bodies, so a change to one should be copied to its
 * twin. Each method gets its factory or hash encoder from InterfaceProvider at call time and keeps
 * no state between calls. The composite mappers are built from the smaller ones: ExtractParty and
 * ExtractOwner call ExtractAddress, ExtractAccount and ExtractFinancialInstitution, and
 * ExtractRemittanceInformation falls back through the BVR reference extraction to the
 * additional-information lines.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Implementation.Bvr.Parsers;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Statement.Factories;
using System;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.Statement.Parsers
{
	static class StatementExtensions
	{
		/// <summary>
		/// Decides whether an entry's details add nothing beyond the entry itself. More than one
		/// NtryDtls element, or more than one TxDtls inside it, gives false at once. No details at
		/// either level gives true. With exactly one transaction, the result depends on whether it
		/// repeats the entry's sign and amount and carries none of the descriptive blocks listed in
		/// the final test.
		/// </summary>
		public static bool IsGrouped(this Resources.Camt053.V4.ReportEntry4 entry)
		{
			// A null or empty NtryDtls leaves nothing to split, so the entry counts as grouped.
			if (entry.NtryDtls == null || !entry.NtryDtls.Any())
			{
				return true;
			}

			if (entry.NtryDtls.Count() > 1)
			{
				return false;
			}

			var entryDetails = entry.NtryDtls.First();

			// There is one entry-details element, but it has no transactions, so the entry is
			// still treated as grouped.
			if (entryDetails.TxDtls == null || !entryDetails.TxDtls.Any())
			{
				return true;
			}

			if (entryDetails.TxDtls.Count() > 1)
			{
				return false;
			}

			var transactionDetails = entryDetails.TxDtls.First();

			// A differing servicer reference alone does not fail the test, because it must also
			// come with a differing currency or value. For example, entry reference "A" and
			// transaction reference "B" with both amounts at CHF 10 pass this clause. The same
			// references with CHF 10 against CHF 12 fail it. Any remittance, related party, agent,
			// date, end-to-end id, instruction id or purpose on the transaction makes the entry
			// not grouped.
			if ((entry.CdtDbtInd != transactionDetails.CdtDbtInd)
				|| ((entry.AcctSvcrRef != transactionDetails.Refs?.AcctSvcrRef)
					&& ((entry.Amt?.Ccy != transactionDetails.Amt?.Ccy)
						|| (entry.Amt?.Value != transactionDetails.Amt?.Value)))
				|| (transactionDetails.RmtInf != null)
				|| (transactionDetails.RltdPties != null)
				|| (transactionDetails.RltdAgts != null)
				|| (transactionDetails.RltdDts != null)
				|| (transactionDetails.Refs?.EndToEndId != null)
				|| (transactionDetails.Refs?.InstrId != null)
				|| (transactionDetails.Purp != null))
			{
				return false;
			}

			return true;
		}
		/// <summary>
		/// This is the camt.052 twin of the camt.053 IsGrouped above and applies the same rules in
		/// the same order.
		/// </summary>
		public static bool IsGrouped(this Resources.Camt052.V4.ReportEntry4 entry)
		{
			if (entry.NtryDtls == null || !entry.NtryDtls.Any())
			{
				return true;
			}

			if (entry.NtryDtls.Count() > 1)
			{
				return false;
			}

			var entryDetails = entry.NtryDtls.First();

			if (entryDetails.TxDtls == null || !entryDetails.TxDtls.Any())
			{
				return true;
			}

			if (entryDetails.TxDtls.Count() > 1)
			{
				return false;
			}

			var transactionDetails = entryDetails.TxDtls.First();

			if ((entry.CdtDbtInd != transactionDetails.CdtDbtInd)
				|| ((entry.AcctSvcrRef != transactionDetails.Refs?.AcctSvcrRef)
					&& ((entry.Amt?.Ccy != transactionDetails.Amt?.Ccy)
						|| (entry.Amt?.Value != transactionDetails.Amt?.Value)))
				|| (transactionDetails.RmtInf != null)
				|| (transactionDetails.RltdPties != null)
				|| (transactionDetails.RltdAgts != null)
				|| (transactionDetails.RltdDts != null)
				|| (transactionDetails.Refs?.EndToEndId != null)
				|| (transactionDetails.Refs?.InstrId != null)
				|| (transactionDetails.Purp != null))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Builds a stable id for one transaction detail by hashing its context ids and its
		/// references. Each null part becomes empty, and the ids are joined with no separator. The
		/// four positional indexes are then appended with dashes, so two details with identical
		/// references still get different ids. For example, msgId "M1", stmtId "S1", all other ids
		/// null and indexes 0, 2, 1, 0 give "M1S1-0-2-1-0" before hashing. A null details object
		/// returns null.
		/// </summary>
		public static string ExtractIdentification(this Resources.Camt053.V4.EntryTransaction4 details, string msgId, string stmtId, int stmtIndex, string entryId, string entryRef, int entryIndex, string detailsMsgId, string detailsPmtId, int detailsIndex, int index)
		{
			if (details != null)
			{
				var ident = (msgId ?? "") + (stmtId ?? "") + (entryId ?? "") + (entryRef ?? "") + (detailsMsgId ?? "") + (detailsPmtId ?? "") + (details?.Refs?.Prtry?[0]?.Ref ?? "") + (details?.Refs?.AcctSvcrRef ?? "") + (details?.Refs?.AcctOwnrTxId ?? "") + (details?.Refs?.AcctSvcrTxId ?? "") + (details?.Refs?.EndToEndId ?? "") + (details?.Refs?.InstrId ?? "") + (details?.Refs?.MktInfrstrctrTxId ?? "") + (details?.Refs?.MndtId ?? "") + (details?.Refs?.MsgId ?? "") + (details?.Refs?.PmtInfId ?? "") + (details?.Refs?.PrcgId ?? "") + (details?.Refs?.TxId ?? "") + (details?.Refs?.ClrSysRef ?? "") + "-" + stmtIndex + "-" + entryIndex + "-" + detailsIndex + "-" + index;

				// Before SHA-256 hashing through the provided IHashEncoder, every "/" in the built
				// string is replaced by "-".
				return InterfaceProvider
					.Provide<IHashEncoder>()
					.EncodeWithSha256(ident.Replace("/", "-"));
			}
			return null;
		}
		/// <summary>
		/// This is the camt.052 twin of the method above and builds the same string from the same
		/// fields in the same order.
		/// </summary>
		public static string ExtractIdentification(this Resources.Camt052.V4.EntryTransaction4 details, string msgId, string stmtId, int stmtIndex, string entryId, string entryRef, int entryIndex, string detailsMsgId, string detailsPmtId, int detailsIndex, int index)
		{
			if (details != null)
			{
				var ident = (msgId ?? "") + (stmtId ?? "") + (entryId ?? "") + (entryRef ?? "") + (detailsMsgId ?? "") + (detailsPmtId ?? "") + (details?.Refs?.Prtry?[0]?.Ref ?? "") + (details?.Refs?.AcctSvcrRef ?? "") + (details?.Refs?.AcctOwnrTxId ?? "") + (details?.Refs?.AcctSvcrTxId ?? "") + (details?.Refs?.EndToEndId ?? "") + (details?.Refs?.InstrId ?? "") + (details?.Refs?.MktInfrstrctrTxId ?? "") + (details?.Refs?.MndtId ?? "") + (details?.Refs?.MsgId ?? "") + (details?.Refs?.PmtInfId ?? "") + (details?.Refs?.PrcgId ?? "") + (details?.Refs?.TxId ?? "") + (details?.Refs?.ClrSysRef ?? "") + "-" + stmtIndex + "-" + entryIndex + "-" + detailsIndex + "-" + index;

				return InterfaceProvider
					.Provide<IHashEncoder>()
					.EncodeWithSha256(ident.Replace("/", "-"));
			}
			return null;
		}

		/// <summary>
		/// The booked amount defaults to 0 when amt is null. The exchange side comes from the
		/// instructed amount, or from the transaction amount if there is none. It is only reported
		/// when EnsureNull leaves its currency non-null and that currency differs from the booked
		/// one. For example, CHF 100 with an instructed EUR 95 yields an exchange of EUR 95, while
		/// an instructed CHF 100 yields no exchange part.
		/// </summary>
		public static IAmountInfo Extract(this Resources.Camt052.V4.ActiveOrHistoricCurrencyAndAmount amt, IUserConfig config, Resources.Camt052.V4.AmountAndCurrencyExchange3 details = null)
		{
			var factory = InterfaceProvider.Provide<IAmountInfoFactory>();

			var valueAmount = amt?.Value ?? 0.0m;
			var valueCurrency = amt?.Ccy;

			var exchangeDetails = details?.InstdAmt ?? details?.TxAmt;

			var exchangeAmount = exchangeDetails?.Amt?.Value;
			var exchangeCurrency = exchangeDetails?.Amt?.Ccy;

			var isExchange = exchangeCurrency.EnsureNull() != null
				&& exchangeCurrency != valueCurrency;

			return factory.Create(valueAmount, valueCurrency, isExchange ? exchangeAmount : null, isExchange ? exchangeCurrency : null);
		}
		/// <summary>
		/// This is the camt.053 twin of the amount extraction above.
		/// </summary>
		public static IAmountInfo Extract(this Resources.Camt053.V4.ActiveOrHistoricCurrencyAndAmount amt, IUserConfig config, Resources.Camt053.V4.AmountAndCurrencyExchange3 details = null)
		{
			var factory = InterfaceProvider.Provide<IAmountInfoFactory>();

			var valueAmount = amt?.Value ?? 0.0m;
			var valueCurrency = amt?.Ccy;

			var exchangeDetails = details?.InstdAmt ?? details?.TxAmt;

			var exchangeAmount = exchangeDetails?.Amt?.Value;
			var exchangeCurrency = exchangeDetails?.Amt?.Ccy;

			var isExchange = exchangeCurrency.EnsureNull() != null
				&& exchangeCurrency != valueCurrency;

			return factory.Create(valueAmount, valueCurrency, isExchange ? exchangeAmount : null, isExchange ? exchangeCurrency : null);
		}

		/// <summary>
		/// Scans the balance list for an opening (OPBD) and a closing (CLBD) booked balance. Other
		/// codes are ignored. If a code repeats, the last occurrence wins. The currency is taken
		/// only from the opening balance. A null array, or one with neither code, passes all nulls
		/// to the factory.
		/// </summary>
		public static IBalance ExtractBalance(this Resources.Camt052.V4.CashBalance3[] balanceInfo, IUserConfig config)
		{
			var factory = InterfaceProvider.Provide<IBalanceFactory>();

			decimal? calcBalanceBegin = null;
			decimal? calcBalanceEnd = null;
			string calcBalanceCurrency = null;

			if (balanceInfo != null)
			{
				foreach (var balance in balanceInfo)
				{
					// The type's choice item can be a code or a proprietary value. Only a boxed
					// BalanceType12Code matches these cases, so proprietary types fall through.
					switch (balance.Tp?.CdOrPrtry?.Item)
					{
						case Resources.Camt052.V4.BalanceType12Code.OPBD:
							calcBalanceBegin = balance.Amt?.Value;
							calcBalanceCurrency = balance.Amt?.Ccy;
							break;

						case Resources.Camt052.V4.BalanceType12Code.CLBD:
							calcBalanceEnd = balance.Amt?.Value;
							break;
					}
				}
			}

			return factory.Create(calcBalanceBegin, calcBalanceEnd, calcBalanceCurrency);
		}
		/// <summary>
		/// This is the camt.053 twin of the balance extraction above.
		/// </summary>
		public static IBalance ExtractBalance(this Resources.Camt053.V4.CashBalance3[] balanceInfo, IUserConfig config)
		{
			var factory = InterfaceProvider.Provide<IBalanceFactory>();

			decimal? calcBalanceBegin = null;
			decimal? calcBalanceEnd = null;
			string calcBalanceCurrency = null;

			if (balanceInfo != null)
			{
				foreach (var balance in balanceInfo)
				{
					switch (balance.Tp?.CdOrPrtry?.Item)
					{
						case Resources.Camt053.V4.BalanceType12Code.OPBD:
							calcBalanceBegin = balance.Amt?.Value;
							calcBalanceCurrency = balance.Amt?.Ccy;
							break;

						case Resources.Camt053.V4.BalanceType12Code.CLBD:
							calcBalanceEnd = balance.Amt?.Value;
							break;
					}
				}
			}

			return factory.Create(calcBalanceBegin, calcBalanceEnd, calcBalanceCurrency);
		}

		/// <summary>
		/// Picks the remittance form by precedence. A BVR reference found in the end-to-end id
		/// comes first. Next come unstructured lines, joined with newlines. Then a SCOR creditor
		/// reference in the first structured element. Then a BVR reference among the structured
		/// creditor references. Last come the first structured element's additional-information
		/// lines. If nothing matches, the result is null.
		/// </summary>
		public static IRemittanceInformation ExtractRemittanceInformation(this Resources.Camt052.V4.RemittanceInformation7 remittance, IUserConfig config, string endToEndId)
		{
			var factory = InterfaceProvider.Provide<IRemittanceInformationFactory>();

			var endToEndBvrReference = endToEndId
				.ExtractBvrReferenceNumberFromEndToEndId();

			if (!string.IsNullOrWhiteSpace(endToEndBvrReference))
			{
				return factory.CreateFromReferenceNumber(endToEndBvrReference);
			}
			if (remittance != null)
			{
				if (remittance.Ustrd != null)
				{
					var communication = string.Join(Environment.NewLine, remittance.Ustrd);

					// This point is only reached when endToEndBvrReference is null or blank, so no
					// reference number travels with the communication.
					return factory.Create(communication, endToEndBvrReference, null);
				}
				if (remittance.Strd != null)
				{
					// Only the first structured element is checked for the SCOR document type, and
					// its Ref is passed as a creditor reference.
					if (remittance.Strd?[0]?.CdtrRefInf?.Tp?.CdOrPrtry?.Item is Resources.Camt052.V4.DocumentType3Code documentType
						&& documentType == Resources.Camt052.V4.DocumentType3Code.SCOR)
					{
						var reference = remittance.Strd?[0]?.CdtrRefInf?.Ref;

						return factory.CreateFromCreditorReference(reference, null);
					}

					var bvrReference = remittance.Strd?.ExtractBvrReferenceNumber();

					if (!string.IsNullOrWhiteSpace(bvrReference))
					{
						return factory.CreateFromReferenceNumber(bvrReference);
					}
					if (remittance.Strd?[0]?.AddtlRmtInf != null)
					{
						return remittance.Strd?[0]?.AddtlRmtInf.ExtractFromAdditionalInformation();
					}
				}
			}
			return null;
		}
		/// <summary>
		/// This is the camt.053 twin of the remittance extraction above and follows the same
		/// precedence.
		/// </summary>
		public static IRemittanceInformation ExtractRemittanceInformation(this Resources.Camt053.V4.RemittanceInformation7 remittance, IUserConfig config, string endToEndId)
		{
			var factory = InterfaceProvider.Provide<IRemittanceInformationFactory>();

			var endToEndBvrReference = endToEndId
				.ExtractBvrReferenceNumberFromEndToEndId();

			if (!string.IsNullOrWhiteSpace(endToEndBvrReference))
			{
				return factory.CreateFromReferenceNumber(endToEndBvrReference);
			}
			if (remittance != null)
			{
				if (remittance.Ustrd != null)
				{
					var communication = string.Join(Environment.NewLine, remittance.Ustrd);

					return factory.Create(communication, endToEndBvrReference, null);
				}
				if (remittance.Strd != null)
				{
					if (remittance.Strd?[0]?.CdtrRefInf?.Tp?.CdOrPrtry?.Item is Resources.Camt053.V4.DocumentType3Code documentType
						&& documentType == Resources.Camt053.V4.DocumentType3Code.SCOR)
					{
						var reference = remittance.Strd?[0]?.CdtrRefInf?.Ref;

						return factory.CreateFromCreditorReference(reference, null);
					}

					var bvrReference = remittance.Strd?.ExtractBvrReferenceNumber();

					if (!string.IsNullOrWhiteSpace(bvrReference))
					{
						return factory.CreateFromReferenceNumber(bvrReference);
					}
					if (remittance.Strd?[0]?.AddtlRmtInf != null)
					{
						return remittance.Strd?[0]?.AddtlRmtInf.ExtractFromAdditionalInformation();
					}
				}
			}
			return null;
		}

		/// <summary>
		/// At entry level there is no purpose, remittance, end-to-end id or instruction id, so
		/// those arguments are passed as null. Batch ids are only used when the entry has exactly
		/// one details element.
		/// </summary>
		public static TransactionType ExtractType(
			this Resources.Camt052.V4.ReportEntry4 transaction,
			IUserConfig config,
			IBankTransactionCodes transactionCodes,
			bool isCredit,
			bool? reversalIndicator,
			string accountingText,
			string bvrNumber,
			string qrIban)
		{
			var batch = (transaction?.NtryDtls?.Length == 1) ? transaction.NtryDtls[0].Btch : null;

			return TransactionTypeGuesser.Instance.Guess(
				transactionCodes,
				isCredit,
				reversalIndicator,
				null,
				null,
				null,
				null,
				accountingText,
				bvrNumber,
				qrIban,
				batch?.MsgId,
				batch?.PmtInfId);
		}
		/// <summary>
		/// For a single transaction detail, the purpose choice item and the detail's own references
		/// go to the guesser in place of the entry-level nulls.
		/// </summary>
		public static TransactionType ExtractType(
			this Resources.Camt052.V4.EntryTransaction4 detail,
			IUserConfig config,
			IBankTransactionCodes transactionCodes,
			bool isCredit,
			bool? reversalIndicator,
			IRemittanceInformation remittanceInfo,
			string accountingText,
			string bvrNumber,
			string qrIban)
		{
			return TransactionTypeGuesser.Instance.Guess(
				transactionCodes,
				isCredit,
				reversalIndicator,
				detail?.Purp?.Item,
				remittanceInfo,
				detail?.Refs?.EndToEndId,
				detail?.Refs?.InstrId,
				accountingText,
				bvrNumber,
				qrIban,
				detail?.Refs?.MsgId,
				detail?.Refs?.PmtInfId);
		}

		/// <summary>
		/// This is the camt.053 twin of the entry-level type extraction above.
		/// </summary>
		public static TransactionType ExtractType(
			this Resources.Camt053.V4.ReportEntry4 transaction,
			IUserConfig config,
			IBankTransactionCodes transactionCodes,
			bool isCredit,
			bool? reversalIndicator,
			string accountingText,
			string bvrNumber,
			string qrIban)
		{
			var batch = (transaction?.NtryDtls?.Length == 1) ? transaction.NtryDtls[0].Btch : null;

			return TransactionTypeGuesser.Instance.Guess(
				transactionCodes,
				isCredit,
				reversalIndicator,
				null,
				null,
				null,
				null,
				accountingText,
				bvrNumber,
				qrIban,
				batch?.MsgId,
				batch?.PmtInfId);
		}
		/// <summary>
		/// This is the camt.053 twin of the detail-level type extraction above.
		/// </summary>
		public static TransactionType ExtractType(
			this Resources.Camt053.V4.EntryTransaction4 detail,
			IUserConfig config,
			IBankTransactionCodes transactionCodes,
			bool isCredit,
			bool? reversalIndicator,
			IRemittanceInformation remittanceInfo,
			string accountingText,
			string bvrNumber,
			string qrIban)
		{
			return TransactionTypeGuesser.Instance.Guess(
				transactionCodes,
				isCredit,
				reversalIndicator,
				detail?.Purp?.Item,
				remittanceInfo,
				detail?.Refs?.EndToEndId,
				detail?.Refs?.InstrId,
				accountingText,
				bvrNumber,
				qrIban,
				detail?.Refs?.MsgId,
				detail?.Refs?.PmtInfId);
		}


		/// <summary>
		/// Reads only the domain, family and sub-family codes. A null code structure returns null
		/// instead of an empty code set.
		/// </summary>
		public static IBankTransactionCodes ExtractCodes(this Resources.Camt052.V4.BankTransactionCodeStructure4 transactionCode)
		{
			var factory = InterfaceProvider.Provide<IBankTransactionCodesFactory>();

			if (transactionCode != null)
			{
				return factory.Create(transactionCode.Domn?.Cd, transactionCode.Domn?.Fmly?.Cd, transactionCode.Domn?.Fmly?.SubFmlyCd);
			}
			return null;
		}
		/// <summary>
		/// This is the camt.053 twin of the code extraction above.
		/// </summary>
		public static IBankTransactionCodes ExtractCodes(this Resources.Camt053.V4.BankTransactionCodeStructure4 transactionCode)
		{
			var factory = InterfaceProvider.Provide<IBankTransactionCodesFactory>();

			if (transactionCode != null)
			{
				return factory.Create(transactionCode.Domn?.Cd, transactionCode.Domn?.Fmly?.Cd, transactionCode.Domn?.Fmly?.SubFmlyCd);
			}
			return null;
		}

		/// <summary>
		/// Not an extension method, so callers pass the party, account and agent blocks separately.
		/// Each null block only nulls its own part, and the factory is still called, even when
		/// every argument is null.
		/// </summary>
		public static IParty ExtractParty(IUserConfig config, Resources.Camt052.V4.PartyIdentification43 partyInfo, Resources.Camt052.V4.CashAccount24 accountInfo, Resources.Camt052.V4.BranchAndFinancialInstitutionIdentification5 financialInstitutionInfo)
		{
			var factory = InterfaceProvider.Provide<IPartyFactory>();

			var name = partyInfo?.Nm;

			var address = partyInfo?.PstlAdr?.ExtractAddress(config);

			var account = accountInfo?.Id?.ExtractAccount(config);

			var financialInstitution = financialInstitutionInfo?.ExtractFinancialInstitution(config);

			return factory.Create(name, address, account, financialInstitution);
		}
		/// <summary>
		/// This is the camt.053 twin of the party extraction above.
		/// </summary>
		public static IParty ExtractParty(IUserConfig config, Resources.Camt053.V4.PartyIdentification43 partyInfo, Resources.Camt053.V4.CashAccount24 accountInfo, Resources.Camt053.V4.BranchAndFinancialInstitutionIdentification5 financialInstitutionInfo)
		{
			var factory = InterfaceProvider.Provide<IPartyFactory>();

			var name = partyInfo?.Nm;

			var address = partyInfo?.PstlAdr?.ExtractAddress(config);

			var account = accountInfo?.Id?.ExtractAccount(config);

			var financialInstitution = financialInstitutionInfo?.ExtractFinancialInstitution(config);

			return factory.Create(name, address, account, financialInstitution);
		}

		/// <summary>
		/// Builds the statement owner. The name and address come from Ownr, the account from Id and
		/// the institution from the servicer (Svcr). Every step tolerates a null ownerInfo.
		/// </summary>
		public static IParty ExtractOwner(this Resources.Camt052.V4.CashAccount25 ownerInfo, IUserConfig config)
		{
			var factory = InterfaceProvider.Provide<IPartyFactory>();

			var name = ownerInfo?.Ownr?.Nm;

			var address = ownerInfo?.Ownr?.PstlAdr?.ExtractAddress(config);

			var account = ownerInfo?.Id?.ExtractAccount(config);

			var financialInstitution = ownerInfo?.Svcr?.ExtractFinancialInstitution(config);

			return factory.Create(name, address, account, financialInstitution);
		}
		/// <summary>
		/// This is the camt.053 twin of the owner extraction above.
		/// </summary>
		public static IParty ExtractOwner(this Resources.Camt053.V4.CashAccount25 ownerInfo, IUserConfig config)
		{
			var factory = InterfaceProvider.Provide<IPartyFactory>();

			var name = ownerInfo?.Ownr?.Nm;

			var address = ownerInfo?.Ownr?.PstlAdr?.ExtractAddress(config);

			var account = ownerInfo?.Id?.ExtractAccount(config);

			var financialInstitution = ownerInfo?.Svcr?.ExtractFinancialInstitution(config);

			return factory.Create(name, address, account, financialInstitution);
		}

		/// <summary>
		/// The identification choice holds either a generic account object or a plain string. A
		/// generic id that passes the IBAN or QR-IBAN check is created as an IBAN, and any other
		/// generic id as a plain number. Any other item is cast to string and treated as an IBAN.
		/// </summary>
		public static IAccount ExtractAccount(this Resources.Camt052.V4.AccountIdentification4Choice accountInfo, IUserConfig config)
		{
			var factory = InterfaceProvider.Provide<IAccountFactory>();

			if (accountInfo != null && accountInfo.Item != null)
			{
				if (accountInfo.Item is Resources.Camt052.V4.GenericAccountIdentification1 genericAccount)
				{
					var ibanUtils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils() as IbanUtils;

					var number = genericAccount.Id;

					if (ibanUtils.IsValid(number) || ibanUtils.IsQrIban(number))
					{
						return factory.CreateFromIban(number);
					}
					return factory.CreateFromNumber(number);
				}
				return factory.CreateFromIban((string)accountInfo.Item);
			}
			return null;
		}
		/// <summary>
		/// This is the camt.053 twin of the account extraction above.
		/// </summary>
		public static IAccount ExtractAccount(this Resources.Camt053.V4.AccountIdentification4Choice accountInfo, IUserConfig config)
		{
			var factory = InterfaceProvider.Provide<IAccountFactory>();

			if (accountInfo != null && accountInfo.Item != null)
			{
				if (accountInfo.Item is Resources.Camt053.V4.GenericAccountIdentification1 genericAccount)
				{
					var ibanUtils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils() as IbanUtils;

					var number = genericAccount.Id;

					if (ibanUtils.IsValid(number) || ibanUtils.IsQrIban(number))
					{
						return factory.CreateFromIban(number);
					}
					return factory.CreateFromNumber(number);
				}
				return factory.CreateFromIban((string)accountInfo.Item);
			}
			return null;
		}

		/// <summary>
		/// Address lines take priority over the structured fields and are joined with "\n". The
		/// structured form is only used when there are no lines. A null postal address still
		/// produces a structured address with all parts null and an empty last argument.
		/// </summary>
		public static IAddress ExtractAddress(this Resources.Camt052.V4.PostalAddress6 postalAddressInfo, IUserConfig config)
		{
			var factory = InterfaceProvider.Provide<IAddressFactory>();

			var country = postalAddressInfo?.Ctry;

			if (postalAddressInfo?.AdrLine?.Length > 0)
			{
				return factory.CreateUnstructured(string.Join("\n", postalAddressInfo.AdrLine), country);
			}

			var street = postalAddressInfo?.StrtNm;
			var houseNumber = postalAddressInfo?.BldgNb;
			var postalCode = postalAddressInfo?.PstCd;
			var town = postalAddressInfo?.TwnNm;

			return factory.CreateStructured(street, houseNumber, postalCode, town, country, "");
		}
		/// <summary>
		/// This is the camt.053 twin of the address extraction above.
		/// </summary>
		public static IAddress ExtractAddress(this Resources.Camt053.V4.PostalAddress6 postalAddressInfo, IUserConfig config)
		{
			var factory = InterfaceProvider.Provide<IAddressFactory>();

			var country = postalAddressInfo?.Ctry;

			if (postalAddressInfo?.AdrLine?.Length > 0)
			{
				return factory.CreateUnstructured(string.Join("\n", postalAddressInfo.AdrLine), country);
			}

			var street = postalAddressInfo?.StrtNm;
			var houseNumber = postalAddressInfo?.BldgNb;
			var postalCode = postalAddressInfo?.PstCd;
			var town = postalAddressInfo?.TwnNm;

			return factory.CreateStructured(street, houseNumber, postalCode, town, country, "");
		}

		/// <summary>
		/// The institution identification block is required, and without it the result is null. The
		/// name prefers the institution's own name over the branch name. The clearing member id and
		/// the clearing-system id choice item feed CreateFromAll, and the BIC is attached
		/// afterwards with WithBic.
		/// </summary>
		public static IFinancialInstitution ExtractFinancialInstitution(this Resources.Camt052.V4.BranchAndFinancialInstitutionIdentification5 financialInstitutionInfo, IUserConfig config)
		{
			var factory = InterfaceProvider.Provide<IFinancialInstitutionFactory>();

			if (financialInstitutionInfo != null
				&& financialInstitutionInfo.FinInstnId != null)
			{
				var bic = financialInstitutionInfo.FinInstnId?.BICFI;

				var name = financialInstitutionInfo.FinInstnId?.Nm ?? financialInstitutionInfo.BrnchId?.Nm;

				var address = financialInstitutionInfo.FinInstnId?.PstlAdr?.ExtractAddress(config);

				var clearingNumber = financialInstitutionInfo.FinInstnId?.ClrSysMmbId?.MmbId;

				var countryCode = financialInstitutionInfo.FinInstnId?.ClrSysMmbId?.ClrSysId?.Item;

				return factory.CreateFromAll(name, address, countryCode, clearingNumber).WithBic(bic);
			}

			return null;
		}

		/// <summary>
		/// This is the camt.053 twin of the institution extraction above.
		/// </summary>
		public static IFinancialInstitution ExtractFinancialInstitution(this Resources.Camt053.V4.BranchAndFinancialInstitutionIdentification5 financialInstitutionInfo, IUserConfig config)
		{
			var factory = InterfaceProvider.Provide<IFinancialInstitutionFactory>();

			if (financialInstitutionInfo != null
				&& financialInstitutionInfo.FinInstnId != null)
			{
				var bic = financialInstitutionInfo.FinInstnId?.BICFI;

				var name = financialInstitutionInfo.FinInstnId?.Nm ?? financialInstitutionInfo.BrnchId?.Nm;

				var address = financialInstitutionInfo.FinInstnId?.PstlAdr?.ExtractAddress(config);

				var clearingNumber = financialInstitutionInfo.FinInstnId?.ClrSysMmbId?.MmbId;

				var countryCode = financialInstitutionInfo.FinInstnId?.ClrSysMmbId?.ClrSysId?.Item;

				return factory.CreateFromAll(name, address, countryCode, clearingNumber).WithBic(bic);
			}

			return null;
		}

		/// <summary>
		/// Projects each structured element to its creditor reference, keeping nulls for elements
		/// without one. It hands that sequence to the string-sequence overload of
		/// ExtractBvrReferenceNumber. A null array returns null.
		/// </summary>
		public static string ExtractBvrReferenceNumber(this Resources.Camt052.V4.StructuredRemittanceInformation9[] structuredRemittanceInfo)
		{
			if (structuredRemittanceInfo != null)
			{
				return structuredRemittanceInfo
					.Select(rmtInfo => rmtInfo?.CdtrRefInf?.Ref)
					.ExtractBvrReferenceNumber();
			}
			return null;
		}

		/// <summary>
		/// Keeps only non-blank lines that are not exactly one of the two fixed marker strings, and
		/// joins the rest with the platform newline. If every line is dropped, the result is null
		/// rather than an empty communication.
		/// </summary>
		static IRemittanceInformation ExtractFromAdditionalInformation(this string[] addtlRmtInf)
		{
			var factory = InterfaceProvider.Provide<IRemittanceInformationFactory>();

			var communication = addtlRmtInf
				.Where(line =>
				{
					return !String.IsNullOrWhiteSpace(line)
						&& (line != "?REJECT?0")
						&& (line != "?ERROR?000");
				})
				.ToList();


			if (communication.Any())
			{
				return factory.CreateFromCommunication(string.Join(Environment.NewLine, communication));
			}

			return null;
		}
	}
}
