/*
 * Imports an EBICS user for a bank. The runner finds the bank by the command's main bank code and
 * host id and checks that the user and partner pair does not exist yet. It then creates an EBICS
 * contract and imports the user into the EBICS engine from the command's archive. Run afterwards
 * revalidates that bank's accounts with the same processing context.
 */
using System;
using System.Linq;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Base;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Ebics;
using Quanotra.Banking.Engine.Exceptions;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class ImportEbicsUserCommandRunner : CommandRunner<ImportEbicsUserCommand>
    {
        public override void Run()
        {
            var context = this.NewProcessingContext();
            var bankId = this.ImportUser(context);
            BankAccountHelper.Instance.ValidateBankAccountsAfterContractChange(context, bankId);
        }

        private Guid ImportUser(ProcessingContext context)
        {
            var ebicsEngine = EngineProvider.Get<IEbicsEngine>();
            var transmissionContractEngine = EngineProvider.Get<ITransmissionContractEngine>();
            var transmissionContractFactory = InterfaceProvider.Provide<ITransmissionContractFactory>();
            var bankEngine = EngineProvider.Get<IBankEngine>();
            // Two fresh ids: id is the EBICS user id that the contract records and ImportUser
            // receives, and contractId lets the contract be deleted again.
            var id = Guid.NewGuid();
            var contractId = Guid.NewGuid();
            // A bank qualifies only if its bank code matches and one of its servers has the host
            // id; several qualifying banks make SingleOrDefault throw.
            var bank = bankEngine.GetAllBanks(this.Command.UserConfig).SingleOrDefault((_bank) => _bank.Institution.BankCode == this.Command.MainBankCode && this.HasCompatibleEbicsServers(_bank, this.Command.HostId));

            if (bank != null)
            {
                EbicsHelper.Instance.CheckEbicsUserDoesNotExist(context, bank.Identification, this.Command.UserId, this.Command.PartnerId);

                var title = this.Command.UserId + " (" + this.Command.PartnerId + ")";

                // The contract exists before the import. If the import throws the engine's
                // EbicsException, the contract is deleted and the exception rethrown; any other
                // exception type leaves the contract in place.
                transmissionContractEngine.CreateContract(this.Command.UserConfig, transmissionContractFactory.CreateEbics(contractId, bank.Identification, title, id, this.Command.Platform, this.Command.UseBankSigningService));

                try
                {
                    ebicsEngine.ImportUser(this.Command.UserConfig, id, this.Command.Archive);
                }
                catch (Quanotra.Banking.Engine.Exceptions.EbicsException)
                {
                    transmissionContractEngine.DeleteContract(this.Command.UserConfig, contractId);
                    throw;
                }

                return bank.Identification;
            }
            
            throw new Quanotra.Banking.Api.Exceptions.EbicsException("No bank is associated with the imported Ebics user", Quanotra.Banking.Api.Exceptions.EbicsException.Errors.MissingBank);
        }

        private bool HasCompatibleEbicsServers(IBank bank, string hostId)
        {
            return bank.EbicsServers != null && bank.EbicsServers.Where(server => server.HostId == hostId).Any();
        }
    }
}
