/*
 * Builds one IStatement from a transaction id, credit flag, booking date, counterparty, amount and
 * remittance information.
 */
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Model.Statement.Factories
{
	public interface IStatementFactory
	{
		IStatement Create(string transactionIdentification, bool isCredit, System.DateTime bookingDate, IParty counterParty, IAmountInfo amount, IRemittanceInformation remittanceInformation);
	}
}
