/*
 * Executes an ImportPaymentsCommand as a fixed sequence: verify the optional bank account, create
 * the new payments, create the order, then attach the payments and commit the order. Each step
 * fetches its engine from EngineProvider and works under the command's user config, and the order
 * has to exist before payments can be added to it.
 */
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Payment;
using System.Linq;
using System.Threading.Tasks;
using static Quanotra.Banking.Api.Exceptions.AccountException;
using System.Collections.Generic;
using Quanotra.Banking.Api.Responses;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class ImportPaymentsCommandRunner : CommandRunner<ImportPaymentsCommand>
    {
        
        public override void Run()
        {
            // A null account id skips the check; an unknown account throws before any payment or
            // order is created.
            if (Command.IbanAccountId != null && !AccountExists(Command.IbanAccountId.Value))
            {
                throw new AccountException("Banking account does not exist", Errors.CreationFailed);
            }

            var payments = CreatePayments();

            CreateOrder();

            AddPayments(payments.Select(p => p.Identification));
        }
        

        private IEnumerable<IAtomicPayment> CreatePayments()
        {
            var engine = EngineProvider.Get<IPaymentEngine>();

            // ToArray runs the validation once, so the same array is handed to the engine and
            // returned; the predicate is true only for payments whose identification the engine
            // doesn't already hold.
            var paymentItems = Command
                .Payments
                .AddTypeAndValidate(
                    Command.UserConfig, 
                    DispatchEvent,
                    payment => !engine.PaymentExists(Command.UserConfig, payment.Identification)
                ).ToArray();

            engine.CreatePayments(Command.UserConfig, paymentItems);

            return paymentItems;
        }

        private void CreateOrder()
        {
            var orderEngine = EngineProvider.Get<IOrderEngine>();

            orderEngine.CreateOrder(
                Command.UserConfig,
                Command.OrderId,
                Command.IbanAccountId,
                "-",
                "",
                isSalary: Command.IsSalary,
                batchBooking: Command.BatchBooking,
                adviceMode: Command.AdviceMode,
                checkFormat: false);
        }

        private void AddPayments(IEnumerable<string> payments)
        {
            var orderEngine = EngineProvider.Get<IOrderEngine>();

            orderEngine.AddPayments(Command.UserConfig, Command.OrderId, payments.ToArray());
            // The commit follows directly on adding the payments, so the order leaves this runner
            // already committed.
            orderEngine.CommitOrder(Command.UserConfig, Command.OrderId);
        }

        private bool AccountExists(System.Guid accountId)
        {
            var engine = EngineProvider.Get<IBankAccountEngine>();
            return engine.AccountExists(Command.UserConfig, accountId);
        }

    }
}
