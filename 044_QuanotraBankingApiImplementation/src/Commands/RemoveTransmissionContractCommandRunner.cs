/*
 * Removes a transmission contract. It first runs type-specific cleanup, which decides whether
 * deletion may continue: EBICS cleanup can revoke or delete the user, and CLX cleanup can delete
 * the access. When deletion continues, it removes the stored password, the contract's banking
 * services and the contract. It then attempts bank removal and revalidates bank accounts for the
 * contract's bank. An expired EBICS session stops the removal with a SessionExpired warning
 * instead of an exception.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Clx;
using Quanotra.Banking.Engine.Ebics;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Transmission.Ebics;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Api.Commands.Internals;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Class implementing the remove transmission contract command runner
    /// </summary>
    internal class RemoveTransmissionContractCommandRunner : CommandRunner<RemoveTransmissionContractCommand>
    {
        /// <summary>
        /// Runs the command
        /// </summary>
        public override void Run()
        {
            ProcessingContext context = this.NewProcessingContext();

            // Stays true for contract types other than EBICS and CLX, so those types are deleted
            // without any cleanup.
            bool canDelete = true;
            var contract = this.EngineProvider.Get<ITransmissionContractEngine>()
                .GetContract(this.Command.UserConfig, this.Command.ContractId);

            if (contract.Type == ContractType.Ebics)
            {
                canDelete = this.RemoveEbicsUser(contract as IEbicsContract);
            }
            else if (contract.Type == ContractType.Clx)
            {
                canDelete = this.RemoveClxAccess(contract as IClxContract);
            }

            if (canDelete)
            {
                // The password is removed before the contract and its services. Both steps happen
                // only when cleanup allowed deletion.
                this.TryRemovePassword(this.Command.ContractId);
                this.RemoveContract(context, contract);
            }
        }

        /// <summary>
        /// Returns false only for an expired session. In that case nothing is deleted, neither on
        /// the bank nor locally.
        /// </summary>
        private bool RemoveEbicsUser(IEbicsContract contract)
        {
            var transmissionContractEngine = this.EngineProvider.Get<ITransmissionContractEngine>();
            IEbicsSigner service = InterfaceProvider.Provide<IEbicsSigner>();
            IEbicsEngine ebicsEngine = this.EngineProvider.Get<IEbicsEngine>();

            try
            {
                // Deactivating on the bank takes precedence. When both flags are set, only this
                // branch runs, and it also deletes the local user.
                if (this.Command.DesactivateOnBank.ToValue())
                {
                    ILoginSession session = transmissionContractEngine.RetrieveSession(this.Command.UserConfig, this.Command.ContractId);
                    if (session != null)
                    {
                        // RunSync blocks until revocation finishes, so the local user is deleted
                        // only after a successful revoke.
                        service.RevokeSubscriber(this.Command.UserConfig, session).RunSync();
                        ebicsEngine.DeleteUser(this.Command.UserConfig, contract.EbicsId);
                    }
                    else
                    {
                        this.Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - The session has expired");
                        this.DispatchWarning(WarningCode.SessionExpired, "The session has expired");

                        return false;
                    }
                }
                else if (this.Command.ForceRemoveFromSystem.ToValue())
                {
                    ebicsEngine.DeleteUser(this.Command.UserConfig, contract.EbicsId);
                }
            }
            catch (SessionExpiredException)
            {
                // A SessionExpiredException from retrieving the session or from revoking it is
                // handled the same way as a missing session.
                this.Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - The session has expired");
                this.DispatchWarning(WarningCode.SessionExpired, "The session has expired");

                return false;
            }

            // Also reached when neither flag is set. The contract is then deleted while the EBICS
            // user is kept.
            return true;
        }

        private bool RemoveClxAccess(IClxContract contract)
        {
            // CLX cleanup always allows deletion; the access is deleted only when removal is
            // forced.
            if (this.Command.ForceRemoveFromSystem.ToValue())
            {
                var clxEngine = this.EngineProvider.Get<IClxEngine>();
                clxEngine.DeleteAccess(this.Command.UserConfig, contract.AccessId);
            }

            return true;
        }

        private void RemoveContract(ProcessingContext context, ITransmissionContract contract)
        {
            var transmissionContractEngine = this.EngineProvider.Get<ITransmissionContractEngine>();
            var bankingServiceEngine = this.EngineProvider.Get<IBankingServiceEngine>();

            // Services linked to the contract are deleted before the contract itself.
            var bankingServices = bankingServiceEngine.GetServicesFromContract(this.Command.UserConfig, this.Command.ContractId);

            foreach (var bankingService in bankingServices)
            {
                bankingServiceEngine.DeleteService(this.Command.UserConfig, bankingService.BankAccountId, bankingService.ContractId, bankingService.Service);
            }

            transmissionContractEngine.DeleteContract(this.Command.UserConfig, this.Command.ContractId);
            // Both helpers use the bank id held by the contract object, which was loaded before
            // the contract was deleted.
            BankingHelper.Instance.TryRemoveBank(context, contract.BankId);
            BankAccountHelper.Instance.ValidateBankAccountsAfterContractChange(context, contract.BankId);
        }

        private void TryRemovePassword(Guid contractId)
        {
            IPasswordsStore passwordsStore = InterfaceProvider.Provide<IPasswordsStore>();
            string id = contractId.ToString();

            // The password entry is keyed by the contract id string. It is removed only if
            // present, and both calls block through RunSync.
            if (passwordsStore.IdentityExists(this.Command.UserConfig, id).RunSync())
            {
                passwordsStore.RemovePassword(this.Command.UserConfig, id).RunSync();
            }
        }
    }
}
