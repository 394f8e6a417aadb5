/*
 * Enumerations for which text serves as the accounting text and for the custom management state of
 * a transaction.
 */
namespace Quanotra.Banking.Model.Statement
{
    public enum AccountingTextType
    {
        Communication,
        AdditionalInformation,
        SynthesizedAccountingLabel,
        CustomAccountingLabel
    }

    public enum CustomTransactionManagement
    {
        Automatic,
        KeepedPending,
        Accounted,
        Excluded,
    }
}
