/*
 * Refreshes accounting plans from their templates, then completes and revalidates every pending
 * payment. Both steps run under one processing context that carries a piece number counter.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	internal class CheckAccountingPlanTemplatesCommandRunner : CommandRunner<CheckAccountingPlanTemplatesCommand>
	{
		public override void Run()
		{
			var counter = new PieceNumberCounter(Command.UserConfig, Settings);
			var context = NewProcessingContext().WithPieceCounter(counter);

			AccountingPlansHelper.Instance.UpdateAccountingPlanTemplates(context);
			EngineProvider.Get<IPaymentEngine>().GetPendingPayments(context.Config).CompleteAndValidate(context);

			// The counter is saved only after both steps succeed; an exception from either step
			// skips the save.
			counter.Save();
		}
	}
}
