/*
 * Declares a check of one payment of a known PaymentType against an IBAN, that IBAN's accounting
 * plan and a reconciliation flag, returning an IValidationReport.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.Business.Payment.Validation
{
    public interface IPaymentValidator
    {
        IValidationReport Validate(IUserConfig config, PaymentType paymentType, IAtomicPayment payment, string iban, IIbanAccountingPlan ibanPlan, bool reconciliationEnabled);
    }
}
