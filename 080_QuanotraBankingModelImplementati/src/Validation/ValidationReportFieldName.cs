/*
 * Builds dotted field paths from levels; Add and Index return new names and leave the receiver
 * unchanged. For example, new ValidationReportFieldName("payments").Index(2).Add("amount") prints
 * as payments.2.amount.
 */
using System.Collections.Generic;
using System.Linq;

using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.Model.Implementation.Validation
{
    internal class ValidationReportFieldName
        : IValidationReportFieldName
    {
        public ValidationReportFieldName()
            : this(new List<string>())
        {
        }

        public ValidationReportFieldName(string level)
            : this(new List<string>() { level })
        {
        }

        public ValidationReportFieldName(IEnumerable<string> levels)
        {
            this.Levels = levels;
        }

        public IValidationReportFieldName Add(string level)
        {
            // ToList copies the combined levels, so the new name does not re-read the old sequence
            // later.
            return new ValidationReportFieldName(this.Levels.Concat(new List<string>() { level }).ToList());
        }

        public IValidationReportFieldName Index(int index)
        {
            return Add(index.ToString());
        }

        public override string ToString()
        {
            return string.Join(".", this.Levels);
        }

        private readonly IEnumerable<string> Levels;
    }
}
