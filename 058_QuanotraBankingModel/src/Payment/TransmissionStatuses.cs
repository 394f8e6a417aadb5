/*
 * Transmission states with fixed codes, where Untransmitted is zero and so is the enum's default
 * value.
 */
namespace Quanotra.Banking.Model.Payment
{
    public enum TransmissionStatuses
    {
        Untransmitted = 0,
        ManuallyTransmitted = 1,
        AutomaticallyTransmitted = 2
    }
}
