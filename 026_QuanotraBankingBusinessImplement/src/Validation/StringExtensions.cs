/*
 * String field checks that each return a validation report: Check methods add an error, Should
 * methods add a warning, and a passing check returns the factory's Empty report. Every check skips
 * null, empty and whitespace-only input and returns Empty for it, so presence has to be tested
 * separately. Failures go through two private helpers that build a single-message report from the
 * field name, the error or warning code and a detail text, such as the allowed length or the
 * comma-joined list of permitted values. Lengths are raw character counts, so surrounding spaces
 * are counted.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Quanotra.Banking.Business.Payment.Validation;

namespace Quanotra.Banking.Business.Implementation.Validation
{
    internal static class StringExtensions
    {
        /// <summary>
        /// Accepts only strings made entirely of ASCII digits, so "12 3" or "-5" fail
        /// CheckIsNumeric.
        /// </summary>
        private static Regex IsNumericPattern = new Regex("^[0-9]+$");
        /// <summary>
        /// Accepts only strings with no digit at all; "A1" fails CheckIsNotNumeric even though it
        /// is not purely numeric.
        /// </summary>
        private static Regex IsNotNumericPattern = new Regex("^[^0-9]+$");

        // Validations
        public static IValidationReport CheckIsNumeric(this string element, IValidationReportFieldName name)
        {
            // The factory is resolved on every call, not cached, so each call gets whatever
            // InterfaceProvider currently supplies.
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();

            if (!string.IsNullOrWhiteSpace(element) && !IsNumericPattern.Match(element).Success)
            {
                // The numeric checks pass an empty detail text, since only the code explains the
                // failure.
                return GenerateErrorMessage(ValidationErrorCodes.MustBeNumeric, "", name);
            }

            return validationReportFactory.Empty;
        }

        public static IValidationReport CheckIsNotNumeric(this string element, IValidationReportFieldName name)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();

            if (!string.IsNullOrWhiteSpace(element) && !IsNotNumericPattern.Match(element).Success)
            {
                return GenerateErrorMessage(ValidationErrorCodes.MustNotBeNumeric, "", name);
            }

            return validationReportFactory.Empty;
        }

        /// <summary>
        /// The limit is shared with beforeElements, the other strings that come before this one, so
        /// the allowed length for this element is what the non-blank ones leave over.
        /// </summary>
        public static IValidationReport CheckMaxLength(this string element, int maxLength, IValidationReportFieldName name, params string[] beforeElements)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();

            if (!string.IsNullOrWhiteSpace(element))
            {
                // Blank and whitespace-only before elements are ignored; non-blank ones count in
                // full, spaces included.
                var totalBeforeElementsLength = beforeElements.Where(be => !string.IsNullOrWhiteSpace(be)).Select(be => be.Length).Sum();
                // Example: maxLength 35 with before elements "Street" and " " leaves 35 - 6 = 29;
                // a 30-character element then fails with detail "29". If the before elements
                // already exceed the limit, the budget clamps to 0 and any non-blank element
                // fails.
                var maxLocalLength = Math.Max(0, maxLength - totalBeforeElementsLength);

                // The reported detail is the remaining budget, not the original maxLength.
                if (element.Length > maxLocalLength)
                {
                    return GenerateErrorMessage
                        (ValidationErrorCodes.LengthExceeded, maxLocalLength, name);
                }
            }

            return validationReportFactory.Empty;
        }

        /// <summary>
        /// Exact length check; an element that is too short and one that is too long both give
        /// LengthDifferent with the expected length as detail.
        /// </summary>
        public static IValidationReport CheckExactLength(this string element, int length, IValidationReportFieldName name)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();

            if (!string.IsNullOrWhiteSpace(element))
            {
                if (element.Length != length)
                {
                    return GenerateErrorMessage
                        (ValidationErrorCodes.LengthDifferent, length, name);
                }
            }

            return validationReportFactory.Empty;
        }

        /// <summary>
        /// Minimum length check; since blank input passes, a required field also needs an existence
        /// check.
        /// </summary>
        public static IValidationReport CheckMinLength(this string element, int minLength, IValidationReportFieldName name)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();

            if (!string.IsNullOrWhiteSpace(element))
            {
                if (element.Length < minLength)
                {
                    return GenerateErrorMessage
                        (ValidationErrorCodes.LengthNotReached, minLength, name);
                }
            }

            return validationReportFactory.Empty;
        }

        /// <summary>
        /// Membership uses plain string equality, so the match is case-sensitive and untrimmed:
        /// "chf" or "CHF " is not accepted when the possibilities are "CHF" and "EUR".
        /// </summary>
        public static IValidationReport CheckEqual(this string element, IValidationReportFieldName name, params string[] possibilities)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();

            if (!string.IsNullOrWhiteSpace(element))
            {
                if (!possibilities.Contains(element))
                {
                    // The detail lists every accepted value joined by commas, for example
                    // "CHF,EUR".
                    return GenerateErrorMessage
                        (ValidationErrorCodes.Equal, string.Join(",", possibilities), name);
                }
            }

            return validationReportFactory.Empty;
        }

        /// <summary>
        /// Inverse of CheckEqual: fails when the element matches one of the listed values exactly.
        /// </summary>
        public static IValidationReport CheckNotEqual(this string element, IValidationReportFieldName name, params string[] possibilities)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();

            if (!string.IsNullOrWhiteSpace(element))
            {
                if (possibilities.Contains(element))
                {
                    return GenerateErrorMessage
                        (ValidationErrorCodes.NotEqual, string.Join(",", possibilities), name);
                }
            }

            return validationReportFactory.Empty;
        }

        /// <summary>
        /// Warning versions below mirror the Check methods but take no before elements, so their
        /// limit is applied to the element alone.
        /// </summary>
        public static IValidationReport ShouldHaveMaxLength(this string element, int maxLength, IValidationReportFieldName name)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();

            if (!string.IsNullOrWhiteSpace(element))
            {
                if (element.Length > maxLength)
                {
                    return GenerateWarningMessage
                        (ValidationWarningCodes.LengthExceeded, maxLength, name);
                }
            }

            return validationReportFactory.Empty;
        }

        public static IValidationReport ShouldHaveExactLength(this string element, int length, IValidationReportFieldName name)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();

            if (!string.IsNullOrWhiteSpace(element))
            {
                if (element.Length != length)
                {
                    return GenerateWarningMessage
                        (ValidationWarningCodes.LengthDifferent, length, name);
                }
            }

            return validationReportFactory.Empty;
        }

        public static IValidationReport ShouldHaveMinLength(this string element, int minLength, IValidationReportFieldName name)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();

            if (!string.IsNullOrWhiteSpace(element))
            {
                if (element.Length < minLength)
                {
                    return GenerateWarningMessage
                        (ValidationWarningCodes.LengthNotReached, minLength, name);
                }
            }

            return validationReportFactory.Empty;
        }

        /// <summary>
        /// Warning counterpart of CheckEqual, with the same case-sensitive comparison and
        /// comma-joined detail.
        /// </summary>
        public static IValidationReport ShouldBeEqual(this string element, IValidationReportFieldName name, params string[] possibilities)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();

            if (!string.IsNullOrWhiteSpace(element))
            {
                if (!possibilities.Contains(element))
                {
                    return GenerateWarningMessage
                        (ValidationWarningCodes.Equal, string.Join(",", possibilities), name);
                }
            }

            return validationReportFactory.Empty;
        }

        /// <summary>
        /// Warning counterpart of CheckNotEqual.
        /// </summary>
        public static IValidationReport ShouldNotBeEqual(this string element, IValidationReportFieldName name, params string[] possibilities)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();

            if (!string.IsNullOrWhiteSpace(element))
            {
                if (possibilities.Contains(element))
                {
                    return GenerateWarningMessage
                        (ValidationWarningCodes.NotEqual, string.Join(",", possibilities), name);
                }
            }

            return validationReportFactory.Empty;
        }

        /// <summary>
        /// Generic so callers can pass the limit as an int or the allowed values as a string;
        /// either way it is turned into text with ToString.
        /// </summary>
        private static IValidationReport GenerateErrorMessage<T>(ValidationErrorCodes errorCode, T message, IValidationReportFieldName name)
        {
            var validationReportMessageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();

            // Each failing check produces one report holding exactly one message: field name, code
            // name and detail.
            return validationReportFactory.CreateWithErrors(new IValidationReportMessage[] {
                validationReportMessageFactory.Create(
                    name.ToString(),
                    errorCode.ToString(),
                    message.ToString()
                )});
        }

        /// <summary>
        /// Same shape as GenerateErrorMessage, but the report is built as warnings with a warning
        /// code.
        /// </summary>
        private static IValidationReport GenerateWarningMessage<T>(ValidationWarningCodes warningCode, T message, IValidationReportFieldName name)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();
            var validationReportMessageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();

            return validationReportFactory.CreateWithWarnings(new IValidationReportMessage[] {
                validationReportMessageFactory.Create(
                    name.ToString(),
                    warningCode.ToString(),
                    message.ToString()
                )});
        }
    }
}
