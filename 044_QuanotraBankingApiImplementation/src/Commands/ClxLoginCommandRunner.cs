/*
 * Starts a CLX login for one contract. If the helper obtains a session from the refresh token, the
 * session is saved and the method ends. Otherwise login phase 1 runs on the signer, its listener
 * is stored under the contract, and the returned address is sent as a UrlEvent.
 * ClxSessionLoginCommandRunner later retrieves that listener for phase 2.
 */
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Transmission.Clx;
using System.Reactive.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Login;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	internal class ClxLoginCommandRunner : CommandRunner<ClxLoginCommand>
	{

		public override void Run()
		{
			var context = this.NewProcessingContext();

			this.Login(context);
		}

		private void Login(ProcessingContext context)
		{
			var signer = InterfaceProvider.Provide<IClxSigner>();
			var transmissionContractEngine = this.EngineProvider.Get<ITransmissionContractEngine>();

			// The cast throws InvalidCastException when the id refers to a contract that is not a
			// CLX contract.
			var contract = (IClxContract)transmissionContractEngine.GetContract(this.Command.UserConfig, this.Command.ContractId);
			var server = ClxHelper.Instance.GetBankClxServer(context, contract.BankId, contract.Platform);

			var session = ClxHelper.Instance.CheckRefreshToken(context, contract, server);
			
			if (session != null)
			{
				CommunicationHelper.Instance.SaveSession(context, contract, session);
				return;
			}
			
			var (listener, addr) = signer.LoginPhase1(context.Config, contract.ContractNumber, server.TenantId, server.Urls, server.ApiVersions, server.ClientId, context.Token);

			transmissionContractEngine.AddSessionListener(context.Config, contract.Identification, listener);

			this.DispatchEvent(new UrlEvent(addr), true);
		}
	}
}
