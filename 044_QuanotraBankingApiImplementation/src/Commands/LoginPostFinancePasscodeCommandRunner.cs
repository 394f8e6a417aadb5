/*
 * Completes a PostFinance ID login by sending the phase-one challenge and the user's passcode to
 * the signer, then stores the resulting session against the command's contract. Run blocks on the
 * async work through RunSync.
 */
using System;
using System.Threading.Tasks;

using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Transmission.PostFinance;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	/// <summary>
	/// This class implements and run the LoginPostFinancePasscodeCommand command
	/// </summary>
	internal class LoginPostFinancePasscodeCommandRunner : CommandRunner<LoginPostFinancePasscodeCommand>
	{
		/// <summary>
		/// Run the command
		/// </summary>
		public override void Run()
		{			
			this.LoginB ().RunSync ();
		}

		private async Task LoginB()
		{
			var signer = InterfaceProvider.Provide<IEFinanceSigner>();
			var contractEngine = EngineProvider.Get<ITransmissionContractEngine>();

			try
			{
				var session = await signer.PostFinanceIdLoginPhase2 (this.Command.UserConfig, this.Command.Challenge, this.Command.Passcode, this.Token);
				
				// Reached only when phase two returns without throwing.
				contractEngine.SaveSession (this.Command.UserConfig, this.Command.ContractId, session);
			}
			catch (LoginException)
			{
				// A wrong passcode or an expired session is logged and reported as a warning
				// instead of being rethrown, so the command ends without an exception and no
				// session is saved. Other exceptions propagate.
				Logger.WriteLine (this.Command.UserConfig, "Api::CommandProcessor - The passcode is incorrect");
				this.DispatchWarning (WarningCode.IncorrectPassword, "The passcode is incorrect");
			}
			catch (SessionExpiredException)
			{
				Logger.WriteLine (this.Command.UserConfig, "Api::CommandProcessor - The session has expired");
				this.DispatchWarning (WarningCode.SessionExpired, "The session has expired");
			}
		}
	}
}
