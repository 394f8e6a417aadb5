/*
 * Holds one booked transaction: its identification, a credit flag, the booking date, the
 * counterparty, the amount and the remittance information. Each value is set once in the
 * constructor and exposed through a get-only property. Nothing is validated or copied, so null
 * references and any DateTime pass straight through.
 */
namespace Quanotra.Banking.Model.Implementation.Statement
{
    using System;
    using Quanotra.Banking.Model.Payment;
    using Quanotra.Banking.Model.Statement;

    internal class Statement : IStatement
    {
        public Statement(string transactionIdentification, bool isCredit, DateTime bookingDate, IParty counterParty, IAmountInfo amount, IRemittanceInformation remittanceInformation)
        {
            this.TransactionIdentification = transactionIdentification;
            this.IsCredit = isCredit;
            this.BookingDate = bookingDate;
            this.CounterParty = counterParty;
            this.Amount = amount;
            this.RemittanceInformartion = remittanceInformation;
        }

        public string TransactionIdentification { get; }
        public bool IsCredit { get; }
        public DateTime BookingDate { get; }
        public IParty CounterParty { get; }
        public IAmountInfo Amount { get; }
        /// <summary>
        /// Exposes the remittanceInformation constructor argument under this property name, so
        /// callers must use this exact spelling.
        /// </summary>
        public IRemittanceInformation RemittanceInformartion { get; }
    }
}
