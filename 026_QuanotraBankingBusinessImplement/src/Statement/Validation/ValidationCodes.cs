/*
 * Two enums name the findings of statement validation: one for errors and one for warnings. Apart
 * from MissingAccountingPlan, the two OutsidePlan codes and UnknownForeignCurrency, each error
 * name joins a kind of problem (Undefined, Unknown, UnknownCustom, CurrencyMissmatch) with an
 * account role such as Cash, Charges or IssuedDebit. The Assets role has no Custom variants.
 */
namespace Quanotra.Banking.Business.Implementation.Statement.Validation
{
    /// <summary>
    /// Statement checks against the accounting plan: a missing or undefined account, an account
    /// unknown to the plan or kept in another currency, and dates outside the plan's periods.
    /// </summary>
    public enum ValidationErrorCodes
    {
        /// <summary>
        /// Members take implicit values from 0 in declaration order, so inserting or removing one
        /// renumbers every member after it. For example, UndefinedAssetsAccount is 4 with the
        /// current order.
        /// </summary>
        MissingAccountingPlan,
        OutsidePlanFuture,
        OutsidePlanPast,
        UnknownForeignCurrency,
        UndefinedAssetsAccount,
        UndefinedCashAccount,
        UndefinedChargesAccount,
        UndefinedIssuedCreditsAccount,
        UndefinedIssuedDebitAccount,
        UndefinedIssuedSalaryDebitAccount,
        UndefinedNegativeInterestsAccount,
        UndefinedPositiveInterestsAccount,
        UndefinedUnknownCreditAccount,
        UndefinedUnknownDebitAccount,
        UnknownAssetsAccount,
        UnknownCashAccount,
        UnknownChargesAccount,
        UnknownIssuedCreditsAccount,
        UnknownIssuedDebitAccount,
        UnknownIssuedSalaryDebitAccount,
        UnknownNegativeInterestsAccount,
        UnknownPositiveInterestsAccount,
        UnknownUnknownCreditAccount,
        UnknownUnknownDebitAccount,
        UnknownCustomCashAccount,
        UnknownCustomChargesAccount,
        UnknownCustomIssuedCreditsAccount,
        UnknownCustomIssuedDebitAccount,
        UnknownCustomIssuedSalaryDebitAccount,
        UnknownCustomNegativeInterestsAccount,
        UnknownCustomPositiveInterestsAccount,
        UnknownCustomUnknownCreditAccount,
        UnknownCustomUnknownDebitAccount,
        CurrencyMissmatchAssetsAccount,
        CurrencyMissmatchCashAccount,
        CurrencyMissmatchChargesAccount,
        CurrencyMissmatchIssuedCreditsAccount,
        CurrencyMissmatchIssuedDebitAccount,
        CurrencyMissmatchIssuedSalaryDebitAccount,
        CurrencyMissmatchNegativeInterestsAccount,
        CurrencyMissmatchPositiveInterestsAccount,
        CurrencyMissmatchUnknownCreditAccount,
        CurrencyMissmatchUnknownDebitAccount,
        CurrencyMissmatchCustomCashAccount,
        CurrencyMissmatchCustomChargesAccount,
        CurrencyMissmatchCustomIssuedCreditsAccount,
        CurrencyMissmatchCustomIssuedDebitAccount,
        CurrencyMissmatchCustomIssuedSalaryDebitAccount,
        CurrencyMissmatchCustomNegativeInterestsAccount,
        CurrencyMissmatchCustomPositiveInterestsAccount,
        CurrencyMissmatchCustomUnknownCreditAccount,
        CurrencyMissmatchCustomUnknownDebitAccount
    }

    public enum ValidationWarningCodes
    {
        IncompleteCreditAccount,
        IncompleteDebitAccount,
        /// <summary>
        /// OutsidePlanFuture and OutsidePlanPast appear in both enums with different numbers: 1 and
        /// 2 among the errors, but 2 and 3 here. The same name therefore maps to a different
        /// integer in each enum.
        /// </summary>
        OutsidePlanFuture,
        OutsidePlanPast
    }
}
