/*
 * Creates field names from no level, one level or a sequence of levels; Empty builds a new
 * nameless instance on every read, and its ToString is the empty string.
 */
using System.Collections;
using System.Collections.Generic;

using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;

namespace Quanotra.Banking.Model.Implementation.Validation.Factories
{
    internal class ValidationReportFieldNameFactory : IValidationReportFieldNameFactory
    {
        /// <summary>
        /// The sequence is stored as given, not copied.
        /// </summary>
        public IValidationReportFieldName Create(IEnumerable<string> levels)
        {
            return new ValidationReportFieldName(levels);
        }

        public IValidationReportFieldName Create(string level)
        {
            return new ValidationReportFieldName(level);
        }

        public IValidationReportFieldName Empty
        {
            get
            {
                return new ValidationReportFieldName();
            }
        }
    }
}
