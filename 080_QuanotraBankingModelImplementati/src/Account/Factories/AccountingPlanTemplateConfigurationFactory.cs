/*
 * Creates AccountingPlanTemplateConfiguration objects from three flags.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
    internal class AccountingPlanTemplateConfigurationFactory : Factory<IAccountingPlanTemplateConfiguration, AccountingPlanTemplateConfiguration>, IAccountingPlanTemplateConfigurationFactory
    {
        /// <summary>
        /// Forwards the flags in the order the constructor takes them: VAT handling, analytic
        /// handling, then isTdfn.
        /// </summary>
        public IAccountingPlanTemplateConfiguration Create(bool vatHandled, bool analyticHandled, bool isTdfn)
        {
            return new AccountingPlanTemplateConfiguration(vatHandled, analyticHandled, isTdfn);
        }
    }
}
