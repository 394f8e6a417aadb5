/*
 * Immutable report for one order: its id, a file name, and the executed payments as pairs of a
 * string and a nullable DateTime. The given sequence is kept as is, so a lazy query is evaluated
 * again on each enumeration.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Model.Notification;

namespace Quanotra.Banking.Model.Implementation.Notification
{
  internal class NotificationReport :
    INotificationReport
  {
    public NotificationReport(Guid orderId, IEnumerable<Tuple<String, DateTime?>> executedPayments, String fileName)
    {
      this.OrderId = orderId;
      this.ExecutedPayments = executedPayments;
      this.FileName = fileName;
    }

    public Guid OrderId { get; }
    public IEnumerable<Tuple<String, DateTime?>> ExecutedPayments { get; }
    public String FileName { get; }
  }
}
