/*
 * Status values a payment status report can give for a whole message.
 */
namespace Quanotra.Pain.Generator.PaymentStatusReport
{

    public enum MessageStatus
    {
        AcceptedCustomerProfile,
        AcceptedTechnicalValidation,
        AcceptedWithChanges,
        PartiallyAccepted,
        Rejected
    }

}
