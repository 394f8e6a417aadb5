/*
 * Looks up one contract and its stored session, then runs the EBICS activation check only for an
 * EBICS contract that already has a session. No login is attempted, so a contract without a stored
 * session is skipped silently. When the Logout flag is set, the contract is then logged out.
 */
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Ebics;
using Quanotra.Banking.Transmission.Login;
using System;
using System.Reactive.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands
{


	internal class CheckContractActivationCommandRunner : CommandRunner<CheckContractActivationCommand>
	{

		public override void Run()
		{
			this.CheckActivation(this.NewProcessingContext());
		}

		private void CheckActivation(ProcessingContext context)
		{
			var transmissionContractEngine = this.EngineProvider.Get<ITransmissionContractEngine>();

			var contract = transmissionContractEngine.GetContract(this.Command.UserConfig, this.Command.ContractId);
			var session = transmissionContractEngine.RetrieveSession(this.Command.UserConfig, contract.Identification);

			if (contract.Type == ContractType.Ebics)
			{
				this.CheckEbicsActivation(context, (IEbicsContract) contract, session);
			}

			// The logout runs whatever the contract type and whether or not a check happened.
			if (this.Command.Logout.ToValue())
			{
				Helpers.CommunicationHelper.Instance.Logout(context, this.Command.ContractId);
			}
		}


		private void CheckEbicsActivation(ProcessingContext context, IEbicsContract contract, ILoginSession session)
		{
			if (session != null)
			{
				EbicsHelper.Instance.CheckContractActivation(context, contract.Identification, contract.EbicsId, session);
			}
		}
	}
}
