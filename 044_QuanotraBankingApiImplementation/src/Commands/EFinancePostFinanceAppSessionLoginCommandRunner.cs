/*
 * Completes a PostFinance App login by running phase two on the session from the command. When
 * phase two yields a session, it is saved on the command's contract. LoginException and
 * SessionExpiredException are logged and reported as warnings instead of being thrown; any other
 * exception leaves Run.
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
    internal class EFinancePostFinanceAppSessionLoginCommandRunner : CommandRunner<EFinancePostFinanceAppSessionLoginCommand>
    {
        public override void Run()
        {
            var signer = InterfaceProvider.Provide<IEFinanceSigner>();
            ILoginSession session = null;
            var transmissionContractEngine = EngineProvider.Get<ITransmissionContractEngine>();

            try
            {
                session = signer.PostFinanceAppLoginPhase2(this.Command.UserConfig, this.Command.Session, this.Token).RunSync();
            }
            catch (LoginException)
            {
                Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - The pin is incorrect");
                this.DispatchWarning(WarningCode.IncorrectPassword, "The pin is incorrect");
            }
            catch (SessionExpiredException)
            {
                Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - The session has expired");
                this.DispatchWarning(WarningCode.SessionExpired, "The session has expired");
            }

            // A null session results both from a caught exception and from phase two returning
            // null. Either way the timeout warning is dispatched, so an expired session gives
            // SessionExpired followed by UserConnectionTimeout.
            if (session != null)
            {
                transmissionContractEngine.SaveSession(this.Command.UserConfig, this.Command.ContractId, session);
            }
            else
            {
                this.DispatchWarning(WarningCode.UserConnectionTimeout, "The PostFinance App connection timeout has expired. Please try it again.");
            }
        }
    }
}
