/*
 * Projects account domain events into two LiteDB tables, one for IBAN accounts and one for BVR
 * accounts. Load prepares both tables, and then OnEvent sends each event to Insert, Modify,
 * Validate or Delete according to its Type string. Insert and Modify both go through Set, which
 * writes the shared account fields and then the fields specific to the account kind, so a new row
 * and a modified row have the same shape. Every write is followed by a change-feed call for the
 * table it touched, so readers are notified only after the row is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Views.Implementation.Utils;
using LiteDB;

namespace Quanotra.Banking.Views.Implementation.Views
{
    /// <summary>
    /// Keeps the bank accounts in "IbanAccounts" and "BvrAccounts", one row per account keyed by
    /// Identification; the payments view reads Title and Party from "IbanAccounts".
    /// </summary>
    internal class AccountsAggregate : Aggregate
    {
        public AccountsAggregate(AggregateContext context)
            : base(context) { }

        /// <summary>
        /// Subscribing prepares both tables at once. On success it sends the single progress value
        /// 1.0 and completes; if preparation throws, the exception goes to OnError instead of
        /// escaping to the subscriber.
        /// </summary>
        public override IObservable<double> Load()
        {
            return Observable.Create<double>(observer =>
            {
                try
                {
                    this.TryCreateTable("IbanAccounts", "Identification", "Iban");
                    this.TryCreateTable("BvrAccounts", "Identification", "BvrNumber", "IbanAccountId");

                    observer.OnNext(1.0);
                    observer.OnCompleted();
                }
                catch (Exception ex)
                {
                    observer.OnError(ex);
                }

                // Nothing runs after the method returns, so there is nothing to cancel on
                // unsubscribe.
                return Disposable.Empty;
            });
        }

        public override void OnEvent(string evtId, IDomainEvent evt)
        {
            // The switch uses the Type string, not the runtime type, so each case's cast depends
            // on Type matching the interface. Types that are not listed fall through and are
            // ignored.
            switch (evt.Type)
            {
                case "IbanAccountCreated":
                    var iban = (evt as IIbanAccountCreated).Account;
                    // Iban is set only here. The modification document below leaves it out, so a
                    // modified row keeps the Iban written at creation.
                    this.Insert("IbanAccounts", iban, new BsonDocument
                    {
                        ["Iban"] = iban.Iban,
                        ["Currency"] = iban.Currency,
                        ["OwnerName"] = iban.OwnerName,
                        ["OwnerAddress"] = iban.OwnerAddress.Print(),
                        ["EBankingUrl"] = iban.EBankingUrl,
                        ["DownloadsPath"] = iban.DownloadsPath,
                    });
                    break;

                case "IbanAccountModified":
                    var ibanModified = evt as IIbanAccountModified;
                    this.Modify("IbanAccounts", ibanModified.AccountId, ibanModified.Title, ibanModified.Description, ibanModified.BankBranch,
                        ibanModified.Party, ibanModified.ImportPath, ibanModified.AccountingPlans, ibanModified.DefaultAccountingPlan, ibanModified.Report,
                        new BsonDocument
                        {
                            ["Currency"] = ibanModified.Currency,
                            ["OwnerName"] = ibanModified.OwnerName,
                            ["OwnerAddress"] = ibanModified.OwnerAddress.Print(),
                            ["EBankingUrl"] = ibanModified.EBankingUrl,
                            ["DownloadsPath"] = ibanModified.DownloadsPath,
                        });
                    break;

                case "IbanAccountValidated":
                    this.Validate("IbanAccounts", (evt as IIbanAccountValidated).AccountId, (evt as IIbanAccountValidated).Report);
                    break;

                case "IbanAccountDeleted":
                    this.Delete("IbanAccounts", (evt as IIbanAccountDeleted).AccountId);
                    break;

                case "BvrAccountCreated":
                    var bvr = (evt as IBvrAccountCreated).Account;
                    // IbanAccountId is stored as a Guid string, the same form as Identification,
                    // so a BVR row can be matched to its IBAN row by comparing strings. BvrNumber
                    // and IbanAccountId are written only at creation.
                    this.Insert("BvrAccounts", bvr, new BsonDocument
                    {
                        ["BvrNumber"] = bvr.BvrNumber,
                        ["QrIban"] = bvr.QrIban,
                        ["IbanAccountId"] = bvr.IbanAccountId.ToString(),
                        ["CresusFilePrefix"] = bvr.CresusFilePrefix,
                        ["ReferenceFormat"] = bvr.ReferenceFormat.Print(),
                        ["BeneficiaryName"] = bvr.BeneficiaryName,
                        ["BeneficiaryAddress"] = bvr.BeneficiaryAddress.Print(),
                    });
                    break;

                case "BvrAccountModified":
                    var bvrModified = evt as IBvrAccountModified;
                    this.Modify("BvrAccounts", bvrModified.AccountId, bvrModified.Title, bvrModified.Description, bvrModified.BankBranch,
                        bvrModified.Party, bvrModified.ImportPath, bvrModified.AccountingPlans, bvrModified.DefaultAccountingPlan, bvrModified.Report,
                        new BsonDocument
                        {
                            ["QrIban"] = bvrModified.QrIban,
                            ["CresusFilePrefix"] = bvrModified.CresusFilePrefix,
                            ["ReferenceFormat"] = bvrModified.ReferenceFormat.Print(),
                            ["BeneficiaryName"] = bvrModified.BeneficiaryName,
                            ["BeneficiaryAddress"] = bvrModified.BeneficiaryAddress.Print(),
                        });
                    break;

                case "BvrAccountValidated":
                    this.Validate("BvrAccounts", (evt as IBvrAccountValidated).AccountId, (evt as IBvrAccountValidated).Report);
                    break;

                case "BvrAccountDeleted":
                    this.Delete("BvrAccounts", (evt as IBvrAccountDeleted).AccountId);
                    break;
            }
        }

        /// <summary>
        /// Builds the identifying fields that only creation writes, then lets Set add the shared
        /// and kind-specific fields. The Identification string is the key that Modify, Validate and
        /// Delete use later.
        /// </summary>
        private void Insert(string table, IBankAccount account, BsonDocument fields)
        {
            var doc = new BsonDocument
            {
                ["Identification"] = account.Identification.ToString(),
                ["Type"] = account.Type.ToString(),
                ["BankId"] = account.BankId?.ToString(),
            };
            // Set fills the shared fields first and the kind-specific ones last. If a key appeared
            // in both, the value from fields would win.
            this.Table(table).Insert(this.Set(doc, account.Title, account.Description, account.BankBranch, account.Party, account.ImportPath,
                account.AccountingPlans, account.DefaultAccountingPlan, account.Validation, fields));
            // The feed is called after the insert, so a listener that reads the table sees the new
            // row.
            this.Context.ChangeFeeds.Feed(table);
        }

        /// <summary>
        /// A modification event carries the whole account, so every field is replaced.
        /// </summary>
        private void Modify(string table, Guid accountId, string title, string description, Model.Payment.IFinancialInstitution bankBranch,
            Model.Payment.IParty party, string importPath, IEnumerable<IAccountingPlan> plans, IAccountingPlan defaultPlan,
            Model.Validation.IValidationReport report, BsonDocument fields)
        {
            // Set runs as the update callback on the row whose Identification equals the Guid's
            // string form. Keys that Set does not write, such as Iban or BankId, keep their stored
            // values.
            this.Table(table).UpdateElement("Identification", accountId.ToString(),
                doc => this.Set(doc, title, description, bankBranch, party, importPath, plans, defaultPlan, report, fields));
            this.Context.ChangeFeeds.Feed(table);
        }

        /// <summary>
        /// Mutates the document it is given and returns that same document. This lets it fill a new
        /// document for Insert and act as the update callback for Modify.
        /// </summary>
        private BsonDocument Set(BsonDocument doc, string title, string description, Model.Payment.IFinancialInstitution bankBranch,
            Model.Payment.IParty party, string importPath, IEnumerable<IAccountingPlan> plans, IAccountingPlan defaultPlan,
            Model.Validation.IValidationReport report, BsonDocument fields)
        {
            doc["Title"] = title;
            doc["Description"] = description;
            doc["BankBranch"] = bankBranch.Print();
            doc["Party"] = party.Print();
            doc["ImportPath"] = importPath;
            // A null plan list is stored as an empty array. A plan whose Print gives null becomes
            // a BSON null, so the array keeps one entry per plan: two plans, one printing null,
            // store [printed, null].
            doc["AccountingPlans"] = new BsonArray((plans ?? Enumerable.Empty<IAccountingPlan>()).Select(plan => plan.Print() ?? BsonValue.Null));
            doc["DefaultAccountingPlan"] = defaultPlan.Print() ?? BsonValue.Null;
            doc["Validation"] = report.Print();
            // The type-specific fields are copied last, so they override any shared key with the
            // same name.
            foreach (var field in fields)
            {
                doc[field.Key] = field.Value;
            }
            return doc;
        }

        /// <summary>
        /// Only Validation is replaced; every other stored field of the row is left unchanged.
        /// </summary>
        private void Validate(string table, Guid accountId, Model.Validation.IValidationReport report)
        {
            this.Table(table).UpdateElement("Identification", accountId.ToString(), doc => { doc["Validation"] = report.Print(); return doc; });
            this.Context.ChangeFeeds.Feed(table);
        }

        /// <summary>
        /// The table's feed is called even though the row is gone, so listeners also learn about
        /// deletions.
        /// </summary>
        private void Delete(string table, Guid accountId)
        {
            this.Table(table).DeleteElement("Identification", accountId.ToString());
            this.Context.ChangeFeeds.Feed(table);
        }
    }
}
