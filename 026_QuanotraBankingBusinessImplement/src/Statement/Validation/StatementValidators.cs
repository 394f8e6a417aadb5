/*
 * Validates bank statement transactions and their details against the IBAN and BVR accounts and
 * the accounting plan template chosen for them, returning one combined validation report per item.
 * The public Validate extensions resolve the template from the IBAN plan, then run field checks
 * under child names of "Transaction": assets account, transit account, BVR number, dates, amount,
 * reference number (details only) and accounting label. Each private check returns its first
 * finding as a single error or warning, or an empty report. Template account lookups go through
 * one shared ValidateAccount routine, which receives the unknown-account code and the currency
 * rule as delegates.
 */
using Quanotra.Banking.Business.Implementation.Account.Validation;
using Quanotra.Banking.Business.Implementation.Bvr.Validation;
using Quanotra.Banking.Business.Implementation.Validation;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using static Quanotra.Banking.Base.InterfaceProvider;
using AccountValidationErrorCodes = Quanotra.Banking.Business.Implementation.Account.Validation.ValidationErrorCodes;
using AccountValidationWarningCodes = Quanotra.Banking.Business.Implementation.Account.Validation.ValidationWarningCodes;
using CommonValidationErrorCodes = Quanotra.Banking.Business.Payment.Validation.ValidationErrorCodes;
using CommonValidationWarningCodes = Quanotra.Banking.Business.Payment.Validation.ValidationWarningCodes;
using ValidationExtensions = Quanotra.Banking.Business.Implementation.Validation.ValidationExtensions;

namespace Quanotra.Banking.Business.Implementation.Statement.Validation
{
    /// <summary>
    /// Holds no fields. Every method is a static extension that gets its factories through Provide
    /// at call time, so each call works only from its arguments.
    /// </summary>
    static class StatementValidators
    {

        #region transaction

        /// <summary>
        /// Validate a transaction.
        /// </summary>
        /// <param name="transaction">The transaction to check.</param>
        /// <param name="ibanAccount">The Iban account of the provided transaction</param>
        /// <param name="ibanPlan">The Iban accounting plan of the provided Iban account</param>
        /// <param name="bvrAccount">The Bvr account of the provided transaction</param>
        /// <param name="bvrPlan">The Bvr accounting plan of the provided Iban account</param>
        /// <param name="templates">The filter on templates to use.</param>
        /// <returns>The validation report of the details section.</returns>
        public static IValidationReport Validate(this IStatementTransaction transaction, 
                                                 IIbanAccount ibanAccount,
                                                 IIbanAccountingPlan ibanPlan,
                                                 IBvrAccount bvrAccount,
                                                 IBvrAccountingPlan bvrPlan,
                                                 IEnumerable<IAccountingPlanTemplate> templates)
        {
            // Every sub-report is named below this root, for example name.Add("AssetsAccount").
            // The label check receives the root itself and adds its own child name.
            IValidationReportFieldName name = Provide<IValidationReportFieldNameFactory>()
                .Create("Transaction");

            // A transaction is validated unless its accounting info is excluded. The Excluded
            // setting forces validation even when IsExcluded reports true. When it is skipped, an
            // empty report under the same field name is returned, so callers never receive null.
            if (transaction.AccountingInfo.CustomManagement == CustomTransactionManagement.Excluded
                || !transaction.AccountingInfo.IsExcluded())
            {
                // The template is the one whose Identification equals the plan's
                // TemplateIdentification. It stays null when there is no IBAN plan or when no
                // template matches, and then every template-based check below returns an empty
                // report. SingleOrDefault throws if two templates share that identification.
                // Ensure is applied to templates before filtering.
                IAccountingPlanTemplate template = ibanPlan == null
                                                 ? null
                                                 : templates
                                                    .Ensure()
                                                    .SingleOrDefault(_template => ibanPlan.TemplateIdentification == _template.Identification);

                // All checks are evaluated as arguments, so every one of them runs and their
                // results are merged, even when an earlier one has already found an error. The
                // booking date passes true and yields errors, while the value date passes false
                // and yields warnings. The transaction label check gets a null communication, so a
                // Communication text type always falls through to AdditionalInformation.
                return Provide<IValidationReportFactory>().Create
                (
                    transaction.ValidateAssetsAccount(ibanAccount, ibanPlan, template, name.Add("AssetsAccount")),
                    transaction.ValidateTransitAccount(ibanAccount, ibanPlan, bvrAccount, bvrPlan, template, name.Add("TransitAccount")),
                    transaction.ValidateBvrNumber(ibanAccount, bvrAccount, name.Add("BvrNumber")),
                    transaction.BookingDate.Validate(ibanAccount?.AccountingPlans, templates, name.Add("BookingDate"), true),
                    transaction.ValueDate.Validate(ibanAccount?.AccountingPlans, templates, name.Add("ValueDate"), false),
                    transaction.TotalAmount.Validate(template, name.Add("Amount")),
                    transaction.AccountingInfo.ValidateLabels(null,
                                                              transaction.AdditionalInformation,
                                                              name)
                );
            }
            else
            {
                return ValidationExtensions.Empty(name);
            }
        }

        #endregion

        #region transaction detail

