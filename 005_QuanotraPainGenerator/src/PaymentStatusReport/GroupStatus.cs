/*
 * Status values a payment status report can give for a group.
 */
namespace Quanotra.Pain.Generator.PaymentStatusReport
{

    public enum GroupStatus
    {
        AcceptedCustomerProfile,
        AcceptedTechnicalValidation,
        AcceptedWithChanges,
        PartiallyAccepted,
        Rejected
    }

}
