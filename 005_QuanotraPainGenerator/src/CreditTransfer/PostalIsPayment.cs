/*
 * Credit transfer to a postal account, with method TRF and the B-level local instrument CH02,
 * written as LclInstrm/Prtry. It gives the base no creditor agent and no charge bearer, so CdtrAgt
 * and ChrgBr are left out.
 */
using Quanotra.Common.Support.Extensions;

namespace Quanotra.Pain.Generator.CreditTransfer
{

    public sealed class PostalIsPayment : Payment
    {
        public PostalIsPayment(
            string billId,
            Debtor debtor,
            Creditor creditor,
            PostalAccount creditorAccount,
            SwissFrancOrEuroAmount amount,
            Tools.SwiftString1To35 endToEndIdentification,
            Tools.Date requestedExecutionDate,
            Communication communication = null,
            PaymentPurpose? paymentPurpose = default(PaymentPurpose?),
			DebitAdvice? debitAdvice = default(DebitAdvice?))
            : base(billId, debtor, creditor, creditorAccount, null, amount, communication, endToEndIdentification, null, requestedExecutionDate, paymentPurpose, debitAdvice)
        {
            // These checks run after the base constructor, which accepts null for both.
            ExceptionThrower.ThrowIfNull(creditor, "creditor");
            ExceptionThrower.ThrowIfNull(creditorAccount, "creditorAccount");
        }

        public override PaymentMethod GetPaymentMethod()
        {
            return PaymentMethod.TRF;
        }

        public override string GetDataForBLevelLocalInstrument()
        {
            return "CH02";
        }
    }

}
