/*
 * Starts a PostFinance App login for an e-finance contract and keeps the saved password in step
 * with the outcome. Run loads the contract, chooses a password and calls PostFinanceAppLoginPhase1
 * synchronously. The session it returns is dispatched as a PostFinanceAppSessionEvent. After a
 * successful phase one a new password may be stored, and an EFinanceException removes a stored
 * one; each change is mirrored on the contract through ModifyContract.
 */
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Transmission.PostFinance;
using Quanotra.Banking.Api.Commands.Internals;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class EFinancePostFinanceAppLoginCommandRunner : CommandRunner<EFinancePostFinanceAppLoginCommand>
    {
        public override void Run()
        {
            var signer = InterfaceProvider.Provide<IEFinanceSigner>();
            var passwordsStore = InterfaceProvider.Provide<IPasswordsStore>();
            var transmissionContractEngine = EngineProvider.Get<ITransmissionContractEngine>();
            var contract = (IEFinanceContract) transmissionContractEngine.GetContract(this.Command.UserConfig, this.Command.ContractId);
            var eFinanceNumber = contract.EFinanceNumber;
            var userId = contract.UserId;
            // The password store is keyed by the contract id's string form for reads, writes and
            // removals.
            var id = this.Command.ContractId.ToString();
            var storedPassword = passwordsStore.GetIdentity(this.Command.UserConfig, id).RunSync();
            // A password from the command overrides the stored one; with neither present, phase
            // one receives an empty string.
            var password = this.Command.Password ?? storedPassword ?? "";
            var savePassword = this.Command.SavePassword ?? false;

            try
            {
                var credentials = InterfaceProvider.Provide<ILoginCredentialsFactory>().CreateEFinanceCredentials(eFinanceNumber, userId, password);
                var session = signer.PostFinanceAppLoginPhase1(this.Command.UserConfig, credentials, this.Token).RunSync();

                this.DispatchEvent(new PostFinanceAppSessionEvent(session));

                // Saving happens only when requested, when no password was stored yet, and after
                // phase one returned; the contract is modified with true only if SetPassword
                // reports true.
                if (savePassword && storedPassword == null && passwordsStore.SetPassword(this.Command.UserConfig, id, password).RunSync())
                {
                    transmissionContractEngine.ModifyContract(this.Command.UserConfig, contract.Identification, true);
                }
            }
            catch (EFinanceException)
            {
                // On an EFinanceException any stored password is removed so it is not tried again;
                // a true removal sets the contract with false, and the exception is rethrown
                // unchanged.
                if (storedPassword != null && passwordsStore.RemovePassword(this.Command.UserConfig, id).RunSync())
                {
                    transmissionContractEngine.ModifyContract(this.Command.UserConfig, contract.Identification, false);
                }

                throw;
            }
        }
    }
}
