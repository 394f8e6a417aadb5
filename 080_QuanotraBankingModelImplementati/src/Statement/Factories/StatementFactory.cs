/*
 * Lets callers obtain an IStatement through IStatementFactory without seeing the internal
 * Statement class. Every argument is passed straight to the constructor unchanged and unchecked.
 */
namespace Quanotra.Banking.Model.Implementation.Statement.Factories
{
    using System;
    using Quanotra.Banking.Model.Payment;
    using Quanotra.Banking.Model.Statement;
    using Quanotra.Banking.Model.Statement.Factories;

    internal class StatementFactory : IStatementFactory
    {
        public IStatement Create(string transactionIdentification, bool isCredit, DateTime bookingDate, IParty counterParty, IAmountInfo amount, IRemittanceInformation remittanceInformation)
        {
            return new Statement(transactionIdentification, isCredit, bookingDate, counterParty, amount, remittanceInformation);
        }
    }
}
