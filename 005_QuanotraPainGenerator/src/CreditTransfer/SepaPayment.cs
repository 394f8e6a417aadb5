/*
 * SEPA credit transfer: it fixes the charge bearer to Slev, and it requires a creditor, an IBAN
 * account and a creditor agent, so CdtrAgt, Cdtr and CdtrAcct always appear at C level. At B level
 * it yields PmtMtd TRF and SvcLvl/Cd SEPA. The optional creditor reference becomes the remittance
 * information, and without it RmtInf is left out.
 */
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Generator.Tools;

namespace Quanotra.Pain.Generator.CreditTransfer
{

    public sealed class SepaPayment : Payment
    {
        public SepaPayment(
            string billId,
            Debtor debtor,
            Creditor creditor,
            IbanAccount creditorAccount,
            SepaFinancialInstitution creditorFinancialInstitution,
            EuroAmount amount,
            SwiftString1To35 endToEndIdentification,
			Date requestedExecutionDate,
            CreditorReference creditorReference = null,
            PaymentPurpose? paymentPurpose = default(PaymentPurpose?),
            DebitAdvice? debitAdvice = default(DebitAdvice?))
            : base(billId, debtor, creditor, creditorAccount, creditorFinancialInstitution, amount, creditorReference, endToEndIdentification, CreditTransfer.ChargeBearer.Slev, requestedExecutionDate, paymentPurpose, debitAdvice)
        {
            // These checks run after the base constructor, which has already checked debtor,
            // amount and end-to-end identification.
            ExceptionThrower.ThrowIfNull(creditor, "creditor");
            ExceptionThrower.ThrowIfNull(creditorAccount, "creditorAccount");
            ExceptionThrower.ThrowIfNull(creditorFinancialInstitution, "creditorFinancialInstitution");
        }

        public override PaymentMethod GetPaymentMethod()
        {
            return PaymentMethod.TRF;
        }

        /// <summary>
        /// Makes every SEPA B-level block carry PmtTpInf/SvcLvl/Cd "SEPA".
        /// </summary>
        public override string GetDataForBLevelServiceLevel()
        {
            return "SEPA";
        }
    }

}
