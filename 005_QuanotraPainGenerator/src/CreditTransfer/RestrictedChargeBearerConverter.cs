/*
 * Maps the restricted charge bearer options onto the general ChargeBearer enum as an extension
 * method.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using Quanotra.Pain.Generator.Tools;
    using System;

    public static class RestrictedChargeBearerConverter
    {
        public static ChargeBearer Convert(this RestrictedChargeBearer chargeBearer)
        {
            switch (chargeBearer)
            {
                case RestrictedChargeBearer.BorneByCreditor:
                    return ChargeBearer.BorneByCreditor;
                case RestrictedChargeBearer.BorneByDebtor:
                    return ChargeBearer.BorneByDebtor;
                case RestrictedChargeBearer.Shared:
                    return ChargeBearer.Shared;
                // Only the three listed members map; any other value, such as an undefined cast
                // integer, throws NotImplementedException.
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
