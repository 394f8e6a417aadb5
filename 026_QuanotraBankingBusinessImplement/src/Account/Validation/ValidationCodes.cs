namespace Quanotra.Banking.Business.Implementation.Account.Validation
{
    /// <summary>
    /// Bank account checks: the account behind a statement or notification is missing, or its
    /// accounting and transmission settings are incomplete.
    /// </summary>
    public enum ValidationErrorCodes
    {
        MissingBvrAccount,
        MissingIbanAccount
    }

    public enum ValidationWarningCodes
    {
        CurrencyMissmatchIbanAssetsSettings,
        IncompleteBvrAccountingSettings,
        IncompleteIbanAccountingSettings,
        IncompleteIbanTransmissionSettings,
        MissingBvrAccount,
        MissingIbanAssetsSettings
    }
}
