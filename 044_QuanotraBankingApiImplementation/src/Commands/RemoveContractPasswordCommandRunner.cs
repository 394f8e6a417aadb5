/*
 * Removes the stored password for the command's contract, keyed by the contract id as a string,
 * and updates the contract through the transmission contract engine only when the store reports
 * success.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Api.Commands.Internals;


namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class RemoveContractPasswordCommandRunner
        : CommandRunner<RemoveContractPasswordCommand>
    {
        public override void Run()
        {
            RemovePassword();
        }

        private void RemovePassword()
        {
            var pwdStore = InterfaceProvider.Provide<IPasswordsStore>();
            var engine = EngineProvider.Get<ITransmissionContractEngine>();

            // Get contract
            var contractStr = Command.ContractId.ToString();
            // The contract is loaded before the password is removed, so its identification is
            // available for the later update.
            var contract = engine.GetContract(Command.UserConfig, Command.ContractId);

            // Remove password

            var res = pwdStore.RemovePassword(Command.UserConfig, contractStr).RunSync();
            // A false result from the store leaves the contract unchanged.
            if (res)
            {
                engine.ModifyContract(Command.UserConfig, contract.Identification, false);
            }
        }
    }
}
