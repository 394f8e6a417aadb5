namespace Quanotra.Banking.Business.Implementation.StatusReport.Validation
{
    /// <summary>
    /// Bank reason codes of a status report, turned into what the payment's fields failed on.
    /// </summary>
    public enum ValidationErrorCodes
    {
        Blocked,
        Cancelled,
        Closed,
        ClosedUnknown,
        Deceased,
        GreaterThanAllowed,
        InsufficientFunds,
        InvalidCurrency,
        InvalidCurrencyUnknown,
        InvalidUnknown,
        KnownByBank,
        TooFarInFuture,
        TooFarInPast,
        UnauthorizedCurrency,
        Unrecognized,
        UnrecognizedUnknown
    }

    public enum ValidationWarningCodes
    {
        CurrencyChanged,
        KnownByBank,
        ToNextWorkingDay
    }

    /// <summary>
    /// Whether a status message goes to the report's errors or to its warnings.
    /// </summary>
    public enum ValidationMessageType
    {
        Warning,
        Error
    }
}
