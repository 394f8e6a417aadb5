/*
 * Payment statuses with explicit codes 0x00 to 0x03, so reordering members keeps their values.
 */
namespace Quanotra.Banking.Model.Payment
{
    public enum PaymentStatuses
    {
        Released = 0x00,
        Rejected = 0x01,
        Accepted = 0x02,
        Executed = 0x03
    }
}
