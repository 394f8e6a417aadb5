/*
 * Collects, for one order, the identifications of payments reported as accepted and as rejected,
 * keeping them in two lists that callers append to through the Add methods and read back through
 * IEnumerable properties.
 */
using System.Collections.Generic;
using Quanotra.Banking.Model.StatusReport;
using Quanotra.Banking.Api.Responses;
using System;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal class OrderStatusSummary
    {
        #region Properties

        public OrderStatusSummary(Guid orderId)
            : this(orderId, new List<string>(), new List<string>())
        {
        }

        /// <summary>
        /// Both sequences must really be List&lt;string&gt; instances because they are cast, not
        /// copied; anything else throws InvalidCastException, and the summary then shares and
        /// changes the caller's lists.
        /// </summary>
        public OrderStatusSummary(Guid orderId, IEnumerable<string> acceptedPayments, IEnumerable<string> rejectedPayments)
        {
            OrderId = orderId;
            this.acceptedPayments = (List<string>)acceptedPayments;
            this.rejectedPayments = (List<string>)rejectedPayments;
        }

        public void AddAcceptedPayments(params string[] paymentIdentifications)
        {
            // Appends in call order and keeps duplicates; calling with no arguments adds nothing.
            acceptedPayments.AddRange(paymentIdentifications);
        }

        public void AddRejectedPayments(params string[] paymentIdentifications)
        {
            rejectedPayments.AddRange(paymentIdentifications);
        }

        public Guid OrderId { get; }
        public IEnumerable<string> AcceptedPayments { get { return acceptedPayments; } }
        public IEnumerable<string> RejectedPayments { get { return rejectedPayments; } }
        #endregion

        #region Fields
        List<string> acceptedPayments;
        List<string> rejectedPayments;
        #endregion

    }
}
