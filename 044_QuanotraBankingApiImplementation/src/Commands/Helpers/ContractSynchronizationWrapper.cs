/*
 * Pairs one contract's Guid with the services to download for it; ClxSynchronizer.Synchronize
 * reads both ContractId and Services.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
	internal class ContractSynchronizationWrapper
	{
		public ContractSynchronizationWrapper(Guid contractId, IEnumerable<ServiceType> services)
		{
			this.ContractId = contractId;
			this.Services = services;
		}

		public Guid ContractId
		{
			get;
		}

		public IEnumerable<ServiceType> Services
		{
			get;
		}
	}
}
