/*
 * Charge-bearer options for a payment; the restricted set leaves out Slev, which SepaPayment
 * passes.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{

    public enum ChargeBearer
    {
        BorneByDebtor,
        BorneByCreditor,
        Shared,
        Slev
    }

    public enum RestrictedChargeBearer
    {
        BorneByDebtor,
        BorneByCreditor,
        Shared
    }

}
