/*
 * Creates a CLX contract for a bank once the helper has confirmed that no CLX access exists for
 * the contract number. It reuses an access the helper finds for the server's client id, or else
 * creates one under a fresh Guid. After the contract is stored, the bank's accounts are
 * revalidated.
 */
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Responses;
using System;
using System.Reactive.Linq;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Base;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Clx;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Api.Implementation.Commands
{


	internal class CreateClxContractCommandRunner : CommandRunner<CreateClxContractCommand>
	{

		public override void Run()
		{
			var context = this.NewProcessingContext();

			this.CreateContract(context);

			BankAccountHelper.Instance.ValidateBankAccountsAfterContractChange(context, this.Command.BankId);
		}

		private void CreateContract(ProcessingContext context)
		{
			var transmissionContractEngine = this.EngineProvider.Get<ITransmissionContractEngine>();
			var clxEngine = this.EngineProvider.Get<IClxEngine>();

			var factory = InterfaceProvider.Provide<ITransmissionContractFactory>();

			// Spaces are removed, so "12 34 56" and "123456" name the same contract; the stripped
			// number also serves as the contract name. A null number stays null.
			string number = this.Command.ContractNumber?.Replace(" ", "");
			var name = number;

			ClxHelper.Instance.CheckClxAccessDoesNotExist(context, this.Command.BankId, number);

			var server = ClxHelper.Instance.GetBankClxServer(context, this.Command.BankId, this.Command.Platform);

			var accessId = ClxHelper.Instance.GetExistingClxAccess(context, server.ClientId, number);

			if (accessId != null)
			{
				transmissionContractEngine.CreateContract(this.Command.UserConfig, factory.CreateClx(this.Command.ContractId, this.Command.BankId, name, number, accessId.Value, this.Command.Platform));
				return;
			}

			// The new access is created in the CLX engine before the contract that refers to its
			// id is stored.
			var newAccessId = Guid.NewGuid();

			clxEngine.CreateAccess(this.Command.UserConfig, newAccessId, server.ClientId, number);
			transmissionContractEngine.CreateContract(this.Command.UserConfig, factory.CreateClx(this.Command.ContractId, this.Command.BankId, name, number, newAccessId, this.Command.Platform));
		}
	}
}
