/*
 * Changes an existing EBICS contract's Desactivated flag and its UseBankSigningService option. The
 * runner resolves the contract engine and the user configuration through the processing context's
 * Provider and Config.
 */
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class ModifyEbicsContractCommandRunner : CommandRunner<ModifyEbicsContractCommand>
    {
        public override void Run()
        {
            var context = this.NewProcessingContext();
            this.ModifyContract(context);
        }

        private void ModifyContract(ProcessingContext context)
        {
            var transmissionContractEngine = context.Provider.Get<ITransmissionContractEngine>();
            transmissionContractEngine.ModifyEbicsContract(context.Config, this.Command.ContractId, this.Command.Desactivated, this.Command.UseBankSigningService);
        }
    }
}
