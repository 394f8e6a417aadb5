/*
 * Checks the length of string fields and whether they match a set of allowed values. Each check
 * returns an error report built by GenerateErrorMessage on failure and the factory's Empty report
 * otherwise. A null string passes every check here, so presence has to be enforced separately, for
 * example with CheckDoesExist. The limit or the list of allowed values is passed into the report
 * message as text, so the reader can see what was expected.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Model.Validation.Factories;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Business.Payment.Validation;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.Payment.Validation
{
    internal static class StringExtensions
    {
        public static IValidationReport CheckMaxLength(this string element, int maxLength, ValidationConfig config, IValidationReportFieldName name)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();
            // The limit is inclusive: with maxLength 5, "abcde" passes, while "abcdef" reports
            // LengthExceeded with the message "5".
            if (element != null && element.Length > maxLength)
                return GenerateErrorMessage(ValidationErrorCodes.LengthExceeded, maxLength, config, name);
            return validationReportFactory.Empty;
        }

        public static IValidationReport CheckExactLength(this string element, int length, ValidationConfig config, IValidationReportFieldName name)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();
            // Any length other than the exact one fails in either direction: with length 3, both
            // "ab" and "abcd" report LengthDifferent with "3".
            if (element != null && element.Length != length)
                return GenerateErrorMessage(ValidationErrorCodes.LengthDifferent, length, config, name);
            return validationReportFactory.Empty;
        }

        public static IValidationReport CheckMinLength(this string element, int minLength, ValidationConfig config, IValidationReportFieldName name)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();
            // With minLength 2, "a" reports LengthNotReached, while an empty string also fails
            // because its length of 0 is below the limit.
            if (element != null && element.Length < minLength)
                return GenerateErrorMessage(ValidationErrorCodes.LengthNotReached, minLength, config, name);
            return validationReportFactory.Empty;
        }

        public static IValidationReport CheckEqual(this string element, ValidationConfig config, IValidationReportFieldName name, params string[] possibilities)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();
            // Contains uses default string equality, so matching is case-sensitive and "eur" fails
            // against "EUR". With no possibilities, every non-null value fails. The message lists
            // the options joined by commas, for example "EUR,CHF".
            if (element != null && !possibilities.Contains(element))
                return GenerateErrorMessage(ValidationErrorCodes.Equal, string.Join(",", possibilities), config, name);
            return validationReportFactory.Empty;
        }

        public static IValidationReport CheckNotEqual(this string element, ValidationConfig config, IValidationReportFieldName name, params string[] possibilities)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();
            // With no possibilities nothing can match, so every value passes; a match reports
            // NotEqual with the same comma-joined list.
            if (element != null && possibilities.Contains(element))
                return GenerateErrorMessage(ValidationErrorCodes.NotEqual, string.Join(",", possibilities), config, name);
            return validationReportFactory.Empty;
        }

        private static IValidationReport GenerateErrorMessage<T>(ValidationErrorCodes errorCode, T message, ValidationConfig config, IValidationReportFieldName name)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();
            var messageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();
            // The generic message goes through ToString(), so an int limit of 5 becomes "5" and a
            // joined list stays as it is. The field name and error code are turned into text the
            // same way.
            return validationReportFactory.CreateWithErrors(messageFactory.Create(name.ToString(), errorCode.ToString(), message.ToString()));
        }
    }
}
