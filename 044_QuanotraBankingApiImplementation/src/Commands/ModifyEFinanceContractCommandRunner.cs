/*
 * Changes an existing e-finance contract's Desactivated flag and login method. The engine and user
 * configuration come from the processing context's Provider and Config, not from EngineProvider
 * and the command.
 */
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Engine.Account;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class ModifyEFinanceContractCommandRunner : CommandRunner<ModifyEFinanceContractCommand>
    {
        public override void Run()
        {
            var context = this.NewProcessingContext();
            this.ModifyContract(context);
        }

        private void ModifyContract(ProcessingContext context)
        {
            var transmissionContractEngine = context.Provider.Get<ITransmissionContractEngine>();
            transmissionContractEngine.ModifyEFinanceContract(context.Config, this.Command.ContractId, this.Command.Desactivated, this.Command.LoginMethod);
        }
    }
}
