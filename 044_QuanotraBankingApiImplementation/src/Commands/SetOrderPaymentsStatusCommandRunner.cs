/*
 * Sets the status of payments inside their orders. When the command names an order, all its
 * identifications are applied to that order. Otherwise each payment's order is looked up, and
 * payments are grouped so every order receives one status call for its own payments.
 * ChangeOrderPaymentsStatus maps the requested status to the matching order engine call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class SetOrderPaymentsStatusCommandRunner : CommandRunner<SetOrderPaymentsStatusCommand>
    {
        public override void Run()
        {
            var context = NewProcessingContext();

            // A given OrderId is used as is, and the payments are not checked against it here.
            if (this.Command.OrderId != null)
            {
                this.ChangeOrderPaymentsStatus(context, this.Command.OrderId.Value, this.Command.PaymentsIdentifications);
                return;
            }

            var paymentEngine = context.Provider.Get<IPaymentEngine>();

            // Example: if p1 and p3 are in order A and p2 is in no order, the result is one group
            // A with [p1, p3], and p2 is dropped. ToList runs every lookup before any status is
            // changed.
            var ordersWithPayments = this
                .Command.PaymentsIdentifications
                .Select(paymentId =>
                    new
                    {
                        PaymentId = paymentId,
                        OrderId = paymentEngine.GetPaymentOrderId(context.Config, paymentId)
                    })
                .Where(paymentWithOrder => paymentWithOrder.OrderId != null)
                .GroupBy(paymentWithOrder => paymentWithOrder.OrderId.Value)
                .ToList();

            foreach (var orderWithPayment in ordersWithPayments)
            {
                this.ChangeOrderPaymentsStatus(
                    context,
                    orderWithPayment.Key,
                    orderWithPayment.Select(orderWithPayment => orderWithPayment.PaymentId).ToList());
            }
        }

        private void ChangeOrderPaymentsStatus(ProcessingContext context, Guid orderId, IEnumerable<string> paymentsIdentifications)
        {
            var orderEngine = context.Provider.Get<IOrderEngine>();
            var bankAccountEngine = context.Provider.Get<IBankAccountEngine>();

            // Only Accepted, Rejected and Executed lead to a call. Any other status leaves the
            // payments unchanged.
            switch (this.Command.Status)
            {
                case PaymentStatus.Accepted:
                    // Acceptance needs no account data, and null is passed as the third argument.
                    orderEngine.SetPaymentsAccepted(context.Config, orderId, null, paymentsIdentifications.ToArray());
                    break;

                case PaymentStatus.Rejected:
                    // Rejection and execution read the order's IBAN account to pass its IBAN,
                    // title and reconciliation setting. An empty list is passed for the parameter
                    // after them.
                    var rejectionOrderInfo = orderEngine.GetOrderInfo(context.Config, orderId);

                    var rejectionIbanAccount = bankAccountEngine
                        .GetAccount(context.Config, rejectionOrderInfo.IbanAccountId) as IIbanAccount;

                    orderEngine.SetPaymentsRejected(
                        context.Config,
                        orderId,
                        rejectionIbanAccount.Iban,
                        rejectionIbanAccount.Title,
                        rejectionIbanAccount.IsReconciliationEnabled(context),
                        new List<string>(),
                        paymentsIdentifications.ToArray());
                    break;

                case PaymentStatus.Executed:
                    var executionOrderInfo = orderEngine.GetOrderInfo(context.Config, orderId);

                    var executionIbanAccount = bankAccountEngine
                        .GetAccount(context.Config, executionOrderInfo.IbanAccountId) as IIbanAccount;

                    // Each payment is paired with a null DateTime? in the array passed as the last
                    // argument.
                    orderEngine.SetPaymentsExecuted(
                        context.Config,
                        orderId,
                        executionIbanAccount.Iban,
                        executionIbanAccount.Title,
                        executionIbanAccount.IsReconciliationEnabled(context),
                        new List<string>(),
                        paymentsIdentifications
                            .Select(paymentId => new Tuple<string, DateTime?>(paymentId, null))
                            .ToArray());
                    break;
            }
        }
    }
}
