/*
 * Completes a PostFinance Mobile ID login by running phase two on the session carried by the
 * command. When phase two yields a session, it is saved on the command's contract. A
 * LoginException or a SessionExpiredException is logged and turned into a warning instead of
 * propagating; any other exception escapes Run.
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
    internal class EFinanceMobileIdSessionLoginCommandRunner : CommandRunner<EFinanceMobileIdSessionLoginCommand>
    {
        public override void Run()
        {
            var signer = InterfaceProvider.Provide<IEFinanceSigner>();
            ILoginSession session = null;
            var transmissionContractEngine = EngineProvider.Get<ITransmissionContractEngine>();

            try
            {
                session = signer.MobileIdLoginPhase2(this.Command.UserConfig, this.Command.Session, this.Token).RunSync();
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

            // The session stays null when either exception was caught or when phase two returned
            // null. In every such case a timeout warning follows, so a wrong pin dispatches two
            // warnings: IncorrectPassword and then UserConnectionTimeout.
            if (session != null)
            {
                transmissionContractEngine.SaveSession(this.Command.UserConfig, this.Command.ContractId, session);
            }
            else
            {
                this.DispatchWarning(WarningCode.UserConnectionTimeout, "The PostFinance Mobile connection timeout has expired. Please try it again.");
            }
        }
    }
}
