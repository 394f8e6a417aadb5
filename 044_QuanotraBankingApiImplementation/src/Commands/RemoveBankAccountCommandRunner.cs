/*
 * Removes a bank account and the data that depends on it, in one runner call. The account is
 * removed first; for an IBAN account this includes every linked BVR account, removed recursively
 * through the same method. Statements are then reconciled, and the shared piece counter is saved.
 * An IBAN account is refused while unarchived orders or unterminated payments still reference it.
 * Services are deleted before each account, and removal of the bank is attempted after it.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation;
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Exceptions;
using Quanotra.Banking.Engine;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Storage;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Class implementing the remove bank account command runner
    /// </summary>
    internal class RemoveBankAccountCommandRunner : CommandRunner<RemoveBankAccountCommand>
    {

        /// <summary>
        /// Runs the command
        /// </summary>
        public override void Run()
        {
            // The counter is attached to the context so that helpers receiving the context share
            // it. It is saved only if every earlier step returned without throwing.
            PieceNumberCounter counter = new PieceNumberCounter(this.Command.UserConfig, this.Settings);
            ProcessingContext context = this.NewProcessingContext().WithPieceCounter(counter);

            this.RemoveAccount(context, this.Command.AccountId);
            // Runs after all deletions, so reconciliation sees the final set of accounts.
            ReconciliationHelper.Instance.UpdateStatements(context);

            counter.Save();
        }

        /// <summary>
        /// Remove the bank account
        /// </summary>
        /// <param name="context">The processing context</param>
        /// <param name="accountId">The id of the account to remove</param>
        private void RemoveAccount(ProcessingContext context, Guid accountId)
        {
            var bankAccountEngine = this.EngineProvider.Get<IBankAccountEngine>();
            var orderEngine = this.EngineProvider.Get<IOrderEngine>();
            var paymentEngine = this.EngineProvider.Get<IPaymentEngine>();

            var account = bankAccountEngine.GetAccount(this.Command.UserConfig, accountId);

            // Both link checks run before anything is deleted, so a refused IBAN account leaves
            // its BVR accounts and services untouched.
            if (account.Type == BankAccountType.Iban)
            {
                if (orderEngine.UnarchivedOrdersWithIbanAccountIdExist(this.Command.UserConfig, accountId))
                {
                    throw new AccountException("Could not delete bank account because an unarchived order is linked with", AccountException.Errors.LinkedToOrder);
                }

                if (paymentEngine.UnterminatedPaymentsWithIbanAccountIdExist(this.Command.UserConfig, accountId))
                {
                    throw new AccountException("Could not delete bank account because an unterminated (accepted or released) payment is linked with", AccountException.Errors.LinkedToPayment);
                }

                // The linked BVR accounts are looked up by the IBAN account's Identification, not
                // by accountId. Each one goes through the BVR branch, including its own bank
                // removal attempt.
                var bvrAccounts = bankAccountEngine.GetBvrAccountsWithIbanId(this.Command.UserConfig, account.Identification);
                foreach (var bvrAccount in bvrAccounts)
                {
                    this.RemoveAccount(context, bvrAccount);
                }

                this.TryRemoveServices(accountId);

                bankAccountEngine.DeleteAccount(this.Command.UserConfig, accountId);
            }
            else if (account.Type == BankAccountType.Bvr)
            {
                this.TryRemoveServices(accountId);

                // The BVR number and QR-IBAN are read before deletion so they can be used
                // afterwards to revalidate matching BVRs.
                var bvrNumber = ((IBvrAccount)account).BvrNumber;
                var qrIban = ((IBvrAccount)account).QrIban;
                bankAccountEngine.DeleteAccount(this.Command.UserConfig, accountId);
                BvrsHelper.Instance.CompleteAndUpdateBvrsValidation(context, bvrNumber, qrIban);
            }

            // Runs for every account type, including types matched by neither branch, in which
            // case this is the only step taken.
            if (account.BankId != null)
            {
                BankingHelper.Instance.TryRemoveBank(context, account.BankId.Value);
            }
        }

        /// <summary>
        /// Tests if the account has services and remove them
        /// </summary>
        /// <param name="accountId">The account id to test</param>
        private void TryRemoveServices(Guid accountId)
        {
            var bankingServiceEngine = this.EngineProvider.Get<IBankingServiceEngine>();

            // Each service is deleted by the combination of bank account id, contract id and
            // service.
            var services = bankingServiceEngine.GetServicesFromBankAccount(this.Command.UserConfig, accountId);

            foreach (var service in services)
            {
                bankingServiceEngine.DeleteService(this.Command.UserConfig, service.BankAccountId, service.ContractId, service.Service);
            }
        }
    }
}