        /// <summary>
        /// Validate a transaction detail.
        /// </summary>
        /// <param name="detail">The detail to check.</param>
        /// <param name="transactionIban">The Iban of the metadata</param>
        /// <param name="ibanAccount">The Iban account of the provided transaction detail</param>
        /// <param name="ibanPlan">The Iban accounting plan of the provided Iban account</param>
        /// <param name="bvrAccount">The Bvr account of the provided transaction detail</param>
        /// <param name="bvrPlan">The Bvr accounting plan of the provided Iban account</param>
        /// <param name="bookingDate">The booking date of the detail</param>
        /// <param name="valueDate">The value date of the detail</param>
        /// <param name="templates">The filter on templates to use.</param>
        /// <returns>The validation report of the details section.</returns>
        public static IValidationReport Validate(this IStatementTransactionDetail detail,
                                                 string transactionIban,
                                                 IIbanAccount ibanAccount,
                                                 IIbanAccountingPlan ibanPlan,
                                                 IBvrAccount bvrAccount,
                                                 IBvrAccountingPlan bvrPlan,
                                                 DateTime? bookingDate,
                                                 DateTime? valueDate,
                                                 IEnumerable<IAccountingPlanTemplate> templates)
        {
            // Uses the same root name as the transaction validator, so findings on a detail are
            // also reported under "Transaction".
            IValidationReportFieldName name = Provide<IValidationReportFieldNameFactory>()
                .Create("Transaction");

            // Applies the same exclusion rule as for a whole transaction. A skipped detail gets an
            // empty report under the root name rather than null.
            if (detail.AccountingInfo.CustomManagement == CustomTransactionManagement.Excluded
                || !detail.AccountingInfo.IsExcluded())
            {
                // Resolved exactly as for a transaction. A null plan or an unmatched
                // identification leaves template null, which disables the template-based account,
                // currency and amount checks.
                IAccountingPlanTemplate template = ibanPlan == null
                                                 ? null
                                                 : templates
                                                    .Ensure()
                                                    .SingleOrDefault(_template => ibanPlan.TemplateIdentification == _template.Identification);

                // Compared with a transaction, a detail adds the reference-number check against
                // the BVR account and passes the remittance communication into the label check.
                // The dates come from the caller rather than from the detail, and IBAN-keyed
                // messages use transactionIban.
                return Provide<IValidationReportFactory>().Create
                (

                    detail.ValidateAssetsAccount(transactionIban, ibanAccount, ibanPlan, template, name.Add("AssetsAccount")),
                    detail.ValidateTransitAccount(transactionIban, ibanAccount, ibanPlan, bvrAccount, bvrPlan, template, name.Add("TransitAccount")),
                    detail.ValidateBvrNumber(ibanAccount, bvrAccount, name.Add("BvrNumber")),
                    bookingDate.Validate(ibanAccount?.AccountingPlans, templates, name.Add("BookingDate"), true),
                    valueDate.Validate(ibanAccount?.AccountingPlans, templates, name.Add("ValueDate"), false),
                    detail.Amount.Validate(template, name.Add("Amount")),
                    detail.RemittanceInformation.ValidateReferenceNumber(bvrAccount, name.Add("ReferenceNumber")),
                    detail.AccountingInfo.ValidateLabels(detail.RemittanceInformation?.Communication,
                                                         detail.AdditionalInformation,
                                                         name)
                );
            }
            else
            {
                return ValidationExtensions.Empty(name);
            }
        }
        #endregion

        /// <summary>
        /// Warns only for an issued credit that has no BVR account. The warning carries the BVR
        /// number, or the QR-IBAN when EnsureNull yields null for the BVR number. Every other case
        /// returns an empty report. In the same situation, the transit check can also raise
        /// MissingBvrAccount as an error when no transit account is set.
        /// </summary>
        static IValidationReport ValidateBvrNumber(this IStatementTransaction transaction, IIbanAccount ibanAccount, IBvrAccount bvrAccount, IValidationReportFieldName name)
        {
            if (transaction.Type == TransactionType.IssuedCredit && bvrAccount is null)
            {
                return name.WithWarning(AccountValidationWarningCodes.MissingBvrAccount, transaction.BvrNumber.EnsureNull() ?? transaction.QrIban);
            }
            else
            {
                return ValidationExtensions.Empty(name);
            }
        }

        /// <summary>
        /// Detail counterpart of the check above, with the same rule and the same fallback from BVR
        /// number to QR-IBAN.
        /// </summary>
        static IValidationReport ValidateBvrNumber(this IStatementTransactionDetail detail, IIbanAccount ibanAccount, IBvrAccount bvrAccount, IValidationReportFieldName name)
        {
            if (detail.Type == TransactionType.IssuedCredit && bvrAccount is null)
            {
                return name.WithWarning(AccountValidationWarningCodes.MissingBvrAccount, detail.BvrNumber.EnsureNull() ?? detail.QrIban);
            }
            
            return ValidationExtensions.Empty(name);

        }

