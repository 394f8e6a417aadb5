/*
 * Finishes a PostFinance ID login by sending the challenge and passcode from the command to phase
 * two and saving the returned session on the contract. There is no timeout warning here: an
 * incorrect passcode or an expired session is logged and dispatched as a warning, and Run returns
 * without saving anything.
 */
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Transmission.PostFinance;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class EFinancePostFinanceIdPasscodeLoginCommandRunner : CommandRunner<EFinancePostFinanceIdPasscodeLoginCommand>
    {
        public override void Run()
        {
            var signer = InterfaceProvider.Provide<IEFinanceSigner>();
            var transmissionContractEngine = EngineProvider.Get<ITransmissionContractEngine>();

            try
            {
                var session = signer.PostFinanceIdLoginPhase2(this.Command.UserConfig, this.Command.Challenge, this.Command.Passcode, this.Token).RunSync();
                // SaveSession runs only when phase two returned without throwing; the session it
                // returned is passed on unchecked.
                transmissionContractEngine.SaveSession(this.Command.UserConfig, this.Command.ContractId, session);
            }
            catch (LoginException)
            {
                Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - The passcode is incorrect");
                this.DispatchWarning(WarningCode.IncorrectPassword, "The passcode is incorrect");
            }
            catch (SessionExpiredException)
            {
                Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - The session has expired");
                this.DispatchWarning(WarningCode.SessionExpired, "The session has expired");
            }
        }
    }
}
