/*
 * Completes a CLX login for a contract with no stored session. It retrieves the stored session
 * listener and blocks on the signer's login phase 2 against the bank's CLX server. A session
 * obtained is saved through CommunicationHelper with the command's SaveSession flag, and the
 * listener is deleted. An already stored session makes the command do nothing.
 */
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Transmission.Clx;
using System.Reactive.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Transmission.Exceptions;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	internal class ClxSessionLoginCommandRunner : CommandRunner<ClxSessionLoginCommand>
	{

		public override void Run()
		{
			var context = this.NewProcessingContext();

			this.SessionLogin(context);
		}

		private void SessionLogin(ProcessingContext context)
		{
			var signer = InterfaceProvider.Provide<IClxSigner>();
			var transmissionContractEngine = this.EngineProvider.Get<ITransmissionContractEngine>();

			var contract = (IClxContract)transmissionContractEngine.GetContract(context.Config, this.Command.ContractId);

			var session = transmissionContractEngine.RetrieveSession(context.Config, contract.Identification);

			if (session == null)
			{
				var server = ClxHelper.Instance.GetBankClxServer(context, contract.BankId, contract.Platform);
				var version = InterfaceProvider.Provide<IServiceFactory>().GetApiVersion(3);

				try
				{
					var listener = transmissionContractEngine.RetrieveSessionListener(context.Config, this.Command.ContractId);
					session = signer.LoginPhase2(context.Config, server.Urls, server.ApiVersions, listener, server.ClientId, server.PublicClientSecret, server.TenantId, version, context.Token).RunSync();
				}
				catch (LoginException)
				{
					Logger.WriteLine(context.Config, "Api::CommandProcessor - The pin is incorrect");

					this.DispatchWarning(WarningCode.IncorrectPassword, "The pin is incorrect");
				}
				catch (SessionExpiredException)
				{
					Logger.WriteLine(context.Config, "Api::CommandProcessor - The session has expired");

					this.DispatchWarning(WarningCode.SessionExpired, "The session has expired");
				}
				
				if (session != null)
				{
					CommunicationHelper.Instance.SaveClxSession(context, contract, session, this.Command.SaveSession.ToValue());
					// The listener is deleted only on success, so after any failure it stays
					// stored for this contract.
					transmissionContractEngine.DeleteSessionListener(context.Config, this.Command.ContractId);
				}
				else
				{
					this.DispatchWarning(WarningCode.UserConnectionTimeout, "The Clx connection timeout has expired. Please try it again.");
				}
			}
		}
	}
}
