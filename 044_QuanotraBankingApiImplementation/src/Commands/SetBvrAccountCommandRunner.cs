/*
 * Creates or updates a BVR account from the command. Run checks whether the account identification
 * already exists and picks the create or modify path. Both paths canonicalize the account, fill in
 * bank and party data, validate it and write it through the bank account engine. They then
 * revalidate BVRs for the account's BvrNumber and QrIban and refresh statements. A single piece
 * number counter travels in the shared context and is saved at the end.
 */
using System.Linq;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Model.Notification.Factories;
using Quanotra.Banking.Model.Pay;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Engine.Bvr;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	internal class SetBvrAccountCommandRunner : CommandRunner<SetBvrAccountCommand>
	{
		public override void Run()
		{
			var counter = new PieceNumberCounter(Command.UserConfig, Settings);
			var context = NewProcessingContext().WithPieceCounter(counter);

			var engine = EngineProvider.Get<IBankAccountEngine>();
			if (!engine.AccountExists(this.Command.UserConfig, this.Command.Account.Identification))
			{
				NewBvrAccount(context);
			}

			else
			{
				ModifyBvrAccount(context);
			}

			// Reached only when the chosen path completes; an exception leaves the counter
			// unsaved.
			counter.Save();
		}

		private void NewBvrAccount(ProcessingContext context)
		{
			var engine = EngineProvider.Get<IBankAccountEngine>();

			// A new BVR account copies its bank id and branch from the IBAN account named by
			// IbanAccountId.
			var mainAccount = engine.GetAccount(this.Command.UserConfig, (this.Command.Account as IBvrAccount).IbanAccountId);

			IBankAccount newAccount =
				this.Command.Account
					.WithCanonicalization()
					.WithBank(mainAccount.BankId, mainAccount.BankBranch)
					.WithNewDefaultAccountingPlan()
					.WithAccountingPlansFromTemplates(this.Command.UserConfig, EngineProvider)
					.WithGeneratedParty()
					.Validate(context);

			engine.CreateAccount(this.Command.UserConfig, newAccount);

			// Reads the account back from the engine and takes its BvrNumber and QrIban for BVR
			// revalidation.
			var createdAccount = engine.GetAccount(this.Command.UserConfig, newAccount.Identification) as IBvrAccount;

			BvrsHelper.Instance.CompleteAndUpdateBvrsValidation(context, createdAccount.BvrNumber, createdAccount.QrIban);
			ReconciliationHelper.Instance.UpdateStatements(context);
		}

		private void ModifyBvrAccount(ProcessingContext context)
		{
			var engine = EngineProvider.Get<IBankAccountEngine>();
			var previousAccount = this.Command.Account as IBvrAccount;
			// Only the IBAN of this main account is used, to guess the bank code type of the
			// canonicalized branch.
			var mainAccount = engine.GetAccount(this.Command.UserConfig, (this.Command.Account as IBvrAccount).IbanAccountId) as IIbanAccount;

			var account = this.Command.Account
				.WithCanonicalization()
				.WithBank(previousAccount.BankId, PaymentsExtensions.GuessBankCodeType(previousAccount.BankBranch.WithCanonicalization(), this.Command.UserConfig, mainAccount.Iban))
				.WithGeneratedParty()
				.Validate(context)
				as IBvrAccount;

			// Each accounting plan is cast with as, so a plan that is not an IBvrAccountingPlan is
			// passed as null.
			engine.ModifyBvrAccount(this.Command.UserConfig, account.Identification, account.Title, account.Description,
								account.QrIban, account.BankBranch, account.CresusFilePrefix,
								account.ReferenceFormat, account.Party, account.BeneficiaryName, account.BeneficiaryAddress, account.ImportPath, account.AccountingPlans.Select(plan => plan as IBvrAccountingPlan), account.DefaultAccountingPlan as IBvrAccountingPlan, account.Validation);

			BvrsHelper.Instance.CompleteAndUpdateBvrsValidation(context, account.BvrNumber, account.QrIban);
			ReconciliationHelper.Instance.UpdateStatements(context);
		}
	}
}
