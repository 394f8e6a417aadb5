/*
 * Checks whether transmission contracts are usable and keeps account service assignments and banks
 * consistent. Every method gets its engines from the context's provider and passes context.Config
 * to them. A contract is operational when it is not an Ebics contract, or when the Ebics engine
 * reports its Ebics id as activated. The other methods reconcile which contract serves an account
 * for one service, and delete a bank only when nothing refers to it.
 */
using System;

using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Ebics;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
	/// <summary>
	/// Utility class to manage contracts and accounts.
	/// </summary>
	internal class BankingHelper
	{
		#region Structors

		/// <summary>
		/// The single instance is created on first access.
		/// </summary>
		public static BankingHelper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new BankingHelper();
				}
				return instance;
			}
		}

		private BankingHelper()
		{ }
		#endregion

		#region Public
		/// <summary>
		/// Operational and not flagged as Desactivated. The contract is loaded by id, then the
		/// ITransmissionContract overload does the Ebics check.
		/// </summary>
		public bool IsContractOperationalAndActivated(ProcessingContext context, Guid contractId)
		{
			var contractEngine = context.Provider.Get<ITransmissionContractEngine>();
			var contract = contractEngine.GetContract(context.Config, contractId);
			return IsContractOperational(context, contract) && !contract.Desactivated.ToValue();
		}

		public bool IsContractOperational(ProcessingContext context, Guid contractId)
		{
			var contractEngine = context.Provider.Get<ITransmissionContractEngine>();
			var contract = contractEngine.GetContract(context.Config, contractId);
			return IsContractOperational(context, contract);
		}

		/// <summary>
		/// Reconciles the stored contract with the requested one: requested with none stored sets
		/// it; a different one stored is deleted and then the requested one is set; the same one
		/// leaves things unchanged; null deletes whatever is stored.
		/// </summary>
		public void UpdateServiceTransmissionContracts(ProcessingContext context, Guid accountId, Guid? serviceContractId,  ServiceType service)
		{
			var bankingService = context.Provider.Get<IBankingServiceEngine>();
			var serviceContract = bankingService.GetContract(context.Config, accountId, service);

			if (serviceContractId is not null)
			{
				if (serviceContract is not null)
				{
					if (serviceContract.Value != serviceContractId.Value)
					{
						bankingService.DeleteService(context.Config, accountId, serviceContract.Value, service);
						bankingService.SetService(context.Config, accountId, serviceContractId.Value, service);
					}
				}
				else
				{
					bankingService.SetService(context.Config, accountId, serviceContractId.Value, service);
				}
			}
			else
			{
				if (serviceContract is not null)
				{
					bankingService.DeleteService(context.Config, accountId, serviceContract.Value, service);
				}
			}
		}

		/// <summary>
		/// The bank is deleted only when no account and no contract still refers to it; otherwise
		/// it is left in place without any error.
		/// </summary>
		public void TryRemoveBank(ProcessingContext context, Guid bankId)
		{
			var accountEngine = context.Provider.Get<IBankAccountEngine>();
			var contractEngine = context.Provider.Get<ITransmissionContractEngine>();
			var bankEngine = context.Provider.Get<IBankEngine>();

			if (!accountEngine.AccountsWithBankIdExist(context.Config, bankId)
			    && !contractEngine.ContractsWithBankIdExist(context.Config, bankId))
			{
				bankEngine.DeleteBank(context.Config, bankId);
			}
		}

		public bool IsContractOperational(ProcessingContext context, ITransmissionContract contract)
		{
			var ebicsEngine = context.Provider.Get<IEbicsEngine>();
			// The && short-circuits, so the cast is only evaluated for Ebics contracts;
			// Ebics-typed contracts are expected to implement IEbicsContract.
			return contract.Type != ContractType.Ebics || ebicsEngine.IsActivated(context.Config, (contract as IEbicsContract).EbicsId);
		}
		#endregion

		#region Attributes

		private static BankingHelper instance;
		#endregion
	}
}
