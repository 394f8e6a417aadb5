/*
 * Checks activation for each of the user's EBICS contracts that the EBICS engine does not report
 * as activated. For each one it reuses the stored session or logs in with the stored identity,
 * then asks EbicsHelper to check activation. Contracts with no stored identity are gathered and
 * reported in one ExpiredSessionsEvent at the end. Contracts whose check returned without throwing
 * are gathered and logged out together when the command's Logout flag is set. A failure on one
 * contract is logged and the loop moves on.
 */
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Ebics;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Clx;
using Quanotra.Banking.Transmission.Ebics;
using System;
using System.Linq;
using System.Reactive.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Api.Commands.Internals;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	internal class CheckAllContractsActivationCommandRunner : CommandRunner<CheckAllContractsActivationCommand>
	{

		public override void Run()
		{
			this.CheckAllActivations(this.NewProcessingContext());
		}

		private void CheckAllActivations(ProcessingContext context)
		{
			var ebicsEngine = this.EngineProvider.Get<IEbicsEngine>();
			var transmissionContractEngine = this.EngineProvider.Get<ITransmissionContractEngine>();

			var passwordsStore = InterfaceProvider.Provide<IPasswordsStore>();

			var passwordErrors = new System.Collections.Generic.List<Guid>();
			var connErrors = new System.Collections.Generic.List<Guid>();

			// The cast inside Where is only reached for Ebics contracts because && short-circuits.
			// ToList runs the query once, so IsActivated is asked about every contract before any
			// login starts.
			var contracts = transmissionContractEngine.GetAllContracts(this.Command.UserConfig).Where(contract => contract.Type == ContractType.Ebics && !ebicsEngine.IsActivated(this.Command.UserConfig, ((IEbicsContract) contract).EbicsId)).Select(contract => contract as IEbicsContract).ToList();

			foreach (var contract in contracts)
			{
				var pwd = passwordsStore.GetIdentity(this.Command.UserConfig, contract.Identification.ToString()).RunSync();

				if (pwd != null)
				{
					try
					{
						var session = transmissionContractEngine.RetrieveSession(this.Command.UserConfig, contract.Identification) ?? EbicsHelper.Instance.Login(context, contract, pwd);

						EbicsHelper.Instance.CheckContractActivation(context, contract.Identification, contract.EbicsId, session);

						// This line is reached only when both the login and the activation check
						// returned without throwing, so the list holds contracts with a live
						// session for the logout below.
						connErrors.Add(contract.Identification);
                    }
					catch (Exception e)
					{
						context.Logger.WriteLine(this.Command.UserConfig, "Api::EbicsHelper - Cannot check if user activated: {0}", e.GetFullMessage());
					}
				}
				else
				{
					passwordErrors.Add(contract.Identification);
				}
			}

			if (connErrors.Any() && this.Command.Logout.ToValue())
			{
				CommunicationHelper.Instance.Logout(context, connErrors.ToArray());
			}

			if (passwordErrors.Count > 0)
			{
				this.DispatchEvent(new ExpiredSessionsEvent(passwordErrors));
			}
		}
	}
}
