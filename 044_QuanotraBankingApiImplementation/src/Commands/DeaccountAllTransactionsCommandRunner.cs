/*
 * Loads the mandate for the command's issuer and, when one exists, passes it with the
 * synchronization URL to MandateHelper.DeaccountAll. Without a mandate the run dispatches a
 * SynchroNoMandate warning and ends.
 */
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Model.Statement;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class DeaccountAllTransactionsCommandRunner : CommandRunner<DeaccountAllTransactionsCommand>
    {
        public override void Run()
        {
            var context = this.NewProcessingContext();
            var mandate = MandateHelper.Instance.LoadMandate(context, this.Command.UserConfig.Issuer, true);
            // A null mandate returns before any deaccounting call, so nothing in the store is
            // touched in that case.
            if (mandate == null)
            {
                this.DispatchWarning(Api.Responses.Enumerations.WarningCode.SynchroNoMandate, "No mandate has been found");
                return;
            }
            MandateHelper.Instance.DeaccountAll(context, this.Command.SynchroUrl, mandate);
        }
    }
}
