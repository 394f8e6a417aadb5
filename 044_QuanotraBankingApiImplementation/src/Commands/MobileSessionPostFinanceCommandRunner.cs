/*
 * Finishes a PostFinance Mobile ID login by waiting on the signer's second phase for the session
 * started in phase one, then saves the resulting login session for the contract. Failures are
 * turned into warnings rather than exceptions.
 */
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Transmission.PostFinance;
using System;
using System.Threading.Tasks;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	/// <summary>
	/// This class implements and run the MobileSessionPostFinanceCommand command
	/// </summary>
	internal class MobileSessionPostFinanceCommandRunner : CommandRunner<MobileSessionPostFinanceCommand>
	{
		/// <summary>
		/// Run the command
		/// </summary>
		public override void Run()
		{			
			this.MobileLogin ().RunSync ();
		}
		
		private async Task MobileLogin()
		{
			var signer = InterfaceProvider.Provide<IEFinanceSigner>();

			ILoginSession session = null;
			var contractEngine = EngineProvider.Get<ITransmissionContractEngine>();
			
			try
			{
				// Phase two can end with a LoginException for a wrong pin or a
				// SessionExpiredException. Both are logged and dispatched as warnings, and both
				// leave session null.
				session = await signer.MobileIdLoginPhase2 (this.Command.UserConfig, this.Command.Session, this.Token);
			}
			catch (LoginException)
			{
				Logger.WriteLine (this.Command.UserConfig, "Api::CommandProcessor - The pin is incorrect");
				this.DispatchWarning (WarningCode.IncorrectPassword, "The pin is incorrect");
			}
			catch (SessionExpiredException)
			{
				Logger.WriteLine (this.Command.UserConfig, "Api::CommandProcessor - The session has expired");
				this.DispatchWarning (WarningCode.SessionExpired, "The session has expired");
			}
			if (session != null)
			{
				contractEngine.SaveSession (this.Command.UserConfig, this.Command.ContractId, session);
			}
			else
			{
				// Reached whenever no session was obtained, including after either caught
				// exception, so those cases also dispatch this timeout warning.
				this.DispatchWarning(WarningCode.UserConnectionTimeout, "The PostFinance Mobile connection timeout has expired. Please try it again.");
			}
		}
	}
}
