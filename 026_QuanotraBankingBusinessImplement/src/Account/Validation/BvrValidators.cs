/*
 * Checks a BVR account's accounting plans when reconciliation is enabled and returns a validation
 * report rooted at the "Account" field name. Validate resolves the field name and report factory
 * through InterfaceProvider, then calls ValidateOnReconciliation. That method hands the plans, the
 * templates and a predicate to CommonValidators.Validate, which issues
 * IncompleteBvrAccountingSettings for each failing plan.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Implementation.Validation;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Implementation.Account.Validation
{
    internal static class BvrValidators
    {
        public static IValidationReport Validate
        (
            this IBvrAccount bvrAccount,
            IUserConfig config,
            IEnumerable<IAccountingPlanTemplate> templates,
            IEnumerable<IBankingService> services,
            IEnumerable<ITransmissionContract> contracts,
            bool reconciliationEnabled,
            DateTime startingDate
        )
        {
            var name = InterfaceProvider
                .Provide<IValidationReportFieldNameFactory>()
                .Create("Account");

            var factory = InterfaceProvider
                .Provide<IValidationReportFactory>();

            // When AccountingPlans is null, the ?. operator passes null to the factory as the only
            // report argument.
            return factory.Create
            (
                bvrAccount.AccountingPlans?.ValidateOnReconciliation(config, reconciliationEnabled, templates, startingDate, name.Add(nameof(IBankAccount.AccountingPlans)))
            );
        }

        private static IValidationReport ValidateOnReconciliation
        (
            this IEnumerable<IAccountingPlan> plans,
            IUserConfig config,
            bool reconciliationEnabled,
            IEnumerable<IAccountingPlanTemplate> templates,
            DateTime startingDate,
            IValidationReportFieldName name
        )
        {
            // With reconciliation disabled, no plan is inspected and an empty report for the name
            // is returned.
            return reconciliationEnabled
                ? plans.Validate
                (
                    templates,
                    (template, plan) =>
                    {
                        // A plan is valid when its template ended before startingDate, or when its
                        // TransitIssuedCredits setting is complete. For example, EndDate
                        // 2018-12-31 with startingDate 2019-01-01 gives CompareTo < 0, so no
                        // warning is raised.
                        var swissPlan = plan as IBvrAccountingPlan;

                        return template.EndDate.CompareTo(startingDate) < 0
                            || !swissPlan.TransitIssuedCredits.IsIncomplete();
                    },
                    ValidationWarningCodes.IncompleteBvrAccountingSettings,
                    name
                )
                : name.Empty();
        }
    }
}
