/*
 * Read-only statement entry that exposes the six values IStatementFactory.Create takes: id, credit
 * flag, booking date, counterparty, amount and remittance information.
 */
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Model.Statement
{
	public interface IStatement
	{
		string TransactionIdentification { get; }

		bool IsCredit { get; }

		System.DateTime BookingDate { get; }

		IParty CounterParty { get; }

		IAmountInfo Amount { get; }

		IRemittanceInformation RemittanceInformartion { get; }
	}
}
