/*
 * Event contract with a contract Guid, a nullable Desactivated flag and a plain
 * UseBankSigningService bool.
 */
using System;

namespace Quanotra.Banking.EventStore.Events
{
    public interface IEbicsContractModified : IDomainEvent
	{
		Guid ContractId { get; }

		bool? Desactivated { get; }

		bool UseBankSigningService { get; }
	}
}
