/*
 * Links an order id to pairs of payment string and optional date, plus a file name.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Notification
{
    public interface INotificationReport
    {
        Guid OrderId { get; }

        IEnumerable<Tuple<string, DateTime?>> ExecutedPayments { get; }

        string FileName { get; }
    }
}
