/*
 * Builds a notification report from an order id, executed payment entries and a file name.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Notification.Factories
{
    public interface INotificationReportFactory
    {
        INotificationReport Create(Guid orderId, IEnumerable<Tuple<string, DateTime?>> executedPayments, string fileName);
    }
}