        /// <summary>
        /// Checks the assets account in two stages: plan prerequisites first, then a lookup in the
        /// template. Each stage returns at its first finding.
        /// </summary>
        static IValidationReport ValidateAssetsAccount(this IStatementTransaction transaction, IIbanAccount ibanAccount, IIbanAccountingPlan plan, IAccountingPlanTemplate template, IValidationReportFieldName name)
        {
            // A blank custom assets account means the plan-derived account is used. In that case
            // the IBAN account, its plan and the plan's AssetsAccount must all be present, checked
            // in that order, and the first missing one is the only error returned. A custom assets
            // account skips these prerequisites entirely.
            if (string.IsNullOrWhiteSpace(transaction.AccountingInfo.CustomAssetsAccount))
            {
                if (ibanAccount is null)
                {
                    return name.WithError(AccountValidationErrorCodes.MissingIbanAccount, transaction.Iban);
                }

                if (plan is null)
                {
                    return name.WithError(ValidationErrorCodes.MissingAccountingPlan, transaction.Iban);
                }

                if (String.IsNullOrWhiteSpace(transaction.AccountingInfo.AssetsAccount))
                {
                    return name.WithError(ValidationErrorCodes.UndefinedAssetsAccount, transaction.Iban);
                }
            }

            // The custom assets account takes precedence over the plan's one. The chosen number
            // must exist in the template, and if that account declares a currency it must equal
            // the total amount's currency. Example: an EUR account with a CHF total gives
            // CurrencyMissmatchAssetsAccount. A null TotalAmount compares as a null currency and
            // also mismatches.
            if (template is object)
            {
                var assetsAccountNumber = !string.IsNullOrWhiteSpace(transaction.AccountingInfo?.CustomAssetsAccount)
                                        ? transaction.AccountingInfo?.CustomAssetsAccount
                                        : transaction.AccountingInfo?.AssetsAccount;

                return template.ValidateAccount(assetsAccountNumber,
                                                transaction.Type,
                                                transaction.Iban,
                                                transaction.BvrNumber,
                                                transaction.QrIban,
                                                () => ValidationErrorCodes.UnknownAssetsAccount,
                                                matchingAccount =>
                                                {
                                                    if (matchingAccount.Currency != transaction.TotalAmount?.Currency)
                                                    {
                                                        return ValidationErrorCodes.CurrencyMissmatchAssetsAccount;
                                                    }

                                                    return null;
                                                },
                                                name);
            }

            return ValidationExtensions.Empty(name);
        }

        /// <summary>
        /// Detail version of the assets check. It keeps the same order and the same precedence of
        /// the custom account, reports errors keyed to the parent transactionIban, and compares the
        /// currency with the detail's Amount.
        /// </summary>
        static IValidationReport ValidateAssetsAccount(this IStatementTransactionDetail detail, string transactionIban, IIbanAccount ibanAccount, IIbanAccountingPlan plan, IAccountingPlanTemplate template, IValidationReportFieldName name)
        {
            if (string.IsNullOrWhiteSpace(detail.AccountingInfo.CustomAssetsAccount))
            {
                if (ibanAccount is null)
                {
                    return name.WithError(AccountValidationErrorCodes.MissingIbanAccount, transactionIban);
                }

                if (plan is null)
                {
                    return name.WithError(ValidationErrorCodes.MissingAccountingPlan, transactionIban);
                }

                if (String.IsNullOrWhiteSpace(detail.AccountingInfo.AssetsAccount))
                {
                    return name.WithError(ValidationErrorCodes.UndefinedAssetsAccount, transactionIban);
                }
            }

            if (template is object)
            {
                var assetsAccountNumber = !string.IsNullOrWhiteSpace(detail.AccountingInfo?.CustomAssetsAccount)
                                        ? detail.AccountingInfo?.CustomAssetsAccount
                                        : detail.AccountingInfo?.AssetsAccount;

                return template.ValidateAccount(assetsAccountNumber,
                                                detail.Type,
                                                transactionIban,
                                                detail.BvrNumber,
                                                detail.QrIban,
                                                () => ValidationErrorCodes.UnknownAssetsAccount,
                                                matchingAccount =>
                                                {
                                                    if (matchingAccount.Currency != detail.Amount?.Currency)
                                                    {
                                                        return ValidationErrorCodes.CurrencyMissmatchAssetsAccount;
                                                    }

                                                    return null;
                                                },
                                                name);
            }

            return ValidationExtensions.Empty(name);
        }

