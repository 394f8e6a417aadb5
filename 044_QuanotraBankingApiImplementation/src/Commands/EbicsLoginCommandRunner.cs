/*
 * Logs in to an existing EBICS contract after checking the supplied password. The contract is
 * loaded by ID and cast to an EBICS contract. The bank's server for the contract's platform
 * supplies the EBICS version, and CheckPassword returns either a decoded password or null.
 */
namespace Quanotra.Banking.Api.Implementation.Commands
{
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Ebics;

internal class EbicsLoginCommandRunner
    : CommandRunner<EbicsLoginCommand>
{
    public override void Run()
    {
       this.CheckAndLogin (this.NewProcessingContext ());
    }

    private void CheckAndLogin(ProcessingContext context)
    {
        var contractEngine = EngineProvider.Get<ITransmissionContractEngine>();
        var contract = (IEbicsContract) contractEngine.GetContract (Command.UserConfig, Command.ContractId);
        var ebicsServer = EbicsHelper.Instance.GetBankEbicsServer (context, contract.BankId, contract.Platform);

        var decodedPassword = EbicsHelper.Instance.CheckPassword(context, contract, Command.Password, Command.SavePassword, ebicsServer.EbicsVersion);

        // A null result means the password was not accepted, so an IncorrectPassword warning
        // carrying the contract ID is dispatched instead of logging in.
        if (decodedPassword != null)
        {
            EbicsHelper.Instance.Login(context, contract, decodedPassword);
        }
        else
        {
            this.DispatchWarning(WarningCode.IncorrectPassword, contract.Identification.ToString());
        }
    }
}
}
