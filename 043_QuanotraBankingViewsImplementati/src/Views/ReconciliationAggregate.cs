/*
 * Keeps a read model of bank statement transactions spread over three LiteDB tables, for pending,
 * reconciliated and removed rows, and updates it from domain events. Load sets up the three tables
 * and reports progress. OnEvent dispatches on the event's type string to private helpers that
 * insert flattened rows, move rows between tables, delete rows, rewrite accounting fields or swap
 * template identifications. Every row is addressed by its Identification. A transaction with
 * details is stored as one row per detail that carries the parent's TransactionIdentification, so
 * the move and delete helpers match an id against either field. All helpers except the template
 * update notify Context.ChangeFeeds for each table they change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Views.Implementation;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Views.Implementation.Utils;
using LiteDB;
using Quanotra.Banking.EventStore.Events;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Quanotra.Banking.Views.Implementation.Views
{
    /// <summary>
    /// Projection over the transaction events, built on the Aggregate base, which supplies Table,
    /// TryCreateTable and the shared Context.
    /// </summary>
    class ReconciliationAggregate : Aggregate
    {
        /// <summary>
        /// The context is kept by the base class and is later read for its ChangeFeeds and its
        /// Database.
        /// </summary>
        public ReconciliationAggregate(AggregateContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Returns a cold observable, so the table setup runs again on each subscription, and it
        /// runs synchronously inside Subscribe. Each TryCreateTable call passes "Identification"
        /// and a list of field paths, including the lowercased copies that rows store, such as
        /// GroupNumber_lower, FileName_lower and the nested CounterParty.Name_lower. The
        /// reconciliated table lists TemplateIdentification where the other two list ToBeCompleted.
        /// </summary>
        public override IObservable<double> Load()
        {
            return Observable.Create<double>
            (
                observer =>
                {
                    // An exception from any table step goes to OnError, and the tables after it
                    // are not set up. Progress values already sent stay emitted, so a subscriber
                    // can see 0.33 followed by an error.
                    try
                    {
                        // PendingTransactions
                        this.TryCreateTable ("PendingTransactions", "Identification", new[]
                        {
                            "TransactionIdentification",
                            "Type",
                            "MatchingRule",
                            "BookingDate",
                            "Iban",
                            "BvrNumber",
                            "GroupNumber_lower",
                            "Currency",
                            "Amount",
                            "CounterParty.Name_lower",
                            "ToBeCompleted",
                            "FileName_lower",
                        });

                        // Progress is a fraction of the three tables done: 0.33, then 0.67, then
                        // 1.0.
                        observer.OnNext (0.33);

                        // ReconciliatedTransactions
                        this.TryCreateTable ("ReconciliatedTransactions", "Identification", new[]
                        {
                            "TransactionIdentification",
                            "Type",
                            "MatchingRule",
                            "BookingDate",
                            "Iban",
                            "BvrNumber",
                            "GroupNumber_lower",
                            "Currency",
                            "Amount",
                            "CounterParty.Name_lower",
                            "TemplateIdentification",
                            "FileName_lower",
                        });

                        observer.OnNext (0.67);

                        // RemovedTransactions
                        this.TryCreateTable ("RemovedTransactions", "Identification", new[]
                        {
                            "TransactionIdentification",
                            "Type",
                            "MatchingRule",
                            "BookingDate",
                            "Iban",
                            "BvrNumber",
                            "GroupNumber_lower",
                            "Currency",
                            "Amount",
                            "CounterParty.Name_lower",
                            "ToBeCompleted",
                            "FileName_lower",
                        });

                        observer.OnNext (1.0);
                        // Completion is signalled only after all three tables have been handled.
                        observer.OnCompleted ();
                    }
                    catch (Exception ex)
                    {
                        observer.OnError (ex);
                    }

                    // Nothing is left to cancel, because all the work has finished before
                    // Subscribe returns.
                    return Disposable.Empty;
                }
            );
        }

        /// <summary>
        /// Dispatches on the evt.Type string, and types not listed fall through and are ignored.
        /// Each branch casts with "as", so if the type string and the actual event interface
        /// disagree, the variable is null and reading its members throws a NullReferenceException.
        /// </summary>
        public override void OnEvent(string evtId, IDomainEvent evt)
        {
            switch (evt.Type)
            {
                case "StatementReportsCreated":
                    var createdReports = evt as IStatementReportsCreated;

                    // Newly imported reports always land in PendingTransactions.
                    this.InsertTransactions (createdReports.Reports);
                    break;

                case "StatementTransactionsReconciliated":
                    var reconciliation = evt as IStatementTransactionsReconciliated;

                    // TransactionIds holds tuples, and only Item1, the id, is used. Reconciliation
                    // moves rows from pending to reconciliated.
                    this.MoveTransactions ("PendingTransactions", "ReconciliatedTransactions", reconciliation.TransactionIds.Select (ids => ids.Item1).ToArray ());
                    break;

                case "StatementTransactionModified":
                    var modification = evt as IStatementTransactionModified;

                    // Forwards every editable field of the event. The helper updates only
                    // PendingTransactions, so rows in the other tables are unaffected.
                    this.SetTransactionModified (modification.Identification, modification.TransactionType, modification.MatchingRule, modification.BvrNumber, modification.Management, modification.CustomManagement, modification.TransitAccount, modification.CustomTransitAccount, modification.AssetsAccount, modification.CustomAssetsAccount, modification.GroupNumber, modification.CustomGroupNumber, modification.PieceNumber, modification.CustomPieceNumber, modification.CustomAccountingLabel, modification.SynthesizedAccountingLabel, modification.VatCode, modification.CustomVatCode, modification.VatRate, modification.CustomVatRate, modification.AnalyticCode, modification.CustomAnalyticCode, modification.AccountingTextType, modification.AccountingPeriod, modification.TemplateIdentification, modification.Validation);
                    break;

                case "StatementTransactionsRemoved":
                    var removed = evt as IStatementTransactionsRemoved;

                    // Removal is a move to RemovedTransactions, not a delete, and Restored
                    // reverses it.
                    this.MoveTransactions ("PendingTransactions", "RemovedTransactions", removed.TransactionIds.Select (ids => ids.Item1).ToArray ());
                    break;

                case "StatementTransactionsRestored":
                    var restored = evt as IStatementTransactionsRestored;

                    // Restore is the opposite move, from removed back to pending.
                    this.MoveTransactions ("RemovedTransactions", "PendingTransactions", restored.TransactionIds.Select (ids => ids.Item1).ToArray ());
                    break;

                case "StatementTransactionsUnreconciliated":
                    var unreconciliation = evt as IStatementTransactionsUnreconciliated;

                    // Unreconciliation returns rows from reconciliated to pending.
                    this.MoveTransactions ("ReconciliatedTransactions", "PendingTransactions", unreconciliation.TransactionIds.Select (ids => ids.Item1).ToArray ());
                    break;

                case "StatementTransactionsDeleted":
                    var deleted = evt as IStatementTransactionsDeleted;

                    // Permanent deletion searches only RemovedTransactions. Ids whose rows are
                    // still pending or reconciliated are left where they are.
                    this.DeleteTransactions (deleted.TransactionIds.Select (ids => ids.Item1).ToArray ());
                    break;

                case "AccountingPlanTemplatesMigrated":
                    var templatesMigrated = evt as IAccountingPlanTemplatesMigrated;

                    // Rewrites template references after an accounting plan migration.
                    this.UpdateTransactionsTemplateIdentification (templatesMigrated.TemplateMigrations);
                    break;
            }
        }

        /// <summary>
        /// Flattens every transaction of every report into rows and stores them in
        /// PendingTransactions. The feed is notified once for the whole batch.
        /// </summary>
        private void InsertTransactions(IStatementReport[] reports)
        {
            // Owner and Account are null-conditional, so a report without an owner account gives
            // rows with a null Iban. The query is lazy and runs in the ToArray call below.
            // Example: a report holding one transaction without details and one with three details
            // yields four rows.
            var bsonTransactions = reports.SelectMany (report => report.Transactions.SelectMany (transaction => this.GetFlattedTransactions (transaction, report.Owner?.Account?.Iban, report.FileName)));

            this.Table ("PendingTransactions").InsertElements (bsonTransactions.ToArray ());

            this.Context.ChangeFeeds.Feed ("PendingTransactions");
        }

        private IEnumerable<BsonValue> GetFlattedTransactions(IStatementTransaction transaction, string iban, string fileName)
        {
            // A null or empty Details list stores the transaction itself as a single row. That row
            // has no TransactionIdentification and no CounterParty object.
            if (transaction.Details == null || !transaction.Details.Any ()) // If there is no details, insert the transaction itself
            {
                var result = new List<BsonValue> ();

                // OriginalType copies Type at import time so that SetTransactionModified can later
                // compare against it. GroupNumber_lower takes the custom group number when it is
                // not blank, else the group number, else "", in invariant lower case. Example:
                // custom "  " and group "AB12" gives "ab12". AccountingLabel is filled from
                // CustomAccountingLabel, and Validation is stored as one printed value.
                result.Add (BsonMapper.Global.ToDocument (new
                {
                    Identification = transaction.Identification,
                    Type = transaction.Type,
                    OriginalType = transaction.Type,
                    MatchingRule = transaction.MatchingRule,
                    Iban = iban,
                    IsCredit = transaction.IsCredit,
                    BookingDate = transaction.BookingDate?.Print (),
                    ValueDate = transaction.ValueDate?.Print (),
                    Amount = (double?) transaction.TotalAmount?.Amount,
                    Currency = transaction.TotalAmount?.Currency,
                    OriginalAmount = (double?) transaction.TotalAmount?.OriginalAmount,
                    OriginalCurrency = transaction.TotalAmount?.OriginalCurrency,
                    Charges = (double?) transaction.TotalCharges?.Amount,
                    ChargesCurrency = transaction.TotalCharges?.Currency,
                    BvrNumber = transaction.BvrNumber,
                    QrIban = transaction.QrIban,
                    AdditionalInformation = transaction.AdditionalInformation,
                    Management = transaction.AccountingInfo?.Management,
                    CustomManagement = transaction.AccountingInfo?.CustomManagement,
                    TransitAccount = transaction.AccountingInfo?.TransitAccount,
                    CustomTransitAccount = transaction.AccountingInfo?.CustomTransitAccount,
                    AssetsAccount = transaction.AccountingInfo?.AssetsAccount,
                    CustomAssetsAccount = transaction.AccountingInfo?.CustomAssetsAccount,
                    GroupNumber = transaction.AccountingInfo?.GroupNumber,
                    CustomGroupNumber = transaction.AccountingInfo?.CustomGroupNumber,
                    GroupNumber_lower = (string.IsNullOrWhiteSpace (transaction.AccountingInfo?.CustomGroupNumber) ? transaction.AccountingInfo?.GroupNumber ?? "" : transaction.AccountingInfo?.CustomGroupNumber).ToLowerInvariant(),
                    PieceNumber = transaction.AccountingInfo?.PieceNumber,
                    CustomPieceNumber = transaction.AccountingInfo?.CustomPieceNumber,
                    VatCode = transaction.AccountingInfo?.VatCode,
                    CustomVatCode = transaction.AccountingInfo?.CustomVatCode,
                    VatRate = (double?) transaction.AccountingInfo?.VatRate,
                    CustomVatRate = (double?) transaction.AccountingInfo?.CustomVatRate,
                    AnalyticCode = transaction.AccountingInfo?.AnalyticCode,
                    CustomAnalyticCode = transaction.AccountingInfo?.CustomAnalyticCode,
                    AccountingLabel = transaction.AccountingInfo?.CustomAccountingLabel,
                    SynthesizedAccountingLabel = transaction.AccountingInfo?.SynthesizedAccountingLabel,
                    AccountingTextType = transaction.AccountingInfo?.AccountingTextType,
                    AccountingPeriod = transaction.AccountingInfo?.AccountingPeriod,
                    TemplateIdentification = transaction.TemplateIdentification,
                    Validation = transaction.Validation?.Print (),
                    ToBeCompleted = this.ToBeCompleted (transaction.Type, transaction.Validation),
                    Removed = false,
                    FileName = fileName,
                    FileName_lower = fileName.ToLower(),
                }));

                // A one-item list, so both branches return an IEnumerable that SelectMany can
                // flatten.
                return result;
            }
            else // Else insert the details of the transaction
            {
                // One row per detail. Identification is the detail's id and
                // TransactionIdentification is the parent's, which lets a parent id reach all of
                // its details. Booking and value dates come from the parent, while amounts,
                // counterparty and accounting data come from the detail. Validation is a nested
                // object with Warnings and Errors printed separately. The Select is lazy and is
                // enumerated by InsertTransactions.
                return transaction.Details.Select (detail => BsonMapper.Global.ToDocument (new
                {
                    Identification = detail.Identification,
                    TransactionIdentification = transaction.Identification,
                    Type = detail.Type,
                    OriginalType = detail.Type,
                    MatchingRule = detail.MatchingRule,
                    Iban = iban,
                    IsCredit = detail.IsCredit,
                    BookingDate = transaction.BookingDate?.Print (),
                    ValueDate = transaction.ValueDate?.Print (),
                    Amount = (double?) detail.Amount?.Amount,
                    Currency = detail.Amount?.Currency,
                    OriginalAmount = (double?) detail.Amount?.OriginalAmount,
                    OriginalCurrency = detail.Amount?.OriginalCurrency,
                    Charges = (double?) detail.Charges?.Amount,
                    ChargesCurrency = detail.Charges?.Currency,
                    CounterParty = new
                    {
                        Name = detail.CounterParty?.Name,
                        Name_lower = detail.CounterParty?.Name?.ToLower (),
                        Account = detail.CounterParty?.Account?.Print (),
                        Address = detail.CounterParty?.Address?.Print (),
                        FinancialInstitution = detail.CounterParty?.FinancialInstitution?.Print (),
                    },
                    BvrNumber = detail.BvrNumber,
                    QrIban = detail.QrIban,
                    ReferenceNumber = detail.RemittanceInformation?.ReferenceNumber,
                    Communication = detail.RemittanceInformation?.Communication,
                    CreditorReference = detail.RemittanceInformation?.CreditorReference,
                    AdditionalInformation = detail.AdditionalInformation,
                    Management = detail.AccountingInfo?.Management,
                    CustomManagement = detail.AccountingInfo?.CustomManagement,
                    TransitAccount = detail.AccountingInfo?.TransitAccount,
                    CustomTransitAccount = detail.AccountingInfo?.CustomTransitAccount,
                    AssetsAccount = detail.AccountingInfo?.AssetsAccount,
                    CustomAssetsAccount = detail.AccountingInfo?.CustomAssetsAccount,
                    GroupNumber = detail.AccountingInfo?.GroupNumber,
                    CustomGroupNumber = detail.AccountingInfo?.CustomGroupNumber,
                    GroupNumber_lower = (string.IsNullOrWhiteSpace (detail.AccountingInfo?.CustomGroupNumber) ? detail.AccountingInfo?.GroupNumber ?? "" : detail.AccountingInfo?.CustomGroupNumber).ToLowerInvariant(),
                    PieceNumber = detail.AccountingInfo?.PieceNumber,
                    CustomPieceNumber = detail.AccountingInfo?.CustomPieceNumber,
                    VatCode = detail.AccountingInfo?.VatCode,
                    CustomVatCode = detail.AccountingInfo?.CustomVatCode,
                    VatRate = (double?) detail.AccountingInfo?.VatRate,
                    CustomVatRate = (double?) detail.AccountingInfo?.CustomVatRate,
                    AnalyticCode = detail.AccountingInfo?.AnalyticCode,
                    CustomAnalyticCode = detail.AccountingInfo?.CustomAnalyticCode,
                    AccountingLabel = detail.AccountingInfo?.CustomAccountingLabel,
                    SynthesizedAccountingLabel = detail.AccountingInfo?.SynthesizedAccountingLabel,
                    AccountingTextType = detail.AccountingInfo?.AccountingTextType,
                    AccountingPeriod = detail.AccountingInfo?.AccountingPeriod,
                    TemplateIdentification = detail.TemplateIdentification,
                    Validation = new {
                        Warnings = detail.Validation?.Warnings?.Print (),
                        Errors = detail.Validation?.Errors?.Print (),
                    },
                    ToBeCompleted = this.ToBeCompleted (detail.Type, detail.Validation),
                    Removed = false,
                    FileName = fileName,
                    FileName_lower = fileName.ToLower (),
                }));
            }
        }

        /// <summary>
        /// Matches each id against both Identification and TransactionIdentification, so a parent
        /// transaction id moves all of its detail rows along with any row that has that id itself.
        /// Ids with no match are skipped without error. An empty id array moves nothing, but the
        /// feeds are still notified and a shrink is still attempted.
        /// </summary>
        private void MoveTransactions(string oldTableName, string newTableName, string[] statementIds)
        {
            var ids = new BsonArray (statementIds.Select (index => new BsonValue (index)));
            // Skip 0 and limit Int32.MaxValue fetch every match. The results are turned into an
            // array first so the same documents can be inserted and then deleted.
            var elements = this.Table (oldTableName).Find (Query.Or (Query.In ("Identification", ids), Query.In ("TransactionIdentification", ids)), 0, Int32.MaxValue).ToArray ();

            // Insert runs before delete, so if inserting throws, the delete is never reached and
            // the rows stay in the old table.
            this.Table (newTableName).InsertDocuments (elements);
            // Deletes by each found row's own Identification. This also covers detail rows that
            // were matched through their parent id.
            this.Table (oldTableName).DeleteElements ("Identification", elements.Select (transaction => transaction["Identification"].AsString).ToArray ());

            this.Context.ChangeFeeds.Feed (oldTableName);
            this.Context.ChangeFeeds.Feed (newTableName);

            // Rows have just been removed from one table, so the database is asked to try to
            // reclaim space.
            this.Context.Database.TryShrink();
        }

        /// <summary>
        /// Same id matching as MoveTransactions, so a parent id also deletes its detail rows, but
        /// only in RemovedTransactions and without copying them anywhere.
        /// </summary>
        private void DeleteTransactions(string[] statementIds)
        {
            var ids = new BsonArray (statementIds.Select (index => new BsonValue (index)));
            var elements = this.Table ("RemovedTransactions").Find (Query.Or (Query.In ("Identification", ids), Query.In ("TransactionIdentification", ids)), 0, Int32.MaxValue).ToArray ();

            this.Table ("RemovedTransactions").DeleteElements ("Identification", elements.Select (transaction => transaction["Identification"].AsString).ToArray ());

            this.Context.ChangeFeeds.Feed ("RemovedTransactions");

            this.Context.Database.TryShrink ();
        }

        /// <summary>
        /// Overwrites the editable fields of one pending row and recomputes the derived fields
        /// GroupNumber_lower, ToBeCompleted and Modified. The identification is matched only
        /// against Identification, so it addresses a single transaction row or a single detail row,
        /// never a whole parent.
        /// </summary>
        private void SetTransactionModified(string identification, TransactionType transactionType, string matchingRule, string bvrNumber, TransactionManagement management, CustomTransactionManagement customManagement, string transitAccount, string customTransitAccount, string assetsAccount, string customAssetsAccount, string groupNumber, string customGroupNumber, string pieceNumber, string customPieceNumber, string customAccountingLabel, string synthesizedAccountingLabel, string vatCode, string customVatCode, decimal? vatRate, decimal? customVatRate, string analyticCode, string customAnalyticCode, AccountingTextType accountingTextType, string accountingPeriod, string templateIdentification, Model.Validation.IValidationReport validation)
        {
            // Reads the type stored at import. The update below never writes OriginalType, so this
            // value stays the imported one across any number of edits.
            var originalType = this.Table ("PendingTransactions").PluckElement ("Identification", identification, "OriginalType").AsString.ToEnum<TransactionType> ();

            // GroupNumber_lower uses the same custom-else-plain rule as at insert, so searches on
            // that field stay consistent after edits.
            this.Table ("PendingTransactions").UpdateElement ("Identification", identification, new
            {
                Type = transactionType,
                MatchingRule = matchingRule,
                BvrNumber = bvrNumber,
                Management = management,
                CustomManagement = customManagement,
                TransitAccount = transitAccount,
                CustomTransitAccount = customTransitAccount,
                AssetsAccount = assetsAccount,
                CustomAssetsAccount = customAssetsAccount,
                GroupNumber = groupNumber,
                CustomGroupNumber = customGroupNumber,
                GroupNumber_lower = (string.IsNullOrWhiteSpace (customGroupNumber)? groupNumber ?? "" : customGroupNumber).ToLowerInvariant(),
                PieceNumber = pieceNumber,
                CustomPieceNumber = customPieceNumber,
                VatCode = vatCode,
                CustomVatCode = customVatCode,
                VatRate = (double?) vatRate,
                CustomVatRate = (double?) customVatRate,
                AnalyticCode = analyticCode,
                CustomAnalyticCode = customAnalyticCode,
                CustomAccountingLabel = customAccountingLabel,
                SynthesizedAccountingLabel = synthesizedAccountingLabel,
                AccountingTextType = accountingTextType,
                AccountingPeriod = accountingPeriod,
                TemplateIdentification = templateIdentification,
                Validation = validation,
                ToBeCompleted = this.ToBeCompleted (transactionType, validation),
                Modified = this.IsModified (originalType, transactionType, customManagement, customTransitAccount, customAssetsAccount, customGroupNumber, customVatCode, customVatRate, customAnalyticCode, customAccountingLabel, accountingTextType, accountingPeriod),
            });

            // Only PendingTransactions changed, so only its feed is notified.
            this.Context.ChangeFeeds.Feed("PendingTransactions");
        }

        /// <summary>
        /// True when the report has any error, or any warning with code IncompleteDebitAccount or
        /// IncompleteCreditAccount. A null report, or null lists, count as false. Example: a report
        /// with one warning of another code and no errors gives false.
        /// </summary>
        private bool ToBeCompleted(TransactionType type, Model.Validation.IValidationReport validation)
        {
            return validation?.Errors?.Any () == true || validation?.Warnings?.Where (warning => warning.Code == "IncompleteDebitAccount" || warning.Code == "IncompleteCreditAccount").Any () == true;
        }

        private bool IsModified(TransactionType originalType, TransactionType transactionType, CustomTransactionManagement customManagement, string customTransitAccount, string customAssetsAccount, string customGroupNumber, string customVatCode, decimal? customVatRate, string customAnalyticCode, string customAccountingLabel, AccountingTextType accountingTextType, string accountingPeriod)
        {
            // A row counts as unmodified only when its type still equals the imported type and
            // every custom value is unset. A custom VAT rate of 0 is treated the same as no rate.
            // The text type must be Communication and the accounting period must be blank. Any single
            // difference marks the row as modified.
            if (originalType == transactionType
                && customManagement == CustomTransactionManagement.Automatic
                && string.IsNullOrWhiteSpace (customTransitAccount)
                && string.IsNullOrWhiteSpace (customAssetsAccount)
                && string.IsNullOrWhiteSpace (customGroupNumber)
                && string.IsNullOrWhiteSpace (customVatCode)
                && (!customVatRate.HasValue || customVatRate == 0.0m)
                && string.IsNullOrWhiteSpace (customAnalyticCode)
                && string.IsNullOrWhiteSpace(customAccountingLabel)
                && accountingTextType == AccountingTextType.Communication
                && string.IsNullOrWhiteSpace(accountingPeriod))
            {
                // Example: type unchanged, management Automatic, custom VAT rate 0, text type
                // Communication and every string blank returns false here. Changing only the type
                // returns true.
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// For each migration tuple, every ReconciliatedTransactions row whose
        /// TemplateIdentification equals Item1 takes Item2's Identification. Pending and removed
        /// rows keep their old template id, and no change feed is notified.
        /// </summary>
        private void UpdateTransactionsTemplateIdentification(Tuple<string, Model.Account.IAccountingPlanTemplate>[] migrations)
        {
            foreach (var migration in migrations)
            {
                this.Table ("ReconciliatedTransactions").UpdateElements ("TemplateIdentification", new [] { migration.Item1 }, new
                {
                    TemplateIdentification = migration.Item2.Identification,
                });
            }
        }
    }
}
