/*
 * Exports the stored EBICS user of a contract and hands it to the caller as a blocking
 * EbicsExportEvent. The event also carries the user and partner IDs, the host ID, the platform and
 * the signing-service flag. The host ID comes from the bank's EBICS server for the contract's
 * platform.
 */
namespace Quanotra.Banking.Api.Implementation.Commands
{
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Base;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Ebics;
using Quanotra.Banking.Engine.Exceptions;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Ebics;
using System.Linq;

internal class ExportEbicsUserCommandRunner
    : CommandRunner<ExportEbicsUserCommand>
{
    public override void Run()
    {
        var contractEngine = EngineProvider.Get<ITransmissionContractEngine>();
        var bankEngine = EngineProvider.Get<IBankEngine>();
        var ebicsEngine = EngineProvider.Get<IEbicsEngine>();

        var contract = contractEngine.GetContract (this.Command.UserConfig, this.Command.ContractId) as IEbicsContract;
        var bank     = bankEngine.GetBank (this.Command.UserConfig, contract.BankId);
        var user     = ebicsEngine.GetUser (this.Command.UserConfig, contract.EbicsId);
        var data     = ebicsEngine.ExportUser (this.Command.UserConfig, contract.EbicsId);

        var hostId = this.GetHostId (bank, contract.Platform);

        // When the bank has no EBICS servers, or none for this platform, no event is dispatched
        // and the exported data is dropped.
        if (hostId != null)
        {
            this.DispatchEvent (new EbicsExportEvent (user.Identification, user.PartnerId, hostId, contract.Platform, contract.UseBankSigningService, data), blocking: true);
        }
    }

    private string GetHostId(IBank bank, PlatformType platform)
    {
        // SingleOrDefault throws if two servers share the same platform type.
        return bank.EbicsServers?.SingleOrDefault (server => (server.PlatformType == platform))?.HostId;
    }
}
}