        /// <summary>
        /// Checks the transit account. As with the assets account, the plan prerequisites apply
        /// only when no custom transit account is set; a custom value goes straight to the template
        /// lookup.
        /// </summary>
        static IValidationReport ValidateTransitAccount(this IStatementTransaction transaction, IIbanAccount ibanAccount, IIbanAccountingPlan ibanPlan, IBvrAccount bvrAccount, IBvrAccountingPlan bvrPlan, IAccountingPlanTemplate template, IValidationReportFieldName name)
        {
            if (string.IsNullOrWhiteSpace(transaction.AccountingInfo.CustomTransitAccount))
            {
                if (ibanAccount is null)
                {
                    return name.WithError(AccountValidationErrorCodes.MissingIbanAccount, transaction.Iban);
                }

                if (ibanPlan is null)
                {
                    return name.WithError(ValidationErrorCodes.MissingAccountingPlan, transaction.Iban);
                }

                // A blank transit account yields a type-specific Undefined error. Types not listed
                // in this switch fall through to the template check, where the blank number
                // produces an empty report.
                if (String.IsNullOrWhiteSpace(transaction.AccountingInfo.TransitAccount))
                {
                    switch (transaction.Type)
                    {
                        case TransactionType.CashWithdrawal:
                        case TransactionType.CashDeposit:
                            return name.WithError(ValidationErrorCodes.UndefinedCashAccount, transaction.Iban);

                        case TransactionType.UnknownDebit:
                            return name.WithError(ValidationErrorCodes.UndefinedUnknownDebitAccount, transaction.Iban);

                        case TransactionType.UnknownCredit:
                            return name.WithError(ValidationErrorCodes.UndefinedUnknownCreditAccount, transaction.Iban);

                        case TransactionType.IssuedDebit:
                            return name.WithError(ValidationErrorCodes.UndefinedIssuedDebitAccount, transaction.Iban);

                        case TransactionType.IssuedSalaryDebit:
                            return name.WithError(ValidationErrorCodes.UndefinedIssuedSalaryDebitAccount, transaction.Iban);

                        case TransactionType.Charges:
                            return name.WithError(ValidationErrorCodes.UndefinedChargesAccount, transaction.Iban);

                        case TransactionType.PositiveInterests:
                            return name.WithError(ValidationErrorCodes.UndefinedPositiveInterestsAccount, transaction.Iban);

                        case TransactionType.NegativeInterests:
                            return name.WithError(ValidationErrorCodes.UndefinedNegativeInterestsAccount, transaction.Iban);

                        // For an issued credit, a missing BVR account or BVR plan is reported
                        // first, keyed to the BVR number or QR-IBAN instead of the IBAN. The
                        // transit account itself is reported as undefined only when both are
                        // present.
                        case TransactionType.IssuedCredit:
                            if (bvrAccount is null)
                            {
                                return name.WithError(AccountValidationErrorCodes.MissingBvrAccount, transaction.BvrNumber.EnsureNull() ?? transaction.QrIban);
                            }

                            if (bvrPlan is null)
                            {
                                return name.WithError(ValidationErrorCodes.MissingAccountingPlan, transaction.BvrNumber.EnsureNull() ?? transaction.QrIban);
                            }

                            return name.WithError(ValidationErrorCodes.UndefinedIssuedCreditsAccount, transaction.BvrNumber.EnsureNull() ?? transaction.QrIban);
                    }
                }
                else if (String.IsNullOrWhiteSpace(transaction.MatchingRule))
                {
                    switch (transaction.Type)
                    {
                        case TransactionType.UnknownDebit:
                            return name.WithWarning(ValidationWarningCodes.IncompleteDebitAccount, transaction.Iban);
                        case TransactionType.UnknownCredit:
                            return name.WithWarning(ValidationWarningCodes.IncompleteCreditAccount, transaction.Iban);
                    }
                }
            }

            // Both effective numbers prefer the custom value over the plan-derived one.
            if (template is object)
            {
                var assetsAccountNumber = !string.IsNullOrWhiteSpace(transaction.AccountingInfo?.CustomAssetsAccount)
                                        ? transaction.AccountingInfo?.CustomAssetsAccount
                                        : transaction.AccountingInfo?.AssetsAccount;

                var transitAccountNumber = !string.IsNullOrWhiteSpace(transaction.AccountingInfo?.CustomTransitAccount)
                                         ? transaction.AccountingInfo?.CustomTransitAccount
                                         : transaction.AccountingInfo?.TransitAccount;

                // The assets account is resolved here only to compare currencies. If its number is
                // blank or absent from the template, matchingAssetsAccount is null and no mismatch
                // against it is reported. SingleOrDefault throws if the template lists the same
                // number twice.
                var matchingAssetsAccount = !string.IsNullOrWhiteSpace(assetsAccountNumber)
                                          ? template.Accounts.SingleOrDefault(_account => _account.Number == assetsAccountNumber)
                                          : null;

                // This flag selects the Custom variant of the unknown-account and
                // currency-mismatch codes, so the error says whether the custom transit account or
                // the plan's transit account failed.
                var isCustomValueUsed = !String.IsNullOrWhiteSpace(transaction.AccountingInfo?.CustomTransitAccount);

                return template.ValidateAccount(transitAccountNumber,
                                                transaction.Type,
                                                transaction.Iban,
                                                transaction.BvrNumber,
                                                transaction.QrIban,
                                                () => GetUnknownAccountErrorCode(transaction.Type, isCustomValueUsed),
                                                matchingAccount =>
                                                {
                                                    // Cash movements need a transit account in the same
                                                    // currency as the assets account. Other types fail
                                                    // only when the transit currency differs from both
                                                    // the template currency and the assets currency.
                                                    // Example with a CHF template and EUR assets: a CHF
                                                    // or EUR transit account passes and a USD one fails.
                                                    // For a cash deposit, a CHF transit account against
                                                    // EUR assets fails.
                                                    if (transaction.Type == TransactionType.CashWithdrawal || transaction.Type == TransactionType.CashDeposit)
                                                    {
                                                        if (matchingAssetsAccount is object && matchingAccount.Currency != matchingAssetsAccount.Currency)
                                                        {
                                                            return GetCurrencyMissmatchAccountErrorCode(transaction.Type, isCustomValueUsed);
                                                        }
                                                    }
                                                    else if (matchingAccount.Currency != template.Currency && matchingAssetsAccount is object && matchingAccount.Currency != matchingAssetsAccount.Currency)
                                                    {
                                                        return GetCurrencyMissmatchAccountErrorCode(transaction.Type, isCustomValueUsed);
                                                    }

                                                    return null;
                                                },
                                                name);
            }

            return ValidationExtensions.Empty(name);
        }


