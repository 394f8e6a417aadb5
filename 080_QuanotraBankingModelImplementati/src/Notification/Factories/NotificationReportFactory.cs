/*
 * Creates a NotificationReport from an order id, a sequence of executed payments each paired with
 * an optional date, and a file name. All three are passed through unchanged.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Model.Notification;
using Quanotra.Banking.Model.Notification.Factories;

namespace Quanotra.Banking.Model.Implementation.Notification.Factories
{
  internal class NotificationReportFactory :
    INotificationReportFactory
  {
    public INotificationReport Create(Guid orderId, IEnumerable<Tuple<String, DateTime?>> executedPayments, String fileName)
    {
      return new Notification.NotificationReport(orderId, executedPayments, fileName);
    }
  }
}
