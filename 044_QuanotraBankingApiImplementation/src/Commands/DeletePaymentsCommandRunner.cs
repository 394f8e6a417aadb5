/*
 * Deletes payments, first detaching each from its order and deleting any order left with no
 * payments.
 */
using Quanotra.Banking.Engine.Payment;
using System;
using System.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class DeletePaymentsCommandRunner : CommandRunner<DeletePaymentsCommand>
    {
        public override void Run()
        {
            var paymentEngine = this.EngineProvider.Get<IPaymentEngine>();
            var orderEngine = this.EngineProvider.Get<IOrderEngine>();

            // The query is deferred, so GetPaymentOrderId runs in the loop below, before
            // DeletePayments. Payments with no order are skipped there but are still deleted at
            // the end.
            var groups = this
                .Command.PaymentsIdentifications
                .Select(paymentId => new Tuple<string, Guid?>(paymentId, paymentEngine.GetPaymentOrderId(this.Command.UserConfig, paymentId)))
                .Where(tuple => tuple.Item2 != null)
                .GroupBy(tuple => tuple.Item2.Value);

            foreach (var group in groups)
            {
                orderEngine.RemovePayments(this.Command.UserConfig, group.Key, group.Select(tuple => tuple.Item1).ToArray());

                // The order is read back after the removal, and an empty payment list means the
                // order is deleted.
                if (!orderEngine.GetOrderInfo(this.Command.UserConfig, group.Key).Payments.Any())
                {
                    orderEngine.DeleteOrder(this.Command.UserConfig, group.Key);
                }
            }

            paymentEngine.DeletePayments(this.Command.UserConfig, this.Command.PaymentsIdentifications.ToArray());
        }
    }
}
