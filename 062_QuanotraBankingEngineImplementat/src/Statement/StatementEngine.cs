/*
 * Keeps a LiteDB collection of bank statement transactions in step with domain events, and hands
 * accounting-plan template and reconciliation work to a CrbManager. The public command methods
 * check which requested ids exist and then emit events through EmitEvent. OnEvent applies those
 * events afterwards by changing statuses, editing the nested Details arrays, or deleting
 * documents. Transaction ids travel as pairs: Item1 is the id itself, and a non-blank Item2 is the
 * parent statement that holds Item1 as a detail line. Snapshot, save, restore, clear, reset and
 * dispose calls pass straight through to the CrbManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Engine.Implementation.Utils;
using Quanotra.Banking.Engine.Statement;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Save;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Statement.Factories;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Storage.Database;
using LiteDB;

namespace Quanotra.Banking.Engine.Implementation.Statement
{
    //  Gestion des plans comptables et des états de compte.

	internal class StatementEngine : Engine, IStatementEngine
    {
        /// <summary>
        /// The two strings go to the Engine base. The queries in this class look documents up by
        /// their Identification field.
        /// </summary>
        public StatementEngine(IEngineProvider engineProvider, EngineContext context)
            : base (engineProvider, context, "Statements", "Identification")
        {
            // One CrbManager is built per engine, from the same provider and context, and it lives
            // as long as the engine does.
            this.CrbManager = new CrbManager(engineProvider, context);
        }

        /// <summary>
        /// This is the same instance that GetCrbManager returns through the ICrbManager interface.
        /// </summary>
        public readonly CrbManager CrbManager;

        /// <summary>
        /// Passes the call straight to CrbManager and returns its observable unchanged. None of the
        /// persistence overrides below use the statement collection directly.
        /// </summary>
        public override System.IObservable<double> TakeSnapshot(IUserConfig config, string folder)
        {
            return this.CrbManager.TakeSnapshot(config, folder);
        }

        public override IObservable<double> RecoverLastSnapshot(IUserConfig config, string folder)
        {
            return this.CrbManager.RecoverLastSnapshot(config, folder);
        }

        public override IObservable<double> Save(IUserConfig config, string folder, ISaveContent saveContent)
        {
            return this.CrbManager.Save(config, folder, saveContent);
        }

        /// <summary>
        /// storeVersion is passed through untouched, so any handling of version differences happens
        /// inside CrbManager.
        /// </summary>
        public override IObservable<double> Restore(IUserConfig config, string folder, int storeVersion)
		{
			return this.CrbManager.Restore(config, folder, storeVersion);
		}

        public override IObservable<double> Clear(IUserConfig config)
        {
            return this.CrbManager.Clear(config);
        }

        public override void Reset()
        {
            this.CrbManager.Reset();
        }

        public override void Dispose()
        {
            this.CrbManager.Dispose();
        }

        /// <summary>
        /// Dispatches on the event's Type string. Each case casts evt to the interface that matches
        /// that name, so an event whose Type and runtime interface disagree throws
        /// InvalidCastException. Types with no case, such as the one DisableReconciliation emits,
        /// are ignored here.
        /// </summary>
        public override void OnEvent(string evtId, EventStore.Events.IDomainEvent evt)
        {
            switch (evt.Type)
            {

                case "AccountingPlanTemplatesCreated":
                    this.CrbManager.UpsertTemplates(((IAccountingPlanTemplatesCreated)evt).Templates);
                    break;

                // Templates are migrated inside CrbManager first. Then every stored statement
                // still pointing at an old template id is repointed at the id of its replacement.
                case "AccountingPlanTemplatesMigrated":
                    this.CrbManager.MigrateTemplates(((IAccountingPlanTemplatesMigrated)evt).TemplateMigrations);
                    this.UpdateStatementsTemplateIdentification(((IAccountingPlanTemplatesMigrated)evt).TemplateMigrations);
                    break;

                case "AccountingPlanTemplatesUpdated":
                    this.CrbManager.UpsertTemplates(((IAccountingPlanTemplatesUpdated)evt).Templates);
                    break;

                case "AccountingPlanTemplatesObsolete":
                    this.CrbManager.MarkTemplatesAsObsolete(((IAccountingPlanTemplatesObsolete)evt).Templates);
                    break;

                case "AccountingPlanTemplatesDeleted":
                    this.CrbManager.DeleteTemplates(((IAccountingPlanTemplatesDeleted)evt).TemplateIds);
                    break;

                case "ReconciliationEnabled":
                    this.CrbManager.SetCrbDocumentId(((IReconciliationEnabled)evt).CrbDocumentId);
                    break;

                // Only the transactions of the reports are stored. They are flattened across all
                // reports into a single array, so the report grouping is not kept.
                case "StatementReportsCreated":
                    this.InsertElements(((IStatementReportsCreated)evt).Reports.SelectMany(report => report.Transactions).ToArray());
                    break;

                // The CRB side is fed statement models read from the collection first, and only
                // then are the stored statuses switched to Reconciliated.
                case "StatementTransactionsReconciliated":
                    this.ReconciliateCrbTransactions(((IStatementTransactionsReconciliated)evt).TransactionIds);
                    this.SetStatementsReconciliated(((IStatementTransactionsReconciliated)evt).TransactionIds);
                    break;

                case "StatementTransactionModified":
					var evtModified = (IStatementTransactionModified)evt;
					this.SetTransactionModified(
                        evtModified.Identification,
                        evtModified.TransactionIdentification,
                        evtModified.TransactionType,
                        evtModified.MatchingRule,
                        evtModified.BvrNumber,
                        evtModified.Management,
                        evtModified.CustomManagement,
                        evtModified.TransitAccount,
                        evtModified.CustomTransitAccount,
                        evtModified.AssetsAccount,
                        evtModified.CustomAssetsAccount,
                        evtModified.GroupNumber,
                        evtModified.CustomGroupNumber,
                        evtModified.PieceNumber,
                        evtModified.CustomPieceNumber,
                        evtModified.CustomAccountingLabel,
                        evtModified.SynthesizedAccountingLabel,
                        evtModified.VatCode,
                        evtModified.CustomVatCode,
                        evtModified.VatRate,
                        evtModified.CustomVatRate,
                        evtModified.AnalyticCode,
                        evtModified.CustomAnalyticCode,
                        evtModified.AccountingTextType,
                        evtModified.AccountingPeriod,
                        evtModified.TemplateIdentification,
						evtModified.Validation);
                    break;

                case "StatementTransactionsRemoved":
                    this.SetStatementsRemoved(((IStatementTransactionsRemoved)evt).TransactionIds);
                    break;

                // A restore and an unreconcile both put transactions back to Pending. Only the
                // unreconcile path uses the returned tuples.
                case "StatementTransactionsRestored":
                    this.SetStatementsPending(((IStatementTransactionsRestored)evt).TransactionIds);
                    break;

                // SetStatementsPending returns an (id, template id, booking date) tuple for each
                // transaction it reopened, and CrbManager uses these tuples to remove the matching
                // entries.
                case "StatementTransactionsUnreconciliated":
                    var transactionsWithTemplateId = this.SetStatementsPending(((IStatementTransactionsUnreconciliated)evt).TransactionIds);
                    this.CrbManager.RemoveTransactions(transactionsWithTemplateId);
                    break;

                case "StatementTransactionsDeleted":
                    this.DeleteStatements(((IStatementTransactionsDeleted)evt).TransactionIds);
                    break;
            }
        }

        public ICrbManager GetCrbManager()
        {
            return this.CrbManager;
        }

        public void EnableReconciliation(IUserConfig config, string crbDocumentId)
        {
            this.EmitEvent(config, EventFactory.ReconciliationEnabled(crbDocumentId));
        }

        public void DisableReconciliation(IUserConfig config)
        {
            this.EmitEvent(config, EventFactory.ReconciliationDisabled());
        }

        public void ReconciliateTransactions(IUserConfig config, params Tuple<string, string>[] transactionIds)
        {
            // A pair is kept when its parent (Item2) exists, or when Item1 exists if Item2 is
            // blank. The detail id of a pair is never checked on its own. Where is lazy, so Count
            // and ToArray each run ElementExists again. Example: ("A","") with A missing and
            // ("d1","B") with B stored gives an event carrying only ("d1","B"). If nothing
            // survives, no event is emitted.
            var transactionSelectedIds = transactionIds.Where(transaction => this.StatementTransactionExists(config, !string.IsNullOrWhiteSpace(transaction.Item2) ? transaction.Item2 : transaction.Item1));
            if (transactionSelectedIds.Count() > 0)
            {
                this.EmitEvent(config, EventFactory.StatementTransactionsReconciliated(transactionSelectedIds.ToArray()));
            }
        }   

        public void ModifyTransaction(IUserConfig config,
            string identification,
            string transactionIdentification,
			TransactionType transactionType,
            string matchingRule,
            string bvrNumber,
            TransactionManagement management,
            CustomTransactionManagement customManagement,
            string transitAccount,
            string customTransitAccount,
            string assetsAccount,
            string customAssetsAccount,
            string groupNumber,
            string customGroupNumber,
            string pieceNumber,
            string customPieceNumber,
            string customAccountingLabel,
            string synthesizedAccountingLabel,
            string vatCode,
            string customVatCode,
            decimal? vatRate,
            decimal? customVatRate,
            string analyticCode,
            string customAnalyticCode,
            AccountingTextType accountingTextType,
            string accountingPeriod,
            string templateIdentification,
            IValidationReport validation)
        {
            // Unlike the other commands, this one emits without checking that the statement
            // exists. All of its arguments are copied into the event in the same order that
            // SetTransactionModified later consumes them.
            this.EmitEvent(config, EventFactory.StatementTransactionModified(
				identification,
				transactionIdentification,
				transactionType,
				matchingRule,
				bvrNumber,
				management,
				customManagement,
				transitAccount,
				customTransitAccount,
				assetsAccount,
				customAssetsAccount,
				groupNumber,
				customGroupNumber,
				pieceNumber, 
				customPieceNumber, 
				customAccountingLabel, 
				synthesizedAccountingLabel, 
				vatCode,
				customVatCode,
                vatRate,
                customVatRate,
				analyticCode, 
				customAnalyticCode, 
				accountingTextType,
				accountingPeriod,
                templateIdentification,
                validation));
        }

        /// <summary>
        /// Uses the same existence filter as ReconciliateTransactions. The event ends up in
        /// SetStatementsRemoved.
        /// </summary>
        public void RemoveTransactions(IUserConfig config, params Tuple<string, string>[] transactionIds)
        {
            var transactionSelectedIds = transactionIds.Where(transaction => this.StatementTransactionExists(config, !string.IsNullOrWhiteSpace(transaction.Item2) ? transaction.Item2 : transaction.Item1));
            if (transactionSelectedIds.Count() > 0)
            {
                this.EmitEvent(config, EventFactory.StatementTransactionsRemoved(transactionSelectedIds.ToArray()));
            }
        }

        /// <summary>
        /// Uses the same filter. Applying this event reopens the transactions and removes them from
        /// the CRB side.
        /// </summary>
        public void UnreconciliateTransactions(IUserConfig config, params Tuple<string, string>[] transactionIds)
        {
            var transactionSelectedIds = transactionIds.Where(transaction => this.StatementTransactionExists(config, !string.IsNullOrWhiteSpace(transaction.Item2) ? transaction.Item2 : transaction.Item1));
            if (transactionSelectedIds.Count() > 0)
            {
                this.EmitEvent(config, EventFactory.StatementTransactionsUnreconciliated(transactionSelectedIds.ToArray()));
            }
        }

        /// <summary>
        /// Uses the same filter. Applying this event sets the transactions back to Pending but
        /// leaves the CRB side untouched.
        /// </summary>
        public void RestoreTransactions(IUserConfig config, params Tuple<string, string>[] transactionIds)
        {
            var transactionSelectedIds = transactionIds.Where(transaction => this.StatementTransactionExists(config, !string.IsNullOrWhiteSpace(transaction.Item2) ? transaction.Item2 : transaction.Item1));
            if (transactionSelectedIds.Count() > 0)
            {
                this.EmitEvent(config, EventFactory.StatementTransactionsRestored(transactionSelectedIds.ToArray()));
            }
        }

        /// <summary>
        /// Uses the same filter. Applying this event deletes documents or detail lines outright,
        /// instead of changing a status.
        /// </summary>
        public void DeleteTransactions(IUserConfig config, params Tuple<string, string>[] transactionIds)
        {
            var transactionSelectedIds = transactionIds.Where(transaction => this.StatementTransactionExists(config, !string.IsNullOrWhiteSpace(transaction.Item2) ? transaction.Item2 : transaction.Item1));
            if (transactionSelectedIds.Count() > 0)
            {
                this.EmitEvent(config, EventFactory.StatementTransactionsDeleted(transactionSelectedIds.ToArray()));
            }
        }

        /// <summary>
        /// The factory is resolved on every call, and the model is built from the JSON that
        /// GetElement returns. The config argument is not used in the lookup.
        /// </summary>
        public IStatementTransaction GetStatementTransaction(IUserConfig config, string transactionId)
        {
            var factory = InterfaceProvider.Provide<IStatementTransactionFactory>();

            var json = this.GetElement(transactionId);

            return factory.CreateFromJson(json);
        }

        public bool StatementTransactionExists(IUserConfig config, string transactionId)
        {
            return this.ElementExists(transactionId);
        }

        public IEnumerable<IStatementTransaction> GetPendingStatementTransactions(IUserConfig config)
        {
            var factory = InterfaceProvider.Provide<IStatementTransactionFactory>();

            // Status is stored as the enum name, so the query compares against ToString(). Only
            // the top-level status is matched, so a Pending statement is returned with all of its
            // details, whatever their own statuses are.
            return this.Collection.Find(Query.EQ("Status", new BsonValue(TransactionStatus.Pending.ToString()))).ToList(json => factory.CreateFromJson(json));
        }

        public IEnumerable<IStatementTransaction> GetStatementTransactions(IUserConfig config, string[] transactionIds)
        {
            var factory = InterfaceProvider.Provide<IStatementTransactionFactory>();

            // Query.In matches top-level Identification values only. A detail id matches no
            // document unless it is also the id of a top-level statement.
            return this.Collection.Find(Query.In("Identification", transactionIds.Select(id => new BsonValue(id)).ToArray())).ToList(json => factory.CreateFromJson(json));
        }

        public IEnumerable<IStatementTransaction> GetPendingStatementTransactionsFromIban(IUserConfig config, string iban)
        {
            var factory = InterfaceProvider.Provide<IStatementTransactionFactory>();

            // A document is returned only when both conditions hold: its top-level status is
            // Pending and its Iban equals the given value.
            return this.Collection.Find(Query.And(
                Query.EQ("Status", new BsonValue(TransactionStatus.Pending.ToString())),
                Query.EQ("Iban", new BsonValue(iban)))).ToList(json => factory.CreateFromJson(json));
        }

        /// <summary>
        /// Splits the pairs into top-level ids and detail ids grouped by parent. Example: ("A",""),
        /// ("d1","B"), ("d2","B"), ("d3","C") gives statementsToUpdate = [A] and details =
        /// [(B,[d1,d2]), (C,[d3])].
        /// </summary>
        private void SetStatementsReconciliated(Tuple<string, string>[] transactionIds)
        {
            var statementsToUpdate = transactionIds.Where(ids => string.IsNullOrWhiteSpace(ids.Item2)).Select(ids => ids.Item1).ToArray();
            var details = transactionIds.Where(ids => !string.IsNullOrWhiteSpace(ids.Item2)).GroupBy(ids => ids.Item2).Select(group => new Tuple<string, IEnumerable<string>>(group.Key, group.Select(item => item.Item1))).ToArray();

            if (statementsToUpdate.Count() > 0)
            {
                this.Collection.UpdateElements("Identification", statementsToUpdate, doc =>
                {
                    return doc.Update("Status", new BsonValue(TransactionStatus.Reconciliated.ToString()));
                });
            }

            if (details.Count() > 0)
            {
                this.Collection.UpdateElements("Identification", details.Select(detail => detail.Item1).ToArray(), doc =>
                {
                    // GroupBy makes the parent keys unique, so Single finds exactly the one group
                    // whose key equals this document's Identification.
                    var trDetails = details.Single(d => d.Item1 == doc["Identification"].AsString).Item2;

                    // When AsArray yields null, an empty array is used instead, so a statement
                    // without details still goes through the steps below.
                    var detailsDocs = doc["Details"].AsArray ?? new BsonArray();

                    var updatedDetailsDoc = detailsDocs.Select(detailDoc =>
                    {
                        if (trDetails.Contains(detailDoc.AsDocument["Identification"].AsString))
                        {
                            // Only the Status field of a listed detail changes. Details not listed
                            // are passed through as they are.
                            return detailDoc.AsDocument.Update(new { Status = TransactionStatus.Reconciliated });
                        }

                        return detailDoc;
                    }).ToList();

                    var docWithUpdatedDetails = doc.Update("Details", new BsonArray(updatedDetailsDoc));

                    // The parent becomes Reconciliated once no detail is left Pending, so Removed
                    // details count as settled. Example: d1 Reconciliated and d2 Removed marks the
                    // parent Reconciliated, while d2 Pending leaves it as it was. With no details
                    // at all, All is true and the parent is marked.
                    if(updatedDetailsDoc.All(detailDoc => detailDoc.AsDocument["Status"].AsString != TransactionStatus.Pending.ToString()))
                    {
                        return docWithUpdatedDetails.Update("Status", new BsonValue(TransactionStatus.Reconciliated.ToString()));
                    }

                    return docWithUpdatedDetails;
                });
            }
        }

        /// <summary>
        /// The parameter roles are swapped compared with the id pairs. identification is the
        /// transaction being edited, and transactionIdentification is its parent statement when it
        /// is a detail.
        /// </summary>
        private void SetTransactionModified(string identification,
            string transactionIdentification,
            TransactionType transactionType,
            string matchingRule,
            string bvrNumber,
            TransactionManagement management,
            CustomTransactionManagement customManagement,
            string transitAccount,
            string customTransitAccount,
            string assetsAccount,
            string customAssetsAccount,
            string groupNumber,
            string customGroupNumber,
            string pieceNumber,
            string customPieceNumber,
            string customAccountingLabel,
            string synthesizedAccountingLabel,
            string vatCode,
            string customVatCode,
            decimal? vatRate,
            decimal? customVatRate,
            string analyticCode,
            string customAnalyticCode,
            AccountingTextType accountingTextType,
            string accountingPeriod,
            string templateIdentification,
			IValidationReport validation)
        {
            // A blank parent id means identification names a top-level statement, which is updated
            // in place. Status is not among the written fields, so it stays unchanged.
            if (string.IsNullOrWhiteSpace(transactionIdentification)) //  No more detail
            {
                this.Collection.UpdateElement("Identification", identification, new
                {
					Type = transactionType,
                    MatchingRule = matchingRule,
                    BvrNumber = bvrNumber,
                    AccountingInfo = new
                    {
                        Management = management,
                        CustomManagement = customManagement,
                        TransitAccount = transitAccount,
                        CustomTransitAccount = customTransitAccount,
                        AssetsAccount = assetsAccount,
                        CustomAssetsAccount = customAssetsAccount,
                        GroupNumber = groupNumber,
                        CustomGroupNumber = customGroupNumber,
                        PieceNumber = pieceNumber,
                        CustomPieceNumber = customPieceNumber,
                        VatCode = vatCode,
                        CustomVatCode = customVatCode,
                        VatRate = vatRate,
                        CustomVatRate = customVatRate,
                        AnalyticCode = analyticCode,
                        CustomAnalyticCode = customAnalyticCode,
                        CustomAccountingLabel = customAccountingLabel,
                        SynthesizedAccountingLabel = synthesizedAccountingLabel,
                        AccountingTextType = accountingTextType,
                        AccountingPeriod = accountingPeriod,
                    },
                    TemplateIdentification = templateIdentification,
					Validation = validation,
                });
            }
            else
            {
                // Rebuilds the parent's Details array, changing only the entry whose
                // Identification equals identification. If nothing matches, the array is written
                // back unchanged.
                this.Collection.UpdateElement("Identification", transactionIdentification, doc =>
                {
                    var detailsDocs = doc["Details"].AsArray ?? new BsonArray();
                    var updatedDetailsDoc = detailsDocs.Select(detailDoc =>
                    {
                        if (detailDoc.AsDocument["Identification"].AsString == identification)
                        {
                            return detailDoc.AsDocument.Update(new
                            {
								Type = transactionType,
								MatchingRule = matchingRule,
                                BvrNumber = bvrNumber,
                                AccountingInfo = new
                                {
                                    Management = management,
                                    CustomManagement = customManagement,
                                    TransitAccount = transitAccount,
                                    CustomTransitAccount = customTransitAccount,
                                    AssetsAccount = assetsAccount,
                                    CustomAssetsAccount = customAssetsAccount,
                                    GroupNumber = groupNumber,
                                    CustomGroupNumber = customGroupNumber,
                                    PieceNumber = pieceNumber,
                                    CustomPieceNumber = customPieceNumber,
                                    VatCode = vatCode,
                                    CustomVatCode = customVatCode,
                                    VatRate = vatRate,
                                    CustomVatRate = customVatRate,
                                    AnalyticCode = analyticCode,
                                    CustomAnalyticCode = customAnalyticCode,
                                    CustomAccountingLabel = customAccountingLabel,
                                    SynthesizedAccountingLabel = synthesizedAccountingLabel,
                                    AccountingTextType = accountingTextType,
                                    AccountingPeriod = accountingPeriod,
                                },
                                TemplateIdentification = templateIdentification,
								Validation = validation,
                            });
                        }

                        return detailDoc;
                    }).ToList();

                    return doc.Update("Details", new BsonArray(updatedDetailsDoc));
                });
            }
        }

        /// <summary>
        /// Splits the ids the same way as SetStatementsReconciliated: blank Item2 for top-level
        /// statements, and details grouped under their parent.
        /// </summary>
        private void SetStatementsRemoved(Tuple<string, string>[] transactionIds)
        {
            var statementsToUpdate = transactionIds.Where(ids => string.IsNullOrWhiteSpace(ids.Item2)).Select(ids => ids.Item1).ToArray();
            var details = transactionIds.Where(ids => !string.IsNullOrWhiteSpace(ids.Item2)).GroupBy(ids => ids.Item2).Select(group => new Tuple<string, IEnumerable<string>>(group.Key, group.Select(item => item.Item1))).ToArray();

            if (statementsToUpdate.Count() > 0)
            {
                // Top-level statements are marked Removed whatever their details contain.
                this.Collection.UpdateElements("Identification", statementsToUpdate, new
                {
                    Status = TransactionStatus.Removed,
                });
            }

            if (details.Count() > 0)
            {
                this.Collection.UpdateElements("Identification", details.Select(detail => detail.Item1).ToArray(), doc =>
                {
                    var trDetails = details.Single(d => d.Item1 == doc["Identification"].AsString).Item2;

                    var detailsDocs = doc["Details"].AsArray ?? new BsonArray();

                    var updatedDetailsDoc = detailsDocs.Select(detailDoc =>
                    {
                        if (trDetails.Contains(detailDoc.AsDocument["Identification"].AsString))
                        {
                            return detailDoc.AsDocument.Update(new { Status = TransactionStatus.Removed });
                        }

                        return detailDoc;
                    }).ToList();

                    var docWithUpdatedDetails = doc.Update("Details", new BsonArray(updatedDetailsDoc));

                    // This rule is stricter than the reconciliation rule: the parent becomes
                    // Removed only when every detail is Removed. Example: d1 Removed and d2
                    // Reconciliated leaves the parent's status alone. A parent with no details is
                    // marked Removed, because All is true on an empty array.
                    if (updatedDetailsDoc.All(detailDoc => detailDoc.AsDocument["Status"].AsString == TransactionStatus.Removed.ToString()))
                    {
                        return docWithUpdatedDetails.Update("Status", new BsonValue(TransactionStatus.Removed.ToString()));
                    }

                    return docWithUpdatedDetails;
                });
            }
        }

        /// <summary>
        /// Reopens the given statements and details, and returns one (id, template id, booking
        /// date) tuple for each of them. The list is filled inside the UpdateElements callbacks, so
        /// it holds only transactions whose documents were found and visited.
        /// </summary>
        private IEnumerable<Tuple<string, string, DateTime>> SetStatementsPending(Tuple<string, string>[] transactionIds)
        {
            List<Tuple<string, string, DateTime>> transactionsWithTemplateIdAndDate = new List<Tuple<string, string, DateTime>>();

            var statementsToUpdate = transactionIds.Where(ids => string.IsNullOrWhiteSpace(ids.Item2)).Select(ids => ids.Item1).ToArray();
            var details = transactionIds.Where(ids => !string.IsNullOrWhiteSpace(ids.Item2)).GroupBy(ids => ids.Item2).Select(group => new Tuple<string, IEnumerable<string>>(group.Key, group.Select(item => item.Item1))).ToArray();

            if (statementsToUpdate.Count() > 0)
            {
                this.Collection.UpdateElements("Identification", statementsToUpdate, doc =>
                {
                    // The parent's template id and booking date are read before Status changes.
                    // AsString and AsDateTime expect these fields to hold a string and a date.
                    transactionsWithTemplateIdAndDate.Add(new Tuple<string, string, DateTime>(doc["Identification"].AsString, doc["TemplateIdentification"].AsString, doc["BookingDate"].AsDateTime));
                    return doc.Update("Status", new BsonValue(TransactionStatus.Pending.ToString()));
                });
            }

            if (details.Count() > 0)
            {
                this.Collection.UpdateElements("Identification", details.Select(detail => detail.Item1).ToArray(), doc =>
                {
                    var trDetails = details.Single(d => d.Item1 == doc["Identification"].AsString).Item2;

                    var detailsDocs = doc["Details"].AsArray ?? new BsonArray();

                    var updatedDetailsDoc = detailsDocs.Select(detailDoc =>
                    {
                        if (trDetails.Contains(detailDoc.AsDocument["Identification"].AsString))
                        {
                            // A detail's tuple uses the detail's own id together with its parent's
                            // TemplateIdentification and BookingDate, since only the parent's
                            // fields are read here.
                            transactionsWithTemplateIdAndDate.Add(new Tuple<string, string, DateTime>(detailDoc.AsDocument["Identification"].AsString, doc["TemplateIdentification"].AsString, doc["BookingDate"].AsDateTime));
                            return detailDoc.AsDocument.Update(new { Status = TransactionStatus.Pending });
                        }

                        return detailDoc;
                    }).ToList();

                    var docWithUpdatedDetails = doc.Update("Details", new BsonArray(updatedDetailsDoc));
                    // The parent is set to Pending whenever it is in the list, even if none of its
                    // details matched or some of them stay Reconciliated or Removed.
                    return docWithUpdatedDetails.Update("Status", new BsonValue(TransactionStatus.Pending.ToString()));
                });
            }

            return transactionsWithTemplateIdAndDate;
        }

        /// <summary>
        /// Builds the models to hand to the CRB. Top-level statements are loaded with their full
        /// Details. For each parent, the document is loaded again and its details are narrowed to
        /// the listed ids.
        /// </summary>
        private void ReconciliateCrbTransactions(Tuple<string, string>[] transactionIds)
        {
            var factory = InterfaceProvider.Provide<IStatementTransactionFactory>();

            var statementsToImport = transactionIds.Where(ids => string.IsNullOrWhiteSpace(ids.Item2)).Select(ids => ids.Item1).ToArray();
            var details = transactionIds.Where(ids => !string.IsNullOrWhiteSpace(ids.Item2)).GroupBy(ids => ids.Item2).Select(group => new Tuple<string, IEnumerable<string>>(group.Key, group.Select(item => item.Item1))).ToArray();

            var sr = this.Collection.Find(Query.In("Identification", statementsToImport.Select(id => new BsonValue(id)).ToArray())).ToList(json => factory.CreateFromJson(json));
            var empBase = details.Select(detail =>
            {
                // FindOne returns the parent document, and ToString turns it into the JSON the
                // factory reads. The WithDetails result keeps only the details whose id appears in
                // this parent's group.
                var statement = factory.CreateFromJson(this.Collection.FindOne(Query.EQ("Identification", new BsonValue(detail.Item1))).ToString());

                return statement.WithDetails(statement.Details.Where(dtl => detail.Item2.Contains(dtl.Identification)));
            }).ToList();

            // Top-level statements come first in the sequence passed on, followed by the narrowed
            // parents in the order of their groups.
            this.CrbManager.ReconciliateStatements(sr.Concat(empBase));
        }

        /// <summary>
        /// Top-level ids are deleted as whole documents. Listed details are cut out of their
        /// parent's Details array instead.
        /// </summary>
        private void DeleteStatements(Tuple<string, string>[] transactionIds)
        {
            var transactionsToDelete = transactionIds.Where(ids => string.IsNullOrWhiteSpace(ids.Item2)).Select(ids => ids.Item1).ToArray();
            var details = transactionIds.Where(ids => !string.IsNullOrWhiteSpace(ids.Item2)).GroupBy(ids => ids.Item2).Select(group => new Tuple<string, IEnumerable<string>>(group.Key, group.Select(item => item.Item1))).ToArray();

            if (transactionsToDelete.Count() > 0)
            {
                this.Collection.DeleteElements("Identification", transactionsToDelete);
            }

            if (details.Count() > 0)
            {
                var statementsToDelete = new List<string>();

                this.Collection.UpdateElements("Identification", details.Select(detail => detail.Item1).ToArray(), doc =>
                {
                    var trDetails = details.Single(d => d.Item1 == doc["Identification"].AsString).Item2;

                    var detailsDocs = doc["Details"].AsArray ?? new BsonArray();

                    // Keeps only the details that are not listed, so the matching entries
                    // disappear from the stored array rather than being flagged.
                    var updatedDetailsDoc = detailsDocs.Where(detailDoc =>
                    {
                        return !trDetails.Contains(detailDoc.AsDocument["Identification"].AsString);
                    }).ToList();

                    // A parent left with no details is remembered for deletion. Example: B holding
                    // d1 and d2, with pairs (d1,B) and (d2,B), ends with empty Details and is
                    // queued.
                    if (!updatedDetailsDoc.Any())
                    {
                        statementsToDelete.Add(doc["Identification"].AsString);
                    }

                    return doc.Update("Details", new BsonArray(updatedDetailsDoc));
                });

                // The emptied parents are deleted only after the update pass has finished, in one
                // call, using the ids collected inside the callbacks.
                if (statementsToDelete.Any())
                {
                    this.Collection.DeleteElements("Identification", statementsToDelete.ToArray());
                }
            }
        }

        /// <summary>
        /// Each migration pairs an old template id (Item1) with the template that replaces it.
        /// Every statement whose TemplateIdentification equals the old id is matched.
        /// </summary>
        private void UpdateStatementsTemplateIdentification(Tuple<string, IAccountingPlanTemplate>[] migrations)
        {
            foreach (var migration in migrations)
            {
                this.Collection.UpdateElements("TemplateIdentification", new[] { migration.Item1 }, doc =>
                {
                    var detailsDocs = doc["Details"].AsArray ?? new BsonArray();

                    var updatedDetailsDoc = detailsDocs.Select(detailDoc =>
                    {
                        // Every detail of a matched statement gets the new template id, whatever
                        // template id it held before.
                        return detailDoc.AsDocument.Update(new { TemplateIdentification = migration.Item2.Identification });
                    }).ToList();

                    var docWithUpdatedDetails = doc.Update("Details", new BsonArray(updatedDetailsDoc));

                    // The statement's own TemplateIdentification is switched last, after its
                    // Details array has been rewritten.
                    return docWithUpdatedDetails.Update("TemplateIdentification", new BsonValue(migration.Item2.Identification));
                });
            }
        }
    }
}