        /// <summary>
        /// Detail version of the transit check, with the same order, type switch and currency
        /// rules. IBAN-keyed messages use transactionIban.
        /// </summary>
        static IValidationReport ValidateTransitAccount(this IStatementTransactionDetail detail, string transactionIban, IIbanAccount ibanAccount, IIbanAccountingPlan ibanPlan, IBvrAccount bvrAccount, IBvrAccountingPlan bvrPlan, IAccountingPlanTemplate template, IValidationReportFieldName name)
        {
            if (string.IsNullOrWhiteSpace(detail.AccountingInfo.CustomTransitAccount))
            {
                if (ibanAccount is null)
                {
                    return name.WithError(AccountValidationErrorCodes.MissingIbanAccount, transactionIban);
                }

                if (ibanPlan is null)
                {
                    return name.WithError(ValidationErrorCodes.MissingAccountingPlan, transactionIban);
                }

                if (String.IsNullOrWhiteSpace(detail.AccountingInfo.TransitAccount))
                {
                    switch (detail.Type)
                    {
                        case TransactionType.CashWithdrawal:
                        case TransactionType.CashDeposit:
                            return name.WithError(ValidationErrorCodes.UndefinedCashAccount, transactionIban);

                        case TransactionType.UnknownDebit:
                            return name.WithError(ValidationErrorCodes.UndefinedUnknownDebitAccount, transactionIban);

                        case TransactionType.UnknownCredit:
                            return name.WithError(ValidationErrorCodes.UndefinedUnknownCreditAccount, transactionIban);

                        case TransactionType.IssuedDebit:
                            return name.WithError(ValidationErrorCodes.UndefinedIssuedDebitAccount, transactionIban);

                        case TransactionType.IssuedSalaryDebit:
                            return name.WithError(ValidationErrorCodes.UndefinedIssuedSalaryDebitAccount, transactionIban);

                        case TransactionType.Charges:
                            return name.WithError(ValidationErrorCodes.UndefinedChargesAccount, transactionIban);

                        case TransactionType.PositiveInterests:
                            return name.WithError(ValidationErrorCodes.UndefinedPositiveInterestsAccount, transactionIban);

                        case TransactionType.NegativeInterests:
                            return name.WithError(ValidationErrorCodes.UndefinedNegativeInterestsAccount, transactionIban);

                        case TransactionType.IssuedCredit:
                            if (bvrAccount is null)
                            {
                                return name.WithError(AccountValidationErrorCodes.MissingBvrAccount, detail.BvrNumber.EnsureNull() ?? detail.QrIban);
                            }

                            if (bvrPlan is null)
                            {
                                return name.WithError(ValidationErrorCodes.MissingAccountingPlan, detail.BvrNumber.EnsureNull() ?? detail.QrIban);
                            }

                            return name.WithError(ValidationErrorCodes.UndefinedIssuedCreditsAccount, detail.BvrNumber.EnsureNull() ?? detail.QrIban);
                    }
                }
                else if (String.IsNullOrWhiteSpace(detail.MatchingRule))
                {
                    switch (detail.Type)
                    {
                        case TransactionType.UnknownDebit:
                            return name.WithWarning(ValidationWarningCodes.IncompleteDebitAccount, transactionIban);
                        case TransactionType.UnknownCredit:
                            return name.WithWarning(ValidationWarningCodes.IncompleteCreditAccount, transactionIban);
                    }
                }
            }

            if (template is object)
            {
                // The detail's template block follows the same custom-first precedence and
                // currency rule as the transaction version.
                var assetsAccountNumber = !string.IsNullOrWhiteSpace(detail.AccountingInfo?.CustomAssetsAccount)
                                        ? detail.AccountingInfo?.CustomAssetsAccount
                                        : detail.AccountingInfo?.AssetsAccount;

                var transitAccountNumber = !string.IsNullOrWhiteSpace(detail.AccountingInfo?.CustomTransitAccount)
                                         ? detail.AccountingInfo?.CustomTransitAccount
                                         : detail.AccountingInfo?.TransitAccount;

                var matchingAssetsAccount = !string.IsNullOrWhiteSpace(assetsAccountNumber)
                                          ? template.Accounts.SingleOrDefault(_account => _account.Number == assetsAccountNumber)
                                          : null;

                var isCustomValueUsed = !String.IsNullOrWhiteSpace(detail.AccountingInfo?.CustomTransitAccount);

                return template.ValidateAccount(transitAccountNumber,
                                                detail.Type,
                                                transactionIban,
                                                detail.BvrNumber,
                                                detail.QrIban,
                                                () => GetUnknownAccountErrorCode(detail.Type, isCustomValueUsed),
                                                matchingAccount =>
                                                {
                                                    if (detail.Type == TransactionType.CashWithdrawal || detail.Type == TransactionType.CashDeposit)
                                                    {
                                                        if (matchingAssetsAccount is object && matchingAccount.Currency != matchingAssetsAccount.Currency)
                                                        {
                                                            return GetCurrencyMissmatchAccountErrorCode(detail.Type, isCustomValueUsed);
                                                        }
                                                    }
                                                    else if (matchingAccount.Currency != template.Currency && matchingAssetsAccount is object && matchingAccount.Currency != matchingAssetsAccount.Currency)
                                                    {
                                                        return GetCurrencyMissmatchAccountErrorCode(detail.Type, isCustomValueUsed);
                                                    }

                                                    return null;
                                                },
                                                name);
            }

            return ValidationExtensions.Empty(name);
        }

