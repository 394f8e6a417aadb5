/*
 * Creates validation reports in the shapes callers need: empty, only warnings, only errors,
 * combined from several reports, or built from given lists. The base class receives converters
 * that map the field name and message interfaces to their concrete classes.
 */
using System.Collections.Generic;

using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;

namespace Quanotra.Banking.Model.Implementation.Validation.Factories
{
    internal class ValidationReportFactory
        : Factory<IValidationReport, ValidationReport>, IValidationReportFactory, IJsonSerializable<IValidationReport>
    {
        public ValidationReportFactory()
            : base
            (
                new InterfaceConverter<IValidationReportFieldName, ValidationReportFieldName>(),
                new InterfaceConverter<IValidationReportMessage, ValidationReportMessage>()
            )
        {
        }

        public IValidationReport Create()
        {
            return new ValidationReport();
        }

        /// <summary>
        /// The params array itself becomes the warnings, paired with a new empty error list.
        /// </summary>
        public IValidationReport CreateWithWarnings(params IValidationReportMessage[] warnings)
        {
            return new ValidationReport(warnings, new List<IValidationReportMessage>());
        }

        public IValidationReport CreateWithErrors(params IValidationReportMessage[] errors)
        {
            return new ValidationReport(new List<IValidationReportMessage>(), errors);
        }

        /// <summary>
        /// Combines reports by plain concatenation, skipping null reports and keeping duplicates,
        /// unlike ValidationReport.Merge.
        /// </summary>
        public IValidationReport Create(params IValidationReport[] reports)
        {
            return new ValidationReport(reports);
        }

        public IValidationReport Create(IEnumerable<IValidationReportMessage> warnings, IEnumerable<IValidationReportMessage> errors)
        {
            return new ValidationReport(warnings, errors);
        }

        /// <summary>
        /// Builds a new report on every read, so no empty instance is shared between callers.
        /// </summary>
        public IValidationReport Empty
        {
            get
            {
                return new ValidationReport();
            }
        }
    }
}
