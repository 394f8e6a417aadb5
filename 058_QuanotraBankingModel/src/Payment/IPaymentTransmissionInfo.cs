/*
 * Adds an optional transmission status to IPaymentInfo.
 */
namespace Quanotra.Banking.Model.Payment
{
    public interface IPaymentTransmissionInfo : IPaymentInfo
    {
        TransmissionStatus? TransmissionStatus { get; }
    }
}
