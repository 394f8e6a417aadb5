/*
 * Holds warning and error messages and lets reports be combined, compared and merged. Merge drops
 * messages whose field name, code and additional info repeat, while the combining constructor
 * keeps every message.
 */
using System.Collections.Generic;
using System.Linq;

using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.Model.Implementation.Validation
{
    internal class ValidationReport
        : IValidationReport
    {
        public ValidationReport()
            : this(new List<ValidationReportMessage>(), new List<ValidationReportMessage>())
        {
        }

        public ValidationReport(IEnumerable<IValidationReportMessage> warnings, IEnumerable<IValidationReportMessage> errors)
        {
            this.Warnings = warnings;
            this.Errors = errors;
        }

        /// <summary>
        /// Null reports are skipped, but the array itself must not be null; ToList takes a snapshot
        /// of the messages at construction.
        /// </summary>
        public ValidationReport(params IValidationReport[] reports)
            : this
            (
                reports.Where(r => r != null).SelectMany(r => r.Warnings).ToList(),
                reports.Where(r => r != null).SelectMany(r => r.Errors).ToList()
            )
        {
        }

        public bool IsEqual(IValidationReport report)
        {
            return report != null
                && AreEqual(this.Errors, report.Errors)
                && AreEqual(this.Warnings, report.Warnings);
        }

        /// <summary>
        /// report must not be null. The grouping key joins the three texts, with null counting as
        /// empty, and the first message for each key wins; the result is not materialized, so it is
        /// recomputed on each enumeration.
        /// </summary>
        public IValidationReport Merge(IValidationReport report)
        {
            return new ValidationReport
            (
                this.Warnings.Concat(report.Warnings).GroupBy(msg => msg.FieldName + msg.Code + msg.AdditionalInfo).Select(group => group.First()),
                this.Errors.Concat(report.Errors).GroupBy(msg => msg.FieldName + msg.Code + msg.AdditionalInfo).Select(group => group.First())
            );
        }

        private bool AreEqual(IEnumerable<IValidationReportMessage> messages1, IEnumerable<IValidationReportMessage> messages2)
        {
            if (messages1.Count() != messages2.Count())
            {
                return false;
            }

            foreach (var msg1 in messages1)
            {
                try
                {
                    // Messages are matched by field name only. If messages2 holds two with the
                    // same field name, SingleOrDefault throws and the catch turns that into false.
                    // Order does not matter.
                    var msg2 = messages2.Where(msg => msg1.FieldName == msg.FieldName).SingleOrDefault ();
                    if (msg2 is null || msg1.Code != msg2.Code || msg1.AdditionalInfo != msg2.AdditionalInfo)
                    {
                        return false;
                    }
                }
                catch (System.Exception)
                {
                    return false;
                }
            }

            return true;
        }

        public IEnumerable<IValidationReportMessage> Warnings
        {
            get;
        }

        public IEnumerable<IValidationReportMessage> Errors
        {
            get;
        }
    }
}
