/*
 * Sets the deactivated flag of one CLX contract through the transmission contract engine, with no
 * other checks or events.
 */
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Responses;
using System.Reactive.Linq;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	internal class ModifyClxContractCommandRunner : CommandRunner<ModifyClxContractCommand>
	{

		public override void Run()
		{
			var context = this.NewProcessingContext();

			this.ModifyContract(context);
		}

		private void ModifyContract(ProcessingContext context)
		{
			// Uses the context's provider, which NewProcessingContext sets to null for stateless
			// commands.
			var transmissionContractEngine = context.Provider.Get<ITransmissionContractEngine>();

			transmissionContractEngine.ModifyClxContract(context.Config, this.Command.ContractId, this.Command.Desactivated);
		}
	}
}
