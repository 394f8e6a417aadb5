/*
 * Turns a flat set of status reports into one summary per order, grouping by order identifier and
 * sorting each report's payment identification into the accepted or rejected list. One shared
 * instance is handed out through Instance and created on first access.
 */
using System.Collections.Generic;
using Quanotra.Banking.Model.StatusReport;
using Quanotra.Banking.Api.Responses;
using System.Linq;
using System;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal class StatusReportsHelper
    {
        #region Singleton

        static StatusReportsHelper instance;

        /// <summary>
        /// The result is lazy: nothing is grouped until it is enumerated, each enumeration groups
        /// again, and summaries come out in the order each OrderId first appears. For example,
        /// reports A(order 1, Accepted), B(order 2, Rejected), C(order 1, Rejected) give order 1
        /// with A accepted and C rejected, then order 2 with B rejected.
        /// </summary>
        public IEnumerable<OrderStatusSummary> GetOrderStatusSummaries(IUserConfig config, IEnumerable<IStatusReport> statusReports)
        {
            foreach (var group in statusReports.GroupBy(sr => sr.OrderId))
            {
                var summary = new OrderStatusSummary(group.Key);

                foreach (var statusReport in group)
                {
                    // Only Accepted and Rejected are counted; any other report type adds nothing, so an
                    // order with only such reports yields an empty summary.
                    switch (statusReport.Type)
                    {
                        case StatusReportTypes.Accepted:
                            summary.AddAcceptedPayments(statusReport.PaymentIdentification);
                            break;
                        case StatusReportTypes.Rejected:
                            summary.AddRejectedPayments(statusReport.PaymentIdentification);
                            break;
                    }
                }

                yield return summary;
            }
        }

        public static StatusReportsHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StatusReportsHelper();
                }

                return instance;
            }
        }

        StatusReportsHelper()
        {
        }

        #endregion

    }
}