        /// <summary>
        /// Checks a date against the overall span of the non-obsolete templates. generateErrors
        /// chooses between error and warning, both for a missing date and for a date out of range.
        /// The plans argument plays no part in the result.
        /// </summary>
        static IValidationReport Validate(this DateTime? date, IEnumerable<IAccountingPlan> plans, IEnumerable<IAccountingPlanTemplate> templates, IValidationReportFieldName name, bool generateErrors = true)
        {
            if (!date.HasValue)
            {
                if (generateErrors)
                {
                    return name.WithError(CommonValidationErrorCodes.DoesNotExist);
                }
                else
                {
                    return name.WithWarning(CommonValidationWarningCodes.ShouldExist);
                }
            }

            // Templates flagged Obsolete are dropped. If none remain, the date is accepted without
            // a range check.
            var availablePlans = templates.Ensure().Where(template => !template.Obsolete.ToValue()).ToList();

            if (!availablePlans.Any())
            {
                return ValidationExtensions.Empty(name);
            }

            // The earliest StartDate and the latest EndDate may come from different templates, and
            // only they bound the range. Example: templates covering periods one to two and four
            // to five accept a date in period three. They reject a date before period one as
            // OutsidePlanPast and one after period five as OutsidePlanFuture.
            var firstDate  = availablePlans.OrderBy(template => template.StartDate).First();
            var finishDate = availablePlans.OrderByDescending(template => template.EndDate).First();

            // The bounds are inclusive: a date equal to the first StartDate or the last EndDate
            // passes, because only strictly earlier or later dates fail.
            if (date.Value.CompareTo(firstDate.StartDate) < 0)
            {
                if (generateErrors)
                {
                    return name.WithError(ValidationErrorCodes.OutsidePlanPast);
                }
                return name.WithWarning(ValidationWarningCodes.OutsidePlanPast);
            }

            if (date.Value.CompareTo(finishDate.EndDate) > 0)
            {
                if (generateErrors)
                {
                    return name.WithError(ValidationErrorCodes.OutsidePlanFuture);
                }
                return name.WithWarning(ValidationWarningCodes.OutsidePlanFuture);
            }

            return ValidationExtensions.Empty(name);
        }

        /// <summary>
        /// Runs only when a BVR account is known and the remittance has a non-blank reference
        /// number. The length is checked against the account's ReferenceFormat size and the prefix
        /// through CheckPrefix, and both results are merged into one report.
        /// </summary>
        static IValidationReport ValidateReferenceNumber(this IRemittanceInformation remittanceInfo, IBvrAccount bvrAccount, IValidationReportFieldName name)
        {
            var factory = Provide<IValidationReportFactory>();
            
            if (bvrAccount != null)
            {
                if (!string.IsNullOrWhiteSpace(remittanceInfo?.ReferenceNumber))
                {
                    return factory.Create
                    (
                        remittanceInfo is not null ? remittanceInfo.ReferenceNumber.ValidateReferenceLength(bvrAccount.ReferenceFormat.ReferenceNumberSize, name) : null,
                        remittanceInfo is not null ? remittanceInfo.ReferenceNumber.CheckPrefix(bvrAccount, name)                                                 : null
                    );
                }
            }

            return ValidationExtensions.Empty(name);
        }

        /// <summary>
        /// A template with a currency accepts amounts in that currency or in one of its
        /// ForeignCurrencies, matched by Name; any other currency gives UnknownForeignCurrency.
        /// Example: a CHF template listing EUR accepts CHF and EUR but rejects USD. With no
        /// template, or a blank template currency, every amount passes.
        /// </summary>
        static IValidationReport Validate(this IAmountInfo amount, IAccountingPlanTemplate template, IValidationReportFieldName name)
        {
            var factory = Provide<IValidationReportFactory>();

            if (template is object)
            {
                if (!String.IsNullOrWhiteSpace(template.Currency))
                {
                    // Currencies are compared with string equality, so codes that differ only in
                    // case count as different. A null amount has a null currency and fails unless
                    // a foreign currency has a null Name.
                    if (amount?.Currency != template.Currency)
                    {
                        if (!(template.ForeignCurrencies.Ensure().Any(foreignCurrency => foreignCurrency.Name == amount?.Currency)))
                        {
                            return name.WithError(ValidationErrorCodes.UnknownForeignCurrency);
                        }
                    }
                }
            }

            return ValidationExtensions.Empty(name);
        }

        /// <summary>
        /// Validates the label that the accounting text type selects. When the selected text is
        /// blank, it falls back in order to SynthesizedAccountingLabel, the communication and
        /// AdditionalInformation. Each fallback re-enters with the next text type, and
        /// AdditionalInformation ends the chain, so the recursion stops after at most three steps.
        /// A null accounting info or an unlisted text type gives an empty report.
        /// </summary>
        static IValidationReport ValidateLabels(this IAccountingInfo accountingInfo, string communication, string additionalInformation, IValidationReportFieldName name)
        {
            if (accountingInfo is object)
            {
                switch (accountingInfo.AccountingTextType)
                {
                    // Example: with the custom and synthesized labels both blank and a
                    // 120-character communication, the chain reaches Communication. The length
                    // problem is then reported under the "Communication" name, since every label
                    // is limited to 116 characters.
                    case AccountingTextType.CustomAccountingLabel:
                        if (String.IsNullOrWhiteSpace(accountingInfo.CustomAccountingLabel))
                        {
                            return accountingInfo.WithAccountingTextType(AccountingTextType.SynthesizedAccountingLabel)
                                                 .ValidateLabels(communication, additionalInformation, name);
                        }
                        // Only the custom label is checked with CheckMaxLength; the other three
                        // use ShouldHaveMaxLength. Each is reported under its own child name.
                        return accountingInfo.CustomAccountingLabel.CheckMaxLength(116, name.Add(nameof(IAccountingInfo.CustomAccountingLabel)));

                    case AccountingTextType.SynthesizedAccountingLabel:
                        if (String.IsNullOrWhiteSpace(accountingInfo.SynthesizedAccountingLabel))
                        {
                            return accountingInfo.WithAccountingTextType(AccountingTextType.Communication)
                                                 .ValidateLabels(communication, additionalInformation, name);
                        }
                        return accountingInfo.SynthesizedAccountingLabel.ShouldHaveMaxLength(116, name.Add(nameof(IAccountingInfo.SynthesizedAccountingLabel)));

                    case AccountingTextType.Communication:
                        if (String.IsNullOrWhiteSpace(communication))
                        {
                            return accountingInfo.WithAccountingTextType(AccountingTextType.AdditionalInformation)
                                                 .ValidateLabels(communication, additionalInformation, name);
                        }
                        return communication.ShouldHaveMaxLength(116, name.Add("Communication"));

                    case AccountingTextType.AdditionalInformation:
                        // End of the chain: additional information is length-checked even when it
                        // is blank, with no further fallback.
                        return additionalInformation.ShouldHaveMaxLength(116, name.Add(nameof(IStatementTransaction.AdditionalInformation)));
                }
            }

            return ValidationExtensions.Empty(name);
        }

