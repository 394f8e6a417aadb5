/*
 * Shared accounting-plan check used by the BVR and IBAN validators. Each plan is paired with the
 * template whose Identification matches the plan's TemplateIdentification. A pair is kept only if
 * the template exists, is not obsolete and fails the caller's predicate. Each kept template
 * becomes one warning, carrying the caller's code, under name, then the template identification
 * (or "Default"), then "AccountingPlan".
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Implementation.Validation;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.Account.Validation
{
    internal static class CommonValidators
    {
        public static IValidationReport Validate
        (
            this IEnumerable<IAccountingPlan> plans,
            IEnumerable<IAccountingPlanTemplate> templates,
            Func<IAccountingPlanTemplate, IAccountingPlan, bool> isValidFunc,
            ValidationWarningCodes warningCode,
            IValidationReportFieldName name
        )
        {
            var factory = InterfaceProvider
                .Provide<IValidationReportFactory>();

            var warningTemplates = plans
                .Select
                (
                    plan => new
                    {
                        plan = plan,
                        template = templates.SingleOrDefault(templ => templ.Identification == plan.TemplateIdentification)
                    }
                )
                .Where
                (
                    tuple =>
                    {
                        var template = tuple.template;
                        var plan = tuple.plan;

                        // The && chain runs in order, so isValidFunc is called only with a
                        // non-null, non-obsolete template.
                        return template != null
                            && !template.Obsolete.ToValue()
                            && !isValidFunc(template, plan);
                    }
                )
                .Select(tuple => tuple.template)
                .ToList();

            if (warningTemplates.Any())
            {
                return factory
                    .Create
                    (
                        warningTemplates
                            .Select
                            (
                                template => name
                                    .Add(string.IsNullOrWhiteSpace(template.Identification)
                                        ? "Default"
                                        : template.Identification)
                                    .Add("AccountingPlan")
                                    .WithWarning(warningCode)
                            )
                            .ToArray()
                    );
            }

            // When no template fails, an empty report for the name is returned.
            return name.Empty();
        }
    }
}
