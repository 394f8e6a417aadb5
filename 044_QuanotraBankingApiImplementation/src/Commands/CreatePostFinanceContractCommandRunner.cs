/*
 * Builds an e-finance transmission contract from a CreatePostFinanceContractCommand and hands it
 * to the transmission contract engine for the command's user configuration. The contract's display
 * name and login method are derived from the command, and the engine is called only after the
 * factory has produced the contract.
 */
using System;
using System.Threading.Tasks;

using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Base;
using Quanotra.Banking.Engine;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	/// <summary>
	/// This class implements and run the CreatePostFinanceContractCommand command
	/// </summary>
	internal class CreatePostFinanceContractCommandRunner : CommandRunner<CreatePostFinanceContractCommand>
	{
		/// <summary>
		/// Run the command
		/// </summary>
		public override void Run()
		{			
			this.CreateContract ();
		}

		private void CreateContract()
		{
			var contractEngine = EngineProvider.Get<ITransmissionContractEngine>();
			var factory = InterfaceProvider.Provide<ITransmissionContractFactory>();

			// Throws a CredentialsException with the MissingEFinanceNumber error code, which
			// differs from the ArgumentNullException that the command's Check raises for the same
			// condition.
			if (string.IsNullOrWhiteSpace (this.Command.EFinanceNumber))
			{
				throw new CredentialsException ("Missing E-Finance number", CredentialsException.Errors.MissingEFinanceNumber);
			}

			// Display name: e-finance number 123 with user id abc gives "123 (abc)". With a null,
			// empty or whitespace user id it is just "123".
			var name = string.IsNullOrWhiteSpace (this.Command.UserId) ? this.Command.EFinanceNumber : $"{this.Command.EFinanceNumber} ({this.Command.UserId})";

			ITransmissionContract contract = null;

			// The mobile flag decides the login method, which must match the login path used.
			if (this.Command.IsMobile)
			{
				contract = factory.CreateEFinance (this.Command.ContractId, this.Command.BankId, name, EFinanceLoginMethod.MobileId, this.Command.EFinanceNumber, this.Command.UserId);
			}
			else
			{
				contract = factory.CreateEFinance (this.Command.ContractId, this.Command.BankId, name, EFinanceLoginMethod.PostFinanceId, this.Command.EFinanceNumber, this.Command.UserId);
			}

			contractEngine.CreateContract (this.Command.UserConfig, contract);
		}
	}
}
