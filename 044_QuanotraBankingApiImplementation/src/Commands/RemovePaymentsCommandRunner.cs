/*
 * Takes payments out of an order, then reloads each of those payments and runs CompleteAndValidate
 * on them.
 */
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using System.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class RemovePaymentsCommandRunner : CommandRunner<RemovePaymentsCommand>
    {
        public override void Run()
        {
            this.WriteToStore(this.NewProcessingContext());
        }

        private void WriteToStore(ProcessingContext context)
        {
            var orderEngine = this.EngineProvider.Get<IOrderEngine>();
            var paymentEngine = this.EngineProvider.Get<IPaymentEngine>();

            orderEngine.RemovePayments(this.Command.UserConfig, this.Command.OrderId, this.Command.PaymentsIdentifications.ToArray());

            // Payments are read after RemovePayments, so CompleteAndValidate receives them as
            // stored once they are detached. One GetPayment call is made per identification.
            var payments = this.Command.PaymentsIdentifications.Select(paymentId => paymentEngine.GetPayment(this.Command.UserConfig, paymentId)).ToList();

            payments.CompleteAndValidate(context);
        }
    }
}
