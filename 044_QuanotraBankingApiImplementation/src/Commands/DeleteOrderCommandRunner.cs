/*
 * Deletes an order and reports what happens to its payments. It gathers the order's payments
 * across every PaymentStatus value and deletes the order. It then adds notifications for the
 * payments' identifications under "Orders-Payments" and runs CompleteAndValidate on them with a
 * new processing context.
 */
using System.Linq;
using Quanotra.Banking.Engine.Notification;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class DeleteOrderCommandRunner : CommandRunner<DeleteOrderCommand>
    {
        public override void Run()
        {
            this.WriteToStore(this.NewProcessingContext());
        }

        private void WriteToStore(ProcessingContext context)
        {
            var orderEngine = EngineProvider.Get<IOrderEngine>();
            var notificationEngine = EngineProvider.Get<INotificationEngine>();
            // The engine is queried once per status value and the result is materialised with
            // ToList before DeleteOrder runs, so the notification and validation steps work on
            // this fixed list.
            var payments = Enum.GetValues<PaymentStatus>().SelectMany(status => orderEngine.GetPaymentsFromOrder(this.Command.UserConfig, this.Command.OrderId, status)).ToList();

            orderEngine.DeleteOrder(this.Command.UserConfig, this.Command.OrderId);
            notificationEngine.AddElementsNotifications(this.Command.UserConfig, "Orders-Payments", payments.Select(payment => payment.Identification).ToArray());
            payments.CompleteAndValidate(context);
        }
    }
}
