/*
 * Exports the EBICS users of the bank that has the command's main bank code and raises one
 * EbicsExportEvent per exported user. Run finds the bank and keeps that bank's EBICS contracts.
 * For each contract it reads the user, exports it, and looks up the host id of the server for the
 * contract's platform. A missing bank raises the API EbicsException with MissingBank.
 */
using System.Linq;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Ebics;
using Quanotra.Banking.Engine.Exceptions;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class ExportEbicsUsersCommandRunner : CommandRunner<ExportEbicsUsersCommand>
    {
        public override void Run()
        {
            var transmissionContractEngine = EngineProvider.Get<ITransmissionContractEngine>();
            var ebicsEngine = EngineProvider.Get<IEbicsEngine>();
            var bankEngine = EngineProvider.Get<IBankEngine>();

            // SingleOrDefault throws InvalidOperationException when two banks share the bank code;
            // no match yields null.
            var bank = bankEngine.GetAllBanks(this.Command.UserConfig).SingleOrDefault(item => item.Institution.BankCode == this.Command.MainBankCode);

            if (bank != null)
            {
                // The first as cast filters out contracts that are not EBICS contracts, so the
                // second cast never yields null.
                var contracts = transmissionContractEngine.GetAllContracts(this.Command.UserConfig).Where(contract => (contract as IEbicsContract != null) && contract.BankId == bank.Identification).Select(contract => contract as IEbicsContract).ToList();

                foreach (var contract in contracts)
                {
                    var id = contract.EbicsId;

                    try
                    {
                        var user = ebicsEngine.GetUser(this.Command.UserConfig, id);
                        var exported = ebicsEngine.ExportUser(this.Command.UserConfig, id);
                        // Without a server for the contract's platform, no event is raised and the
                        // user is skipped without a warning, although ExportUser has already run.
                        var hostId = this.GetHostId(bank, contract.Platform);

                        if (hostId != null)
                        {
                            this.DispatchEvent(new EbicsExportEvent(user.Identification, user.PartnerId, hostId, contract.Platform, contract.UseBankSigningService, exported));
                        }
                    }
                    catch (InvalidEbicsUserStateException e)
                    {
                        // An InvalidEbicsUserStateException skips only this contract: the failure
                        // is logged, a warning carrying the contract title is dispatched, and the
                        // loop goes on.
                        Logger.WriteLine(this.Command.UserConfig, "Cannot export ebics user with id {0} (probably because unactivated)", id);
                        Logger.WriteLine(this.Command.UserConfig, e);
                        this.DispatchWarning(WarningCode.InvalidEbicsUserExport, contract.Title);
                    }
                }
            }
            else
            {
                throw new Quanotra.Banking.Api.Exceptions.EbicsException("No bank is associated with the exported Ebics users", Quanotra.Banking.Api.Exceptions.EbicsException.Errors.MissingBank);
            }
        }

        private string GetHostId(IBank bank, PlatformType platform)
        {
            // The result is null when the bank has no server list or no server matches the
            // platform.
            return bank.EbicsServers?.SingleOrDefault(server => server.PlatformType == platform)?.HostId;
        }
    }
}
