/*
 * Stores a new reconciliation starting date in the user's settings, then recomputes statements and
 * bank account validation through the helpers. The context carries a fresh piece-number counter,
 * which is saved afterwards.
 */
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Base.Extensions;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class ModifyReconciliationStartingDateCommandRunner : CommandRunner<ModifyReconciliationStartingDateCommand>
    {
        public override void Run()
        {
            var newBalanceCounter = new Helpers.Reconciliation.PieceNumberCounter(this.Command.UserConfig, this.Settings);
            var context = this.NewProcessingContext().WithPieceCounter(newBalanceCounter);
            this.Modify(context);
            newBalanceCounter.Save();
        }

        private void Modify(ProcessingContext context)
        {
            this.Settings.Set(
                this.Command.UserConfig,
                "Reconciliation.StartingDate",
                this.Command.StartingDate.Print(null),
                true);
            ReconciliationHelper.Instance.UpdateStatements(context, null, null);
            BankAccountHelper.Instance.UpdateBankAccountsValidation(context, null);
        }
    }
}
