/*
 * Attaches existing payments, given by their identifications, to an order through the order
 * engine. When the command asks for an execution date, the payments are first moved to that date.
 */
using Quanotra.Banking.Engine.Payment;
using System.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class AddPaymentsCommandRunner : CommandRunner<AddPaymentsCommand>
    {
        public override void Run()
        {
            var paymentEngine = this.EngineProvider.Get<IPaymentEngine>();
            var orderEngine = this.EngineProvider.Get<IOrderEngine>();

            // A null date leaves the payments' dates untouched. When a date is set, it is changed
            // before the payments join the order.
            if (this.Command.RequestedExecutionDate != null)
            {
                paymentEngine.ChangePaymentsExecutionDate(
                    this.Command.UserConfig,
                    this.Command.PaymentsIdentifications.ToArray(),
                    this.Command.RequestedExecutionDate.Value);
            }

            orderEngine.AddPayments(
                this.Command.UserConfig,
                this.Command.OrderId,
                this.Command.PaymentsIdentifications.ToArray());
        }
    }
}
