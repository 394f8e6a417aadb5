/*
 * Starts a PostFinance Mobile ID login for an existing e-finance contract and manages the
 * contract's stored password. It reads the e-finance number and user id from the contract, picks a
 * password, runs the signer's first Mobile ID phase and dispatches the returned session in a
 * MobileSessionEvent. MobileSessionPostFinanceCommand later carries that session into phase two.
 */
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
	/// This class implements and run the MobileLoginPostFinanceCommand command
	/// </summary>
	internal class MobileLoginPostFinanceCommandRunner : CommandRunner<MobileLoginPostFinanceCommand>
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
			var passwordsStore = InterfaceProvider.Provide<IPasswordsStore> ();
			var contractEngine = EngineProvider.Get<ITransmissionContractEngine>();

			// The explicit cast throws InvalidCastException if the contract with this id is not an
			// IEFinanceContract.
			var contract = (IEFinanceContract) contractEngine.GetContract (this.Command.UserConfig, this.Command.ContractId);

			var eFinanceNo = contract.EFinanceNumber;
			var user = contract.UserId;

			// The contract id string is the key under which the password is stored, read and
			// removed.
			var key = this.Command.ContractId.ToString ();
			
			var storedPassword = await passwordsStore.GetIdentity (this.Command.UserConfig, key);
			// A password in the command wins over the stored one. With neither, an empty string is
			// used.
			var password = this.Command.Password ?? storedPassword ?? "";
			var savePassword = this.Command.SavePassword.HasValue ? this.Command.SavePassword.Value : false;

			try
			{
				var credentials = InterfaceProvider.Provide<ILoginCredentialsFactory> ().CreateEFinanceCredentials (eFinanceNo, user, password);
				var mobileSession = await signer.MobileIdLoginPhase1 (this.Command.UserConfig, credentials, this.Token);

				this.DispatchEvent (new MobileSessionEvent (mobileSession));

				if (savePassword && storedPassword == null)
				{
					// first successfull login and savePassword == true, the password is saved in PasswordsStore
					var saved = await passwordsStore.SetPassword (this.Command.UserConfig, key, password);
					// The contract is flagged true only when the store reports that the save
					// succeeded.
					if (saved)
					{
						contractEngine.ModifyContract (this.Command.UserConfig, contract.Identification, true);
					}
				}
			}
			catch (EFinanceException)
			{
				// the login failed (password error); if the password is also in the PasswordsStore, remove it
				if (storedPassword != null)
				{
					// The stored password is removed whenever one exists, even if the failed
					// attempt used a password from the command.
					var removed = await passwordsStore.RemovePassword (this.Command.UserConfig, key);
					if (removed)
					{
						contractEngine.ModifyContract (this.Command.UserConfig, contract.Identification, false);
					}
				}

				throw;
			}
		}
	}
}
