/*
 * Declares a check of one bank account against configuration, accounting plan templates, banking
 * services, transmission contracts, a reconciliation flag and a starting date, with the findings
 * returned as an IValidationReport.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Validation;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Account.Validation
{
    public interface IBankAccountValidator
    {
        IValidationReport Validate(IUserConfig config, IBankAccount bankAccount, IEnumerable<IAccountingPlanTemplate> templates, IEnumerable<IBankingService> services, IEnumerable<ITransmissionContract> contracts, bool reconciliationEnabled, DateTime startingDate);
    }
}
