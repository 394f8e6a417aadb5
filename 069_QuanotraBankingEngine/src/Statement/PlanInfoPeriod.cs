/*
 * Record of one accounting period's number and optional start date, copied from IAccountingPeriod;
 * as a record, two instances with equal values compare equal.
 */
using Quanotra.Banking.Model.Account;
using System;

namespace Quanotra.Banking.Engine.Statement
{
    public sealed record PlanInfoPeriod(string Number, DateTime? StartDate)
    {
        public static PlanInfoPeriod FromAccountingPeriod(IAccountingPeriod period)
        {
            return new PlanInfoPeriod(
                period.Number,
                period.StartDate
                );
        }
    }
}
