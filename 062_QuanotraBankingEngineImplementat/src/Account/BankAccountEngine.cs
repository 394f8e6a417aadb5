/*
 * Keeps a LiteDB collection of IBAN and BVR bank accounts up to date from domain events, and
 * offers commands and queries over it. Commands check their input, look for duplicates or blocking
 * links, and then call EmitEvent instead of writing documents themselves. OnEvent receives the
 * account events and inserts, updates or deletes the matching document. Queries read the
 * collection and rebuild account objects through IBankAccountFactory. Duplicate and existence
 * checks see the collection only as it is when they run.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using LiteDB;

using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

using Quanotra.Banking.Engine.Exceptions;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Payment;

using Quanotra.Banking.EventStore.Events;

using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;

using Quanotra.Banking.Storage.Database;

using Quanotra.Banking.Engine.Implementation.Utils;

using Quanotra.Banking.Engine;

using System.Globalization;

namespace Quanotra.Banking.Engine.Implementation.Account
{
    class BankAccountEngine : Engine, IBankAccountEngine
    {
        /// <summary>
        /// The two strings go to the base Engine; the queries below read "Identification" as each
        /// document's account id.
        /// </summary>
        public BankAccountEngine(IEngineProvider engineProvider, EngineContext context)
        	: base(engineProvider, context, "BankAccounts", "Identification")
        {
        }

        /// <summary>
        /// Nothing owned by this class needs releasing.
        /// </summary>
        public override void Dispose()
        {
        }
        
        /// <summary>
        /// Dispatches on the event's Type string. A type without a case here falls through the
        /// switch and changes nothing.
        /// </summary>
        public override void OnEvent(string evtId, IDomainEvent evt)
        {
            switch (evt.Type)
            {
                case "IbanAccountCreated":
                    // A creation event inserts the whole account object it carries as a new
                    // document.
                    this.InsertElements((evt as IIbanAccountCreated).Account);
                    break;

                case "BvrAccountCreated":
                    this.InsertElements((evt as IBvrAccountCreated).Account);
                    break;

                case "IbanAccountModified":
                    {
                        var ev = evt as IIbanAccountModified;
                        
                        // The anonymous object groups the event's values into the shape given to
                        // UpdateElement: the order-generation flags go under GenerationOptions and
                        // IgnoreReconciliation under AccountingOptions. The document is found by
                        // ev.AccountId.
                        this.UpdateElement(
                            new
                            {
                                ev.Title,
                                ev.Description,
                                ev.BankBranch,
                                ev.Currency,
                                ev.Party,
                                ev.OwnerName,
                                ev.OwnerAddress,
                                ev.ImportPath,
                                GenerationOptions = new
                                {
                                    IsSalary = ev.IsSalary,
                                    BatchBooking = ev.BatchBooking,
                                    AdviceMode = ev.AdviceMode,
                                    IsoSpecifications = ev.IsoSpecifications,
                                    ChargeBearer = ev.ChargeBearer,
                                    LoadedFromLegacyConfig = ev.LoadedFromLegacyConfig,
                                    ExportPath = ev.ExportPath,
                                    ExecutionStatusStrategy = ev.ExecutionStatusStrategy
                                },
                                AccountingOptions = new
                                {
                                    IgnoreReconciliation = ev.IgnoreReconciliation
                                },
                                AccountingPlans = ev.AccountingPlans,
                                DefaultAccountingPlan = ev.DefaultAccountingPlan,
                                EBankingUrl = ev.EBankingUrl,
                                DownloadsPath = ev.DownloadsPath,
                                ev.Report
                            },
                            ev.AccountId);
                    }
                    break;
                    
                case "BvrAccountModified":
                    {
                        var ev = evt as IBvrAccountModified;

                        // Unlike the IBAN case, IbanAccountId and BvrNumber are not part of this
                        // update. ModifyBvrAccount relies on this when it reads both values from
                        // the stored account for its duplicate check.
                        this.UpdateElement(
                            new
                            {
                                ev.Title,
                                ev.Description,
                                ev.QrIban,
                                ev.BankBranch,
                                ev.CresusFilePrefix,
                                ev.ReferenceFormat,
                                ev.Party,
                                ev.BeneficiaryName,
                                ev.BeneficiaryAddress,
                                ev.ImportPath,
                                ev.AccountingPlans,
                                ev.DefaultAccountingPlan,
                                ev.Report
                            },
                            ev.AccountId);
                    }
                    break;

                case "IbanAccountDeleted":
                    // Deletion removes the document by id only; it does no checks of its own,
                    // because DeleteAccount does them before the event is emitted.
                    this.DeleteElement((evt as IIbanAccountDeleted).AccountId);
                    break;

                case "BvrAccountDeleted":
                    this.DeleteElement((evt as IBvrAccountDeleted).AccountId);
                    break;

                case "IbanAccountValidated":
                    // A validation event replaces only the stored Report and leaves every other
                    // field as it was.
                    this.UpdateElement(new { (evt as IIbanAccountValidated).Report }, (evt as IIbanAccountValidated).AccountId);
                    break;

                case "BvrAccountValidated":
                    this.UpdateElement(new { (evt as IBvrAccountValidated).Report }, (evt as IBvrAccountValidated).AccountId);
                    break;
            }
        }

        #region API

        /// <summary>
        /// Branches on the account's Type. A type that is neither Iban nor Bvr emits nothing and
        /// raises no error.
        /// </summary>
        public void CreateAccount(IUserConfig config, IBankAccount account)
        {
            if (account.Type == BankAccountType.Iban)
            {
                var iban = account as IIbanAccount;

                FormatUtils.Instance.CheckIban(iban.Iban);

                var ibanAccount = this.Collection
                    .Find(Query.EQ("Iban", iban.Iban))
                    .ToList();

                // Any single existing document with the same Iban value blocks creation, not only
                // several.
                if (ibanAccount.Count() >= 1)
                {
                    throw new AccountException(string.Format(CultureInfo.InvariantCulture, "Multiple identical bank accounts for iban {0} have been found", iban.Iban), AccountException.Errors.MultipleIdenticalIbanAccounts);
                }

                EmitEvent(config, this.EventFactory.IbanAccountCreated(iban));
            }
            else if (account.Type == BankAccountType.Bvr)
            {
                var bvr = account as IBvrAccount;

                FormatUtils.Instance.CheckBvrNumber(bvr.BvrNumber);

                // A BVR account counts as a duplicate when it has the same BvrNumber,
                // IbanAccountId and QrIban, and either both reference sizes are 16 or the prefixes
                // are equal. For example, existing size 16 with prefix A and new size 16 with
                // prefix B is a duplicate. Existing size 27 with prefix A and new size 16 with
                // prefix A is also a duplicate. Existing size 27 with prefix A and new size 27
                // with prefix B is not. Only BvrNumber is filtered by the database; the other
                // conditions run in memory.
                var bvrAccounts =
                    this.Collection
                        .Find(Query.EQ("BvrNumber", bvr.BvrNumber))
                    .Where(x => x.Field("IbanAccountId").AsGuid == bvr.IbanAccountId)
                    .Where(x => (x.Field("ReferenceNumberSize").AsInt32 == 16 && bvr.ReferenceFormat.ReferenceNumberSize == 16) || x.Field("Prefix").AsString == bvr.ReferenceFormat.Prefix)
                    .Where(x => x.Field("QrIban").AsString == bvr.QrIban);

                // Any() runs the lazy query built above and stops at the first match.
                if (bvrAccounts.Any())
                {
                    throw new AccountException(string.Format(CultureInfo.InvariantCulture, "Multiple identical bank accounts for bvr number {0} have been found", bvr.BvrNumber), AccountException.Errors.MultipleIdenticalBvrAccounts);
                }

                EmitEvent(config, this.EventFactory.BvrAccountCreated(bvr));
            }
        }

        /// <summary>
        /// Emits the modification with no duplicate check. The null-conditional accesses mean that
        /// a null generationOptions or accountingOptions yields null for each value taken from it.
        /// The arguments must stay in the order IbanAccountModified expects; downloadsPath comes
        /// after the generation values, not beside eBankingUrl.
        /// </summary>
        public void ModifyIbanAccount(IUserConfig config, Guid accountId, string title, string description, IFinancialInstitution bankBranch, string currency, IParty party, string ownerName, IAddress ownerAddress, string importPath, IOrderGenerationOptions generationOptions, IAccountingOptions accountingOptions, IEnumerable<IIbanAccountingPlan> accountingPlans, IIbanAccountingPlan defaultAccountingPlan, string eBankingUrl, string downloadsPath, IValidationReport report)
        {
            EmitEvent(
                    config,
                    this.EventFactory.IbanAccountModified(
                        accountId,
                        title,
                        description,
                        bankBranch,
                        currency,
                        party,
                        ownerName,
                        ownerAddress,
                        importPath,
                        generationOptions?.IsSalary,
                        generationOptions?.BatchBooking,
                        generationOptions?.AdviceMode,
                        generationOptions?.IsoSpecifications,
                        generationOptions?.ChargeBearer,
                        generationOptions?.LoadedFromLegacyConfig,
                        generationOptions?.ExportPath,
                        generationOptions?.ExecutionStatusStrategy,
                        downloadsPath,
                        accountingOptions?.IgnoreReconciliation,
                        accountingPlans,
                        defaultAccountingPlan,
                        eBankingUrl,
                        report));
        }

        public void ModifyBvrAccount(IUserConfig config, Guid accountId, string title, string description, string qrIban, IFinancialInstitution bankBranch, string cresusFilePrefix, IBvrReferenceFormat referenceFormat, IParty party, string beneficiaryName, IAddress beneficiaryAddress, string importPath, IEnumerable<IBvrAccountingPlan> accountingPlans, IBvrAccountingPlan defaultAccountingPlan, IValidationReport report)
        {
            // The stored account supplies IbanAccountId and BvrNumber, because this method cannot
            // change either value. The new referenceFormat and qrIban are what get compared
            // against the others.
            var bvrAccount = this.GetAccount(config, accountId) as IBvrAccount;

            // Uses the same duplicate rule as CreateAccount, but loads every BVR account into
            // memory and excludes the account being modified by its Identification. Without that
            // exclusion, an account would always match itself.
            var bvrAccounts =
                this.GetAllBvrAccounts(config)
                    .Where(bvr => bvr.Identification != accountId)
                    .Where(bvr => bvr.IbanAccountId == bvrAccount.IbanAccountId && bvr.BvrNumber == bvrAccount.BvrNumber)
                    .Where(bvr => (bvr.ReferenceFormat.ReferenceNumberSize == 16 && referenceFormat.ReferenceNumberSize == 16) || bvr.ReferenceFormat.Prefix == referenceFormat.Prefix)
                    .Where(bvr => bvr.QrIban == qrIban);

            if (bvrAccounts.Any())
            {
                throw new AccountException(string.Format(CultureInfo.InvariantCulture, "Multiple identical bank accounts for bvr account {0} have been found", title), AccountException.Errors.MultipleIdenticalBvrAccounts);
            }

            EmitEvent(config, this.EventFactory.BvrAccountModified(accountId, title, description, qrIban, bankBranch, cresusFilePrefix, referenceFormat, party, beneficiaryName, beneficiaryAddress, importPath, accountingPlans, defaultAccountingPlan, report));
        }

        /// <summary>
        /// Uses the type the caller supplies rather than loading the account. A type that is
        /// neither Iban nor Bvr emits nothing.
        /// </summary>
        public void ValidateAccount(IUserConfig config, Guid accountId, BankAccountType accountType, IValidationReport report)
        {
            if (accountType == BankAccountType.Iban)
            {
                EmitEvent(config, this.EventFactory.IbanAccountValidated(accountId, report));
            }
            else if (accountType == BankAccountType.Bvr)
            {
                EmitEvent(config, this.EventFactory.BvrAccountValidated(accountId, report));
            }
        }

        /// <summary>
        /// Loads the account to learn its type. An IBAN account can be deleted only when no
        /// unterminated payment and no unarchived order refer to it. A BVR account is deleted with
        /// no link checks.
        /// </summary>
        public void DeleteAccount(IUserConfig config, Guid accountId)
        {
            var account = this.GetAccount(config, accountId);

            if (account.Type == BankAccountType.Iban)
            {
                // The payment and order engines are fetched from the provider at call time, not
                // held as fields.
                var engine = this.EngineProvider.Get<IPaymentEngine>();

                // Payments are checked before orders; an account tied to both reports
                // LinkedToPayment.
                if (engine.UnterminatedPaymentsWithIbanAccountIdExist(config, accountId))
                {
                    throw new AccountException("Could not delete bank account because an unterminated (accepted or released) payment is linked with", AccountException.Errors.LinkedToPayment);
                }
                
                // Reached only when no unterminated payment is linked; the delete is refused with
                // LinkedToOrder if an unarchived order still uses the account.
                var orderEngine = this.EngineProvider.Get<IOrderEngine>();

                if (orderEngine.UnarchivedOrdersWithIbanAccountIdExist(config, accountId))
                {
                    throw new AccountException("Could not delete bank account because an unarchived order is linked with", AccountException.Errors.LinkedToOrder);
                }
                
                EmitEvent(config, this.EventFactory.IbanAccountDeleted(accountId));
            }
            else if (account.Type == BankAccountType.Bvr)
            {
                EmitEvent(config, this.EventFactory.BvrAccountDeleted(accountId));
            }
        }

        /// <summary>
        /// Returns every document, IBAN and BVR alike, each built by the factory.
        /// </summary>
        public IEnumerable<IBankAccount> GetAllAccounts(IUserConfig config)
        {
            var accountFactory = InterfaceProvider.Provide<IBankAccountFactory>();

            try
            {
                // The list is built inside the try. A failure to read or convert any document is
                // therefore wrapped in EngineOperationException here rather than raised later
                // while the caller enumerates.
                return this.Collection.FindAll()
                    .ToList(json => accountFactory.CreateFromJson(json));
            }
            catch (Exception e)
            {
                throw new EngineOperationException(String.Format(CultureInfo.InvariantCulture, "Could not get all Iban accounts"), e);
            }
        }

        public IEnumerable<IIbanAccount> GetAllIbanAccounts(IUserConfig config)
        {
            var accountFactory = InterfaceProvider.Provide<IBankAccountFactory>();

            try
            {
                // Selects documents by the stored Type string and casts each factory result to
                // IIbanAccount.
                return this.Collection
                    .Find(Query.EQ("Type", "Iban"))
                    .ToList(json => (IIbanAccount) accountFactory.CreateFromJson(json));
            }
            catch (Exception e)
            {
                throw new EngineOperationException(String.Format(CultureInfo.InvariantCulture, "Could not get all Iban accounts"), e);
            }
        }

        public IEnumerable<IBvrAccount> GetAllBvrAccounts(IUserConfig config)
        {
            var accountFactory = InterfaceProvider.Provide<IBankAccountFactory>();

            try
            {
                // Same pattern as the IBAN query, but for documents whose Type is "Bvr".
                return this.Collection
                    .Find(Query.EQ("Type", "Bvr"))
                    .ToList(json => (IBvrAccount) accountFactory.CreateFromJson(json));
            }
            catch (Exception e)
            {
                throw new EngineOperationException(String.Format(CultureInfo.InvariantCulture, "Could not get all Bvr accounts"), e);
            }
        }

        /// <summary>
        /// Has no try/catch, so errors from GetElement or the factory reach the caller unwrapped.
        /// </summary>
        public IBankAccount GetAccount(IUserConfig config, Guid accountId)
        {
            var accountFactory = InterfaceProvider.Provide<IBankAccountFactory>();

            var account = this.GetElement(accountId);
            return accountFactory.CreateFromJson(account);
        }

        /// <summary>
        /// Delegates to the base class's id lookup without building an account object.
        /// </summary>
        public bool AccountExists(IUserConfig config, Guid accountId)
        {
            return this.ElementExists(accountId);
        }

        public Guid? GetAccountIdFromIban(IUserConfig config, string iban)
        {
            // The IBAN is canonicalized before the exact-match lookup, so differently formatted
            // inputs of the same IBAN find the same document.
            string canonicalizedIban = FormatUtils.Instance.CanonicalizeIban(iban);
            try
            {
                var accountIds = this.Collection
                    .Find(Query.EQ("Iban", canonicalizedIban))
                    .Select(doc => doc["Identification"].AsGuid)
                    .ToList();

                // Returns an id only when exactly one document matches. Zero matches and two or
                // more matches both give null, so a caller cannot tell "not found" from
                // "ambiguous".
                if (accountIds.Count() == 1)
                {
                    return accountIds.Single();
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exceptions.EngineOperationException(string.Format(CultureInfo.InvariantCulture, "Could not get account id from iban"), ex);
            }
        }

        /// <summary>
        /// Both inputs are canonicalized before the query is chosen, and blankness is judged on the
        /// canonical forms.
        /// </summary>
        public IEnumerable<IBvrAccount> GetBvrAccountsFromBvrNumberOrQrIban(IUserConfig config, string bvrNumber, string qrIban)
        {
            var accountFactory = InterfaceProvider.Provide<IBankAccountFactory>();

            string canonicalizedBvrNumber = FormatUtils.Instance.CanonicalizeBvrNumber(bvrNumber);
            string canonicalizedQrIban = FormatUtils.Instance.CanonicalizeIban(qrIban);

            try
            {
                BsonExpression query = null;

                // With both values present, an account matching either the BVR number or the
                // QR-IBAN is returned.
                if (!string.IsNullOrWhiteSpace(canonicalizedBvrNumber) && !string.IsNullOrWhiteSpace(canonicalizedQrIban))
                {
                    query = Query.Or(Query.EQ("BvrNumber", canonicalizedBvrNumber), Query.EQ("QrIban", canonicalizedQrIban));
                }
                else if (!string.IsNullOrWhiteSpace(canonicalizedBvrNumber) && string.IsNullOrWhiteSpace(canonicalizedQrIban))
                {
                    query = Query.EQ("BvrNumber", canonicalizedBvrNumber);
                }
                else if (string.IsNullOrWhiteSpace(canonicalizedBvrNumber) && !string.IsNullOrWhiteSpace(canonicalizedQrIban))
                {
                    query = Query.EQ("QrIban", canonicalizedQrIban);
                }
                else
                {
                    // This exception is caught by the method's own catch below and rethrown as
                    // EngineOperationException, together with the caller's original arguments.
                    throw new Exception("Bvr number and qr iban are null");
                }

                return this.Collection
                    .Find(query)
                    .ToList(json => (IBvrAccount) accountFactory.CreateFromJson(json));
            }
            catch (Exception ex)
            {
                throw new Exceptions.EngineOperationException(string.Format(CultureInfo.InvariantCulture, "Could not get bvrs accounts ids from bvr number {0} or qr iban {1}", bvrNumber, qrIban), ex);
            }
        }

        public IEnumerable<Guid> GetIbanAccountsFromBvrNumber(IUserConfig config, string bvrNumber)
        {
            // Distinct collapses several BVR accounts attached to the same IBAN account into one
            // id.
            return this.GetBvrAccountsFromBvrNumberOrQrIban(config, bvrNumber, null).Select(bvrAccount => bvrAccount.IbanAccountId).Distinct().ToList();
        }

        public IEnumerable<Guid> GetBvrAccountsWithIbanId(IUserConfig config, Guid ibanAccountId)
        {
            try
            {
                // Returns the ids of all BVR documents attached to the given IBAN account, or an
                // empty list when none are.
                return this.Collection.Find(Query.EQ("IbanAccountId", ibanAccountId))
                    .Select(doc => doc["Identification"].AsGuid)
                    .ToList();
            }
            catch (Exception ex)
            {
                throw new Exceptions.EngineOperationException(string.Format(CultureInfo.InvariantCulture, "Could not get bvr accounts"), ex);
            }
        }
        
        public bool AccountsWithBankIdExist(IUserConfig config, Guid bankId)
        {
            // True as soon as any account document has the given BankId.
            return this.FilteredElementsExist(Query.EQ("BankId", bankId));
        }
        #endregion
    }
}
