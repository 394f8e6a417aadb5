/*
 * Event contract with a contract Guid, a nullable Desactivated flag and a required login method.
 */
using System;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IEFinanceContractModified : IDomainEvent
	{
		Guid ContractId { get; }

		bool? Desactivated { get; }

		EFinanceLoginMethod LoginMethod { get; }
	}
}