        #region generic account validation

        /// <summary>
        /// Looks up an account in the template for both the assets and the transit checks. A blank
        /// number returns an empty report. The number must match a template account, otherwise the
        /// code from unknownTemplateAccountCodeFunc is reported. Messages name the BVR number for
        /// issued credits, or the QR-IBAN when EnsureNull yields null, and the IBAN for all other
        /// types.
        /// </summary>
        static IValidationReport ValidateAccount(this IAccountingPlanTemplate template,
                                                 String accountNumber,
                                                 TransactionType transactionType,
                                                 String iban,
                                                 String bvrNumber,
                                                 String qrIban,
                                                 Func<ValidationErrorCodes> unknownTemplateAccountCodeFunc,
                                                 Func<IAccountingAccount, ValidationErrorCodes?> validateCurrencyFunc,
                                                 IValidationReportFieldName name)
        {
            if (!string.IsNullOrWhiteSpace(accountNumber))
            {
                // SingleOrDefault throws InvalidOperationException when two template accounts
                // share the number, instead of reporting a validation result.
                var matchingAccount = template.Accounts.SingleOrDefault(_account => _account.Number == accountNumber);

                if (matchingAccount is null)
                {
                    // The unknown-code delegate is invoked only here. As a result, the exception
                    // GetUnknownAccountErrorCode throws for unlisted types is reached only when a
                    // lookup actually fails.
                    return name.WithError(unknownTemplateAccountCodeFunc(), transactionType == TransactionType.IssuedCredit ? bvrNumber.EnsureNull() ?? qrIban : iban);
                }

                // An account with a blank currency skips the currency delegate, so it never
                // produces a currency mismatch.
                if (!string.IsNullOrWhiteSpace(matchingAccount.Currency))
                {
                    var validationErrorCode = validateCurrencyFunc(matchingAccount);

                    // A null code from the delegate means the currencies are acceptable. Any other
                    // code becomes the error, with the identifier chosen as for unknown accounts.
                    if (validationErrorCode is not null)
                    {
                        return name.WithError(validationErrorCode.Value, transactionType == TransactionType.IssuedCredit ? bvrNumber.EnsureNull() ?? qrIban : iban);
                    }
                }
            }

            return ValidationExtensions.Empty(name);
        }

        #region TransitAccount

        /// <summary>
        /// Maps a transaction type to its unknown-transit-account code, choosing the Custom variant
        /// when isCustomValueUsed is true. The two cash types share one pair of codes. Example:
        /// Charges with a custom value gives UnknownCustomChargesAccount.
        /// </summary>
        static ValidationErrorCodes GetUnknownAccountErrorCode(this TransactionType transactionType, Boolean isCustomValueUsed)
        {
            switch (transactionType)
            {
                case TransactionType.CashWithdrawal:
                case TransactionType.CashDeposit:
                    if (!isCustomValueUsed)
                    {
                        return ValidationErrorCodes.UnknownCashAccount;
                    }
                    return ValidationErrorCodes.UnknownCustomCashAccount;

                case TransactionType.UnknownDebit:
                    if (!isCustomValueUsed)
                    {
                        return ValidationErrorCodes.UnknownUnknownDebitAccount;
                    }
                    return ValidationErrorCodes.UnknownCustomUnknownDebitAccount;

                case TransactionType.UnknownCredit:
                    if (!isCustomValueUsed)
                    {
                        return ValidationErrorCodes.UnknownUnknownCreditAccount;
                    }
                    return ValidationErrorCodes.UnknownCustomUnknownCreditAccount;

                case TransactionType.IssuedDebit:
                    if (!isCustomValueUsed)
                    {
                        return ValidationErrorCodes.UnknownIssuedDebitAccount;
                    }
                    return ValidationErrorCodes.UnknownCustomIssuedDebitAccount;

                case TransactionType.IssuedSalaryDebit:
                    if (!isCustomValueUsed)
                    {
                        return ValidationErrorCodes.UnknownIssuedSalaryDebitAccount;
                    }
                    return ValidationErrorCodes.UnknownCustomIssuedSalaryDebitAccount;

                case TransactionType.Charges:
                    if (!isCustomValueUsed)
                    {
                        return ValidationErrorCodes.UnknownChargesAccount;
                    }
                    return ValidationErrorCodes.UnknownCustomChargesAccount;

                case TransactionType.PositiveInterests:
                    if (!isCustomValueUsed)
                    {
                        return ValidationErrorCodes.UnknownPositiveInterestsAccount;
                    }
                    return ValidationErrorCodes.UnknownCustomPositiveInterestsAccount;

                case TransactionType.NegativeInterests:
                    if (!isCustomValueUsed)
                    {
                        return ValidationErrorCodes.UnknownNegativeInterestsAccount;
                    }
                    return ValidationErrorCodes.UnknownCustomNegativeInterestsAccount;

                case TransactionType.IssuedCredit:
                    if (!isCustomValueUsed)
                    {
                        return ValidationErrorCodes.UnknownIssuedCreditsAccount;
                    }
                    return ValidationErrorCodes.UnknownCustomIssuedCreditsAccount;
            }
            // Types outside the listed cases throw ArgumentException instead of returning a code.
            throw new ArgumentException($"Transaction type {transactionType} is not supported", nameof(transactionType));
        }
        #endregion

