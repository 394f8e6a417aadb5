using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Statement;

namespace Quanotra.Banking.Business.Implementation.Statement.Parsers
{
    /// <summary>
    /// Tells what a booked transaction is from its ISO bank transaction codes, direction and
    /// references: a reversal is a correction; charges, interests and cash follow the codes;
    /// credits with a BVR or QR reference pay issued invoices; debits carrying an id of a payment
    /// file this program generated are issued payments (salaries when the ids or purpose say so).
    /// </summary>
    internal sealed class TransactionTypeGuesser
    {
        public static TransactionTypeGuesser Instance { get; } = new TransactionTypeGuesser();

        private TransactionTypeGuesser()
        {
        }

        public TransactionType Guess(
            IBankTransactionCodes codes,
            bool isCredit,
            bool? reversalIndicator,
            string purpose,
            IRemittanceInformation remittanceInformation,
            string endToEndId,
            string instructionId,
            string accountingText,
            string bvrNumber,
            string qrIban,
            string msgId,
            string pmtInfId)
        {
            if (reversalIndicator == true)
            {
                return TransactionType.Correction;
            }

            switch (codes?.SubFamily)
            {
                case "CHRG":
                case "COMM":
                case "FEES":
                    return TransactionType.Charges;
                case "INTR":
                    return isCredit ? TransactionType.PositiveInterests : TransactionType.NegativeInterests;
                case "CDPT":
                    return TransactionType.CashDeposit;
                case "CWDL":
                    return TransactionType.CashWithdrawal;
            }

            if (codes?.Family == "CNTR")
            {
                return isCredit ? TransactionType.CashDeposit : TransactionType.CashWithdrawal;
            }

            if (isCredit)
            {
                var hasReference = !string.IsNullOrWhiteSpace(bvrNumber) || !string.IsNullOrWhiteSpace(qrIban)
                    || !string.IsNullOrWhiteSpace(remittanceInformation?.ReferenceNumber);
                return hasReference ? TransactionType.IssuedCredit : TransactionType.UnknownCredit;
            }

            var isGenerated = endToEndId.HasCresusFormat() || instructionId.HasInstructedCresusFormat()
                || msgId.TryExtractGuid(pmtInfId) != Guid.Empty;
            if (!isGenerated)
            {
                return TransactionType.UnknownDebit;
            }

            return purpose == "SALA" || msgId.IsSalaryMsgId() || pmtInfId.IsSalaryPmtInfId()
                ? TransactionType.IssuedSalaryDebit
                : TransactionType.IssuedDebit;
        }
    }
}
