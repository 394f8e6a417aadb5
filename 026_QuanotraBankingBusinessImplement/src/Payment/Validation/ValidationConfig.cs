/*
 * Immutable pair of the user configuration and the payment type that validators read; the payment
 * type selects which remittance rules RemittanceInformationValidator applies.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Business.Payment;

namespace Quanotra.Banking.Business.Implementation.Payment.Validation
{
    internal class ValidationConfig
    {
        public ValidationConfig(IUserConfig userConfig, PaymentType paymentType)
        {
            this.UserConfig = userConfig;
            this.PaymentType = paymentType;
        }

        public IUserConfig UserConfig { get; }

        public PaymentType PaymentType { get; }
    }
}
