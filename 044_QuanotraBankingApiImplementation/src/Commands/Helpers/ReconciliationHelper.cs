/*
 * Recomputes and validates the accounting data of bank statement transactions and their details,
 * and writes back only what the recomputation changed. Each entry point first loads every IBAN
 * account, BVR account and accounting plan template through the context's provider. It then
 * matches a transaction's IBAN to its account and runs UpdateAndValidate on the transaction and on
 * each detail with those lookups and the starting date. UpdateStatements drives the saving path:
 * CompleteStatements keeps only items whose fields differ according to the two equality methods,
 * and each kept item goes to ModifyTransaction. The shared single instance holds no state, so
 * every call works only from its arguments.
 */
using Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation;
using Quanotra.Banking.Engine;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Statement;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Model.Statement;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    /// <summary>
    /// The private constructor means the class is reached only through Instance.
    /// </summary>
    internal class ReconciliationHelper
    {
        /// <summary>
        /// Returns new report objects and saves nothing. Every transaction is recomputed, then
        /// every detail of the recomputed transaction, and LinkCharges is applied to the resulting
        /// detail list. Details receive the original transaction's IBAN, booking date and value
        /// date, and null in place of new BVR notifications. ToList at each level runs all lookups
        /// immediately, so later enumeration does not repeat them.
        /// </summary>
        public IEnumerable<IStatementReport> CompleteReports(ProcessingContext context, string startingDate, IEnumerable<IStatementReport> reports)
        {
			// Accounts and templates are read once per call and shared by every transaction of
			// every report.
			var accountEngine = context.Provider.Get<IBankAccountEngine>();
			var ibanAccounts = accountEngine.GetAllIbanAccounts(context.Config);
			var bvrAccounts = accountEngine.GetAllBvrAccounts(context.Config);
			var templates = context.Provider.Get<IAccountingPlanTemplateEngine>().GetAllAccountingPlanTemplates(context.Config);

			return reports
				.Select(report => report.WithTransactions(report.Transactions
					.Select(transaction =>
					{
						// This is null when no account has this exact IBAN, and that null is
						// passed on to UpdateAndValidate as is.
						var ibanAccount = GetAccount(transaction.Iban, ibanAccounts);

						var newTransaction = transaction.UpdateAndValidate(context, ibanAccount, bvrAccounts, startingDate, templates);

						return newTransaction.WithDetails(newTransaction.Details
							.Select(detail => detail.UpdateAndValidate(context, transaction.Iban, ibanAccount, bvrAccounts, startingDate, templates, transaction.BookingDate, transaction.ValueDate, null))
							.ToList().LinkCharges());
					})
					.ToList()))
				.ToList();
		}

		/// <summary>
		/// Saves recomputed accounting data for chosen transactions, or for all pending ones when
		/// transactionsIds is null. When a tuple's Item2 is blank, Item1 names a transaction to
		/// load. Otherwise Item2 names the transaction to load and Item1 the one detail of it that
		/// may be saved.
		/// </summary>
		public void UpdateStatements(ProcessingContext context, IEnumerable<Tuple<string, string>> transactionsIds = null, IEnumerable<IBvrNotification> newBvrs = null)
		{
			// Nothing happens unless the setting equals exactly the lowercase string "true".
			if (context.Settings.Get("Reconciliation.Enabled", false) == "true")
			{
				// An empty newBvrs stops the run, while a null one lets it continue.
				if (newBvrs?.Any() == false)
					return;

				var engine = context.Provider.Get<IStatementEngine>();
				// For example, ("D1", "T1") and ("T2", " ") give ids [T1, T2] and transactionIds
				// [D1]. Distinct drops repeats when several details share one transaction.
				var ids = transactionsIds?.Select(id => string.IsNullOrWhiteSpace(id.Item2) ? id.Item1 : id.Item2).Distinct().ToList();
				// When every tuple has a blank Item2, this list is empty rather than null. No
				// detail then passes the Contains check below, so only detail-less transactions
				// are saved.
				var transactionIds = transactionsIds?.Select(id => string.IsNullOrWhiteSpace(id.Item2) ? null : id.Item1).Where(id => id != null).ToList();

				// ToList fixes the loaded set before CompleteStatements enumerates it.
				var transactions = (ids != null ? engine.GetStatementTransactions(context.Config, ids.ToArray()) : engine.GetPendingStatementTransactions(context.Config)).ToList();
				// CompleteStatements yields only changed transactions, and those that had details
				// come back holding just their changed details. An empty Details here therefore
				// means a transaction that had no details to begin with.
				foreach (var transaction in CompleteStatements(context, transactions, context.Settings.Get("Reconciliation.StartingDate", false), newBvrs))
					if (!transaction.Details.Any())
					{
						// Writes the transaction-level result. The second argument is null here,
						// where detail writes pass their parent's identification.
						engine.ModifyTransaction(context.Config, transaction.Identification, null, transaction.Type, transaction.MatchingRule, transaction.BvrNumber,
							transaction.AccountingInfo.Management, transaction.AccountingInfo.CustomManagement, transaction.AccountingInfo.TransitAccount, transaction.AccountingInfo.CustomTransitAccount,
							transaction.AccountingInfo.AssetsAccount, transaction.AccountingInfo.CustomAssetsAccount, transaction.AccountingInfo.GroupNumber, transaction.AccountingInfo.CustomGroupNumber,
							transaction.AccountingInfo.PieceNumber, transaction.AccountingInfo.CustomPieceNumber, transaction.AccountingInfo.CustomAccountingLabel, transaction.AccountingInfo.SynthesizedAccountingLabel,
							transaction.AccountingInfo.VatCode, transaction.AccountingInfo.CustomVatCode, transaction.AccountingInfo.VatRate, transaction.AccountingInfo.CustomVatRate, transaction.AccountingInfo.AnalyticCode,
							transaction.AccountingInfo.CustomAnalyticCode, transaction.AccountingInfo.AccountingTextType, transaction.AccountingInfo.AccountingPeriod, transaction.TemplateIdentification, transaction.Validation);
					}
					else
					{
						foreach (var detail in transaction.Details)
						{
							// A null transactionIds, which happens on the pending-transactions
							// path, saves every changed detail; otherwise only details named by an
							// Item1 are saved.
							if (transactionIds == null || transactionIds.Contains(detail.Identification))
							{
								// Writes the detail, passing its transaction's identification
								// right after its own.
								engine.ModifyTransaction(context.Config, detail.Identification, transaction.Identification, detail.Type, detail.MatchingRule, detail.BvrNumber,
								detail.AccountingInfo.Management, detail.AccountingInfo.CustomManagement, detail.AccountingInfo.TransitAccount, detail.AccountingInfo.CustomTransitAccount,
								detail.AccountingInfo.AssetsAccount, detail.AccountingInfo.CustomAssetsAccount, detail.AccountingInfo.GroupNumber, detail.AccountingInfo.CustomGroupNumber,
								detail.AccountingInfo.PieceNumber, detail.AccountingInfo.CustomPieceNumber, detail.AccountingInfo.CustomAccountingLabel, detail.AccountingInfo.SynthesizedAccountingLabel,
								detail.AccountingInfo.VatCode, detail.AccountingInfo.CustomVatCode, detail.AccountingInfo.VatRate, detail.AccountingInfo.CustomVatRate, detail.AccountingInfo.AnalyticCode,
								detail.AccountingInfo.CustomAnalyticCode, detail.AccountingInfo.AccountingTextType, detail.AccountingInfo.AccountingPeriod, detail.TemplateIdentification, detail.Validation);
							}
						}
					}
			}
		}

		/// <summary>
		/// Recomputes one transaction with freshly loaded accounts and templates. It returns the
		/// result only when AreTransactionsEqual finds a difference from oldTransaction, and null
		/// otherwise. Details are not recomputed here.
		/// </summary>
		public IStatementTransaction UpdateTransaction(ProcessingContext context, IStatementTransaction oldTransaction, string startingDate, IStatementTransaction newTransaction)
		{
			var accountEngine = context.Provider.Get<IBankAccountEngine>();
			var ibanAccounts = accountEngine.GetAllIbanAccounts(context.Config);
			var bvrAccounts = accountEngine.GetAllBvrAccounts(context.Config);
			var templates = context.Provider.Get<IAccountingPlanTemplateEngine>().GetAllAccountingPlanTemplates(context.Config);
			var ibanAccount = GetAccount(newTransaction.Iban, ibanAccounts);

			var updatedTransaction = newTransaction.UpdateAndValidate(context, ibanAccount, bvrAccounts, startingDate, templates);

			if (!AreTransactionsEqual(oldTransaction, updatedTransaction))
				return updatedTransaction;
			else
				return null;
		}

		/// <summary>
		/// Detail counterpart of UpdateTransaction. The IBAN and dates come from the parent
		/// transaction as arguments, and new BVR notifications are passed as null. It returns null
		/// when AreDetailsEqual finds the result unchanged from oldDetail.
		/// </summary>
		public IStatementTransactionDetail UpdateDetail(ProcessingContext context, string transactionIban, IStatementTransactionDetail oldDetail, IStatementTransactionDetail newDetail, string startingDate, DateTime? bookingDate, DateTime? valueDate)
		{
			var accountEngine = context.Provider.Get<IBankAccountEngine>();
			var ibanAccounts = accountEngine.GetAllIbanAccounts(context.Config);
			var bvrAccounts = accountEngine.GetAllBvrAccounts(context.Config);
			var templates = context.Provider.Get<IAccountingPlanTemplateEngine>().GetAllAccountingPlanTemplates(context.Config);
			var ibanAccount = GetAccount(transactionIban, ibanAccounts);

			var updatedDetail = newDetail.UpdateAndValidate(context, transactionIban, ibanAccount, bvrAccounts, startingDate, templates, bookingDate, valueDate, null);

			if (!AreDetailsEqual(oldDetail, updatedDetail))
				return updatedDetail;
			else
				return null;
		}

		/// <summary>
		/// Produces the changed subset of transactions for UpdateStatements. Each transaction is
		/// paired with its recomputed version, whose details are paired in turn with their own
		/// recomputed versions, and unchanged details are dropped. Each detail is compared against
		/// the detail of the already recomputed transaction, not against the stored one.
		/// </summary>
		private IEnumerable<IStatementTransaction> CompleteStatements(ProcessingContext context, IEnumerable<IStatementTransaction> transactions, string startingDate, IEnumerable<IBvrNotification> newBvrs)
		{
			var accountEngine = context.Provider.Get<IBankAccountEngine>();
			var ibanAccounts = accountEngine.GetAllIbanAccounts(context.Config);
			var bvrAccounts = accountEngine.GetAllBvrAccounts(context.Config);
			var templates = context.Provider.Get<IAccountingPlanTemplateEngine>().GetAllAccountingPlanTemplates(context.Config);

			// A transaction that had details is kept only if at least one detail changed, whatever
			// happened at transaction level. A detail-less transaction is kept only if its own
			// fields changed. For example, a transaction with two unchanged details whose VAT code
			// alone changed is dropped.
			return transactions
					.Select(transaction =>
					{
						var ibanAccount = GetAccount(transaction.Iban, ibanAccounts);
						// newBvrs reaches only the detail recomputation, since the
						// transaction-level UpdateAndValidate call does not take it.
						var newTransaction = transaction.UpdateAndValidate(context, ibanAccount, bvrAccounts, startingDate, templates);

						return new Tuple<IStatementTransaction, IStatementTransaction>(transaction, newTransaction.WithDetails(newTransaction.Details
							.Select(detail => new Tuple<IStatementTransactionDetail, IStatementTransactionDetail>(detail, detail.UpdateAndValidate(context, transaction.Iban, ibanAccount, bvrAccounts, startingDate, templates, transaction.BookingDate, transaction.ValueDate, newBvrs)))
							.Where(couple => !AreDetailsEqual(couple.Item1, couple.Item2))
							.Select(couple => couple.Item2)
							.ToList()));
					})
					.Where(couple => couple.Item1.Details.Any() ? couple.Item2.Details.Any() : !AreTransactionsEqual(couple.Item1, couple.Item2))
					.Select(couple => couple.Item2)
					.ToList();
		}

		/// <summary>
		/// Returns the first account whose Iban equals the given one under ordinal, case-sensitive
		/// string equality, or null when none matches. No normalization is done, so differences in
		/// spacing or case do not match.
		/// </summary>
		private IIbanAccount GetAccount(string iban, IEnumerable<IIbanAccount> accounts)
		{
			return accounts.FirstOrDefault(account => account.Iban == iban);
		}

		/// <summary>
		/// Compares type, matching rule, the accounting info values with their custom counterparts,
		/// template identification and validation. Identification, IBAN, dates and BvrNumber are
		/// not compared, so a change confined to them counts as equal.
		/// </summary>
		private bool AreTransactionsEqual(IStatementTransaction transaction1, IStatementTransaction transaction2)
		{
			return transaction1.Type == transaction2.Type &&
				transaction1.MatchingRule == transaction2.MatchingRule &&
				transaction1.AccountingInfo.Management == transaction2.AccountingInfo.Management &&
				transaction1.AccountingInfo.CustomManagement == transaction2.AccountingInfo.CustomManagement &&
				transaction1.AccountingInfo.TransitAccount == transaction2.AccountingInfo.TransitAccount &&
				transaction1.AccountingInfo.CustomTransitAccount == transaction2.AccountingInfo.CustomTransitAccount &&
				transaction1.AccountingInfo.AssetsAccount == transaction2.AccountingInfo.AssetsAccount &&
				transaction1.AccountingInfo.CustomAssetsAccount == transaction2.AccountingInfo.CustomAssetsAccount &&
				transaction1.AccountingInfo.GroupNumber == transaction2.AccountingInfo.GroupNumber &&
				transaction1.AccountingInfo.CustomGroupNumber == transaction2.AccountingInfo.CustomGroupNumber &&
				transaction1.AccountingInfo.PieceNumber == transaction2.AccountingInfo.PieceNumber &&
				transaction1.AccountingInfo.CustomPieceNumber == transaction2.AccountingInfo.CustomPieceNumber &&
				transaction1.AccountingInfo.VatCode == transaction2.AccountingInfo.VatCode &&
				transaction1.AccountingInfo.CustomVatCode == transaction2.AccountingInfo.CustomVatCode &&
				transaction1.AccountingInfo.VatRate == transaction2.AccountingInfo.VatRate &&
				transaction1.AccountingInfo.CustomVatRate == transaction2.AccountingInfo.CustomVatRate &&
				transaction1.AccountingInfo.AnalyticCode == transaction2.AccountingInfo.AnalyticCode &&
				transaction1.AccountingInfo.CustomAnalyticCode == transaction2.AccountingInfo.CustomAnalyticCode &&
				transaction1.AccountingInfo.CustomAccountingLabel == transaction2.AccountingInfo.CustomAccountingLabel &&
				transaction1.AccountingInfo.SynthesizedAccountingLabel == transaction2.AccountingInfo.SynthesizedAccountingLabel &&
				transaction1.AccountingInfo.AccountingTextType == transaction2.AccountingInfo.AccountingTextType &&
				transaction1.AccountingInfo.AccountingPeriod == transaction2.AccountingInfo.AccountingPeriod &&
				transaction1.TemplateIdentification == transaction2.TemplateIdentification &&
				transaction1.Validation.IsEqual(transaction2.Validation);
		}

		/// <summary>
		/// Uses the same field set as AreTransactionsEqual, applied to details. A field written by
		/// ModifyTransaction but left out here is never detected as changed, so UpdateStatements
		/// would not save it.
		/// </summary>
		private bool AreDetailsEqual(IStatementTransactionDetail detail1, IStatementTransactionDetail detail2)
		{
			return detail1.Type == detail2.Type &&
				detail1.MatchingRule == detail2.MatchingRule &&
				detail1.AccountingInfo.Management == detail2.AccountingInfo.Management &&
				detail1.AccountingInfo.CustomManagement == detail2.AccountingInfo.CustomManagement &&
				detail1.AccountingInfo.TransitAccount == detail2.AccountingInfo.TransitAccount &&
				detail1.AccountingInfo.CustomTransitAccount == detail2.AccountingInfo.CustomTransitAccount &&
				detail1.AccountingInfo.AssetsAccount == detail2.AccountingInfo.AssetsAccount &&
				detail1.AccountingInfo.CustomAssetsAccount == detail2.AccountingInfo.CustomAssetsAccount &&
				detail1.AccountingInfo.GroupNumber == detail2.AccountingInfo.GroupNumber &&
				detail1.AccountingInfo.CustomGroupNumber == detail2.AccountingInfo.CustomGroupNumber &&
				detail1.AccountingInfo.PieceNumber == detail2.AccountingInfo.PieceNumber &&
				detail1.AccountingInfo.CustomPieceNumber == detail2.AccountingInfo.CustomPieceNumber &&
				detail1.AccountingInfo.VatCode == detail2.AccountingInfo.VatCode &&
				detail1.AccountingInfo.CustomVatCode == detail2.AccountingInfo.CustomVatCode &&
				detail1.AccountingInfo.VatRate == detail2.AccountingInfo.VatRate &&
				detail1.AccountingInfo.CustomVatRate == detail2.AccountingInfo.CustomVatRate &&
				detail1.AccountingInfo.AnalyticCode == detail2.AccountingInfo.AnalyticCode &&
				detail1.AccountingInfo.CustomAnalyticCode == detail2.AccountingInfo.CustomAnalyticCode &&
				detail1.AccountingInfo.CustomAccountingLabel == detail2.AccountingInfo.CustomAccountingLabel &&
				detail1.AccountingInfo.SynthesizedAccountingLabel == detail2.AccountingInfo.SynthesizedAccountingLabel &&
				detail1.AccountingInfo.AccountingTextType == detail2.AccountingInfo.AccountingTextType &&
				detail1.AccountingInfo.AccountingPeriod == detail2.AccountingInfo.AccountingPeriod &&
				detail1.TemplateIdentification == detail2.TemplateIdentification &&
				detail1.Validation.IsEqual(detail2.Validation);
		}

		/// <summary>
		/// Created on first access and reused afterwards.
		/// </summary>
		public static ReconciliationHelper Instance
		{
			get
			{
				if (instance == null)
					instance = new ReconciliationHelper();

				return instance;
			}
		}

		private ReconciliationHelper()
		{
		}

		/// <summary>
		/// Backing field for Instance, null until first access.
		/// </summary>
		private static ReconciliationHelper instance;
	}
}
