/*
 * Loads the mandate for the command's issuer and, when one exists, hands it with the
 * synchronization URL to MandateHelper.ReaccountAll. Otherwise a SynchroNoMandate warning is
 * dispatched.
 */
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Model.Statement;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class ReaccountAllTransactionsCommandRunner : CommandRunner<ReaccountAllTransactionsCommand>
    {
        public override void Run()
        {
            var context = this.NewProcessingContext();
            var mandate = MandateHelper.Instance.LoadMandate(context, this.Command.UserConfig.Issuer, true);
            // Without a mandate the run returns before any reaccounting call.
            if (mandate == null)
            {
                this.DispatchWarning(Api.Responses.Enumerations.WarningCode.SynchroNoMandate, "No mandate has been found");
                return;
            }
            MandateHelper.Instance.ReaccountAll(context, this.Command.SynchroUrl, mandate);
        }
    }
}
