using Quanotra.Banking.Api.Commands.Internals;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Transmission.PostFinance;
using System;
using System.Threading.Tasks;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	/// <summary>
	/// This class implements and run the LoginPostFinanceCommand command
	/// </summary>
	internal class LoginPostFinanceCommandRunner : CommandRunner<LoginPostFinanceCommand>
	{
		/// <summary>
		/// Run the command
		/// </summary>
		public override void Run()
		{			
			this.LoginA ().RunSync ();
		}

		private async Task LoginA()
		{
			var signer = InterfaceProvider.Provide<IEFinanceSigner>();
			var passwordsStore = InterfaceProvider.Provide<IPasswordsStore> ();
			var contractEngine = EngineProvider.Get<ITransmissionContractEngine>();

			var contract = (IEFinanceContract) contractEngine.GetContract (this.Command.UserConfig, this.Command.ContractId);

			var eFinanceNo = contract.EFinanceNumber;
			var user = contract.UserId;

			// The contract id string is the key under which the remembered password is stored and
			// removed.
			var key = this.Command.ContractId.ToString ();

			var storedPassword = await passwordsStore.GetIdentity (this.Command.UserConfig, key);
			// A typed password wins over the stored one; with neither, an empty password is sent
			// and left for the bank to reject.
			var password = this.Command.Password ?? storedPassword ?? "";
			var savePassword = this.Command.SavePassword.HasValue ? this.Command.SavePassword.Value : false;

			try
			{
				var credentials = InterfaceProvider.Provide<ILoginCredentialsFactory> ().CreateEFinanceCredentials (eFinanceNo, user, password);
				var loginChallenge = await signer.PostFinanceIdLoginPhase1 (this.Command.UserConfig, credentials, this.Token);

				// Dipatch the login challenge to the Host or Hosted in order to input the passcode
				this.DispatchEvent(new PostFinanceChallengeEvent(loginChallenge));

				// Only stores when nothing is stored yet, so a new typed password never overwrites
				// a remembered one here.
				if (savePassword && storedPassword == null)
				{
					// first successfull login and savePassword == true, the password is saved in PasswordsStore
					var saved = await passwordsStore.SetPassword (this.Command.UserConfig, key, password);
					if (saved)
					{
						// The contract flag is changed only when the store reports success,
						// keeping flag and store in step.
						contractEngine.ModifyContract (this.Command.UserConfig, contract.Identification, true);
					}
				}
			}
			catch (EFinanceException)
			{
				// the login failed (password error); if the password is also in the PasswordsStore, remove it
				if (storedPassword != null)
				{
					var removed = await passwordsStore.RemovePassword (this.Command.UserConfig, key);
					if (removed)
					{
						contractEngine.ModifyContract (this.Command.UserConfig, contract.Identification, false);
					}
				}

				// Rethrown after cleanup so the caller still sees the credentials failure.
				throw;
			}
		}
	}
}