        #region AssetsAccount

        /// <summary>
        /// Applies the same type-to-code mapping to the currency-mismatch codes. The transit
        /// currency rule calls it only once a mismatch is found, so unlisted types throw only at
        /// that point.
        /// </summary>
        static ValidationErrorCodes GetCurrencyMissmatchAccountErrorCode(this TransactionType transactionType, Boolean isCustomValueUsed)
        {
            switch (transactionType)
            {
                case TransactionType.CashWithdrawal:
                case TransactionType.CashDeposit:
                    if (!isCustomValueUsed)
                    {
                        return ValidationErrorCodes.CurrencyMissmatchCashAccount;
                    }
                    return ValidationErrorCodes.CurrencyMissmatchCustomCashAccount;

                case TransactionType.UnknownDebit:
                    if (!isCustomValueUsed)
                    {
                        return ValidationErrorCodes.CurrencyMissmatchUnknownDebitAccount;
                    }
                    return ValidationErrorCodes.CurrencyMissmatchCustomUnknownDebitAccount;

                case TransactionType.UnknownCredit:
                    if (!isCustomValueUsed)
                    {
                        return ValidationErrorCodes.CurrencyMissmatchUnknownCreditAccount;
                    }
                    return ValidationErrorCodes.CurrencyMissmatchCustomUnknownCreditAccount;

                case TransactionType.IssuedDebit:
                    if (!isCustomValueUsed)
                    {
                        return ValidationErrorCodes.CurrencyMissmatchIssuedDebitAccount;
                    }
                    return ValidationErrorCodes.CurrencyMissmatchCustomIssuedDebitAccount;

                case TransactionType.IssuedSalaryDebit:
                    if (!isCustomValueUsed)
                    {
                        return ValidationErrorCodes.CurrencyMissmatchIssuedSalaryDebitAccount;
                    }
                    return ValidationErrorCodes.CurrencyMissmatchCustomIssuedSalaryDebitAccount;

                case TransactionType.Charges:
                    if (!isCustomValueUsed)
                    {
                        return ValidationErrorCodes.CurrencyMissmatchChargesAccount;
                    }
                    return ValidationErrorCodes.CurrencyMissmatchCustomChargesAccount;

                case TransactionType.PositiveInterests:
                    if (!isCustomValueUsed)
                    {
                        return ValidationErrorCodes.CurrencyMissmatchPositiveInterestsAccount;
                    }
                    return ValidationErrorCodes.CurrencyMissmatchCustomPositiveInterestsAccount;

                case TransactionType.NegativeInterests:
                    if (!isCustomValueUsed)
                    {
                        return ValidationErrorCodes.CurrencyMissmatchNegativeInterestsAccount;
                    }
                    return ValidationErrorCodes.CurrencyMissmatchCustomNegativeInterestsAccount;

                case TransactionType.IssuedCredit:
                    if (!isCustomValueUsed)
                    {
                        return ValidationErrorCodes.CurrencyMissmatchIssuedCreditsAccount;
                    }
                    return ValidationErrorCodes.CurrencyMissmatchCustomIssuedCreditsAccount;
            }
            throw new ArgumentException($"Transaction type {transactionType} is not supported", nameof(transactionType));
        }
        #endregion

        #endregion

        /// <summary>
        /// Checks a reference with an exact-length test against the BVR format size. Size 16
        /// additionally accepts a 27-character form.
        /// </summary>
        static IValidationReport ValidateReferenceLength(this String reference, Int32 referenceSize, IValidationReportFieldName name)
        {
            var factory = Provide<IValidationReportFactory>();

            switch (referenceSize)
            {
                // For size 16, the 27-character form is eleven leading zeros followed by 16
                // characters, and such a reference is accepted as is. Any other reference for this
                // size must be exactly 16 characters long.
                case 16:
                    /* This format is using 27 characters and stating with 11 zeroes to be considered as valid string
                             example: 000000000009115101000000122
                    */
                    if (reference.StartsWith("00000000000") && reference.Length == 27)
                    {
                        // An accepted reference returns the factory's Empty report, which is not
                        // tied to the field name, unlike the named empty reports elsewhere in this
                        // class.
                        return factory.Empty;
                    }
                    else
                    {
                        return factory.Create
                        (
                            reference.CheckExactLength(16, name)
                        );
                    }
                // Every size other than 16 gets only the plain exact-length check against
                // referenceSize.
                default:
                    return factory.Create
                    (
                        reference.CheckExactLength(referenceSize, name)
                    );
            }
        }
    }
}
