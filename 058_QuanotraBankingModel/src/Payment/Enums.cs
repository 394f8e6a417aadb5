/*
 * Enumerations for payments: when execution status is set, the ISO flavour, the advice mode,
 * payment and transmission states, and which execution fields changed.
 */
namespace Quanotra.Banking.Model.Payment
{
    public enum ExecutionStatusStrategy
    {
        WhenTransmitted,
        ConfirmationByBank,
    }

    public enum IsoSpecifications
    {
        Six,
        Epc,
    }

    public enum AdviceMode
    {
        NoAdvice,
        SingleAdvice,
        CollectiveAdviceWithNoDetails,
        CollectiveAdviceWithDetails,
    }

    public enum PaymentStatus
    {
        Released,
        Rejected,
        Accepted,
        Executed,
    }

    public enum ExecutionChangeType
    {
        StatusChanged,
        ExecutionDateChanged,
        /// <summary>
        /// Used when the status and the execution date have both changed.
        /// </summary>
        StatusAndExecutionDateChanged,
    }

    public enum TransmissionStatus
    {
        Untransmitted,
        ManuallyTransmitted,
        AutomaticallyTransmitted,
    }
}
