/*
 * Payment-method codes for PmtMtd; both Payment subclasses return TRF.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{

    public enum PaymentMethod
    {
        TRA,
        TRF,
        CHK
    }

}
