/*
 * Maps bank status reports onto validation reports, one per payment identification. Reports are
 * grouped by identification. Each message's status reason code is translated by a switch into a
 * field path under "Payment" and a warning or error code. The extension classes turn the bank's
 * code and free text into message text and build report entries through factories from
 * InterfaceProvider. Messages that map to nothing are discarded. The rest are split into warnings
 * and errors, and the group's distinct file names are attached. For AC01 and AC04, the report's
 * own fields decide whether the creditor or debtor account is blamed.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Model.StatusReport;
using Quanotra.Banking.Business.Implementation.Validation;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.StatusReport.Validation
{
    internal class StatusReportValidator
    {
        /// <summary>
        /// The method is an iterator, so no grouping or validation happens until the result is
        /// enumerated. Groups appear in the order each identification is first met.
        /// </summary>
        public IEnumerable<(string paymentIdentification, Guid orderId, IValidationReport validationResult, IEnumerable<string> xmlFileNames)> Validate(IEnumerable<StatusReport> reports)
        {
            var groups = reports.GroupBy(r => r.PaymentIdentification);

            foreach (var group in groups)
            {
                yield return Validate(group);
            }
        }

        /// <summary>
        /// The payment identification and order id come from the group's first report only; other
        /// reports in the group contribute messages and file names.
        /// </summary>
        private (string paymentIdentification, Guid orderId, IValidationReport validationResult, IEnumerable<string> xmlFileNames) Validate(IGrouping<string, StatusReport> group)
        {
            // One root field name is created per group and handed to every message mapping, which
            // extends it with a field path.
            var name = InterfaceProvider.Provide<IValidationReportFieldNameFactory>().Create("Payment");

            // Only tuples with a null message are removed; an empty text from
            // GenerateStatusMessage still yields a message object.
            var messages = group
                .SelectMany(report => report.Messages
                    .Select(message => Validate(message, report.Type, name, report.Fields))
                    .Where(tuple => tuple.message != null)
                    .ToList())
                .ToList();

            // Example: two reports from a.xml and one from b.xml give ["a.xml", "b.xml"].
            var files = group
                .Select(report => report.FileName)
                .Distinct()
                .ToList();

            // The factory receives warnings first and errors second.
            return
            (
                paymentIdentification: group.First().PaymentIdentification,
                orderId: group.First().OrderId,
                validationResult: InterfaceProvider.Provide<IValidationReportFactory>().Create(
                    messages
                        .Where(message => message.messageType == ValidationMessageType.Warning)
                        .Select(message => message.message)
                        .ToList(),
                    messages
                        .Where(message => message.messageType == ValidationMessageType.Error)
                        .Select(message => message.message)
                        .ToList()),
                xmlFileNames: files
            );
        }

        /// <summary>
        /// Codes listed explicitly map to a fixed field and code whatever the report type; only
        /// NARR and unlisted codes depend on whether the report is an accepted report.
        /// </summary>
        private (ValidationMessageType messageType, IValidationReportMessage message) Validate(StatusReportMessage message, StatusReportTypes reportType, IValidationReportFieldName name, Dictionary<string, string> fields)
        {
            switch (message.Code)
            {
                // AC01 and AC04 do not name a side in the code, so the report fields decide
                // between creditor and debtor account.
                case "AC01":
                    return name.GenerateAC01Error(message, fields);
                // Account codes are paired by side: AC03, AC07, AC09 and AC11 blame the creditor
                // account; AC02, AC05, AC06 and AC10 blame the debtor account.
                case "AC03":
                    return name.Add("Creditor.Account").GenerateError(ValidationErrorCodes.Unrecognized, message);
                case "AC02":
                    return name.Add("Debtor.Account").GenerateError(ValidationErrorCodes.Unrecognized, message);
                case "AC04":
                    return name.GenerateAC04Error(message, fields);
                case "AC07":
                    return name.Add("Creditor.Account").GenerateError(ValidationErrorCodes.Closed, message);
                case "AC05":
                    return name.Add("Debtor.Account").GenerateError(ValidationErrorCodes.Closed, message);
                case "AC06":
                    return name.Add("Debtor.Account").GenerateError(ValidationErrorCodes.Blocked, message);
                // AC09 gets the InvalidCurrencyUnknown variant, while AC11 and AC10 get plain
                // InvalidCurrency.
                case "AC09":
                    return name.Add("Creditor.Account").GenerateError(ValidationErrorCodes.InvalidCurrencyUnknown, message);
                case "AC11":
                    return name.Add("Creditor.Account").GenerateError(ValidationErrorCodes.InvalidCurrency, message);
                case "AC10":
                    return name.Add("Debtor.Account").GenerateError(ValidationErrorCodes.InvalidCurrency, message);
                // AG04 uses the local InvalidUnknown code, whereas AG06 and AG05 use the shared
                // Invalid code.
                case "AG04":
                    return name.Add("Creditor.FinancialInstitution.Address.Country").GenerateError(ValidationErrorCodes.InvalidUnknown, message);
                case "AG06":
                    // The fully qualified name picks Invalid from the shared payment codes.
                    return name.Add("Creditor.FinancialInstitution.Address.Country").GenerateError(Quanotra.Banking.Business.Payment.Validation.ValidationErrorCodes.Invalid, message);
                case "AG05":
                    return name.Add("Debtor.FinancialInstitution.Address.Country").GenerateError(Quanotra.Banking.Business.Payment.Validation.ValidationErrorCodes.Invalid, message);
                // Four amount codes share one outcome: an Amount error GreaterThanAllowed.
                case "AM02":
                case "AM13":
                case "AM14":
                case "AM21":
                    return name.Add("Amount").GenerateError(ValidationErrorCodes.GreaterThanAllowed, message);
                case "AM03":
                case "AM11":
                case "CURR":
                    return name.Add("Currency").GenerateError(ValidationErrorCodes.UnauthorizedCurrency, message);
                case "AM04":
                case "AM07":
                    return name.Add("Debtor.Account").GenerateError(ValidationErrorCodes.InsufficientFunds, message);
                case "AM12":
                case "CH20":
                    return name.Add("Amount").GenerateError(Quanotra.Banking.Business.Payment.Validation.ValidationErrorCodes.Invalid, message);
                // BE04/RR03 and BE07/RR02 are paired by side on the address field with the shared
                // DoesNotExist code.
                case "BE04":
                case "RR03":
                    return name.Add("Creditor.Address").GenerateError(Quanotra.Banking.Business.Payment.Validation.ValidationErrorCodes.DoesNotExist, message);
                case "BE05":
                    return name.Add("Debtor.Name").GenerateError(ValidationErrorCodes.Unrecognized, message);
                case "BE06":
                    return name.Add("Creditor.Name").GenerateError(ValidationErrorCodes.Unrecognized, message);
                case "BE07":
                case "RR02":
                    return name.Add("Debtor.Address").GenerateError(Quanotra.Banking.Business.Payment.Validation.ValidationErrorCodes.DoesNotExist, message);
                case "BE08":
                    return name.Add("Debtor.Name").GenerateError(Quanotra.Banking.Business.Payment.Validation.ValidationErrorCodes.DoesNotExist, message);
                // Creditor country codes split two ways: BE09/BE12 get InvalidUnknown, BE11/BE14
                // get the shared Invalid.
                case "BE09":
                case "BE12":
                    return name.Add("Creditor.Address.Country").GenerateError(ValidationErrorCodes.InvalidUnknown, message);
                case "BE11":
                case "BE14":
                    return name.Add("Creditor.Address.Country").GenerateError(Quanotra.Banking.Business.Payment.Validation.ValidationErrorCodes.Invalid, message);
                case "BE10":
                case "BE13":
                    return name.Add("Debtor.Address.Country").GenerateError(Quanotra.Banking.Business.Payment.Validation.ValidationErrorCodes.Invalid, message);
                case "BE22":
                    return name.Add("Creditor.Name").GenerateError(Quanotra.Banking.Business.Payment.Validation.ValidationErrorCodes.DoesNotExist, message);
                case "CH03":
                case "DT04":
                    return name.Add("RequestedExecutionDate").GenerateError(ValidationErrorCodes.TooFarInFuture, message);
                case "CH04":
                    return name.Add("RequestedExecutionDate").GenerateError(ValidationErrorCodes.TooFarInPast, message);
                // Among the listed codes, only DS02, DT01, DT06 and CH056 produce warnings; every
                // other listed code produces an error.
                case "DS02":
                    return name.Add("Status").GenerateWarning(ValidationErrorCodes.Cancelled, message);
                // DT01 is a warning even though its code comes from the shared error code set.
                case "DT01":
                    return name.Add("RequestedExecutionDate").GenerateWarning(Quanotra.Banking.Business.Payment.Validation.ValidationErrorCodes.Invalid, message);
                case "DT06":
                    return name.Add("RequestedExecutionDate").GenerateWarning(ValidationWarningCodes.ToNextWorkingDay, message);
                case "MD07":
                    return name.Add("Creditor.Name").GenerateError(ValidationErrorCodes.Deceased, message);
                case "RC01":
                case "RC02":
                case "RC04":
                case "RC05":
                case "RC07":
                    return name.Add("Creditor.FinancialInstitution.Bic").GenerateError(Quanotra.Banking.Business.Payment.Validation.ValidationErrorCodes.Invalid, message);
                case "RC06":
                    return name.Add("Debtor.FinancialInstitution.Bic").GenerateError(Quanotra.Banking.Business.Payment.Validation.ValidationErrorCodes.Invalid, message);
                case "RC08":
                case "RC10":
                    return name.Add("Creditor.FinancialInstitution.BankCode").GenerateError(Quanotra.Banking.Business.Payment.Validation.ValidationErrorCodes.Invalid, message);
                case "RC09":
                    return name.Add("Debtor.FinancialInstitution.BankCode").GenerateError(Quanotra.Banking.Business.Payment.Validation.ValidationErrorCodes.Invalid, message);
                case "RR07":
                case "RR08":
                    return name.Add("RemittanceInformation").GenerateError(Quanotra.Banking.Business.Payment.Validation.ValidationErrorCodes.Invalid, message);
                case "RR09":
                    return name.Add("RemittanceInformation.CreditorReference").GenerateError(Quanotra.Banking.Business.Payment.Validation.ValidationErrorCodes.Invalid, message);
                // The five-character codes CH006 and CH056 are matched exactly like the
                // four-character ones.
                case "CH006":
                    return name.Add("Creditor.Account.Iban").GenerateError(Quanotra.Banking.Business.Payment.Validation.ValidationErrorCodes.Invalid, message);
                case "CH056":
                    return name.Add("Currency").GenerateWarning(ValidationWarningCodes.CurrencyChanged, message);
                case "NARR":
                    // On an accepted report a NARR code produces no message; on any other report
                    // type it becomes a status error.
                    if (reportType != StatusReportTypes.Accepted)
                    {
                        return name.Add("Status").GenerateError(GenerateStatusValidationCode(message, reportType), message);
                    }
                    // GenerateEmpty yields a Warning tuple with a null message; it is the null
                    // message, not the type, that makes the caller drop it.
                    return name.Add("Status").GenerateEmpty();
                // Unlisted codes become a status error, except on accepted reports where they are
                // only a warning.
                default:
                    if (reportType != StatusReportTypes.Accepted)
                    {
                        // Example: code "XX99" with information "Rejected by bank" on a
                        // non-accepted report gives a Status error KnownByBank with text "Rejected
                        // by bank (XX99)".
                        return name.Add("Status").GenerateError(GenerateStatusValidationCode(message, reportType), message);
                    }
                    return name.Add("Status").GenerateWarning(GenerateStatusValidationCode(message, reportType), message);
            }
        }

        /// <summary>
        /// Returns a warning code for accepted reports and an error code otherwise; when the bank
        /// supplied free text, the code is KnownByBank, otherwise Unknown.
        /// </summary>
        private object GenerateStatusValidationCode(StatusReportMessage message, StatusReportTypes reportType)
        {
            // Whitespace-only information counts as missing, giving the Unknown variant.
            if (string.IsNullOrWhiteSpace(message.Information))
            {
                if (reportType == StatusReportTypes.Accepted)
                {
                    // The Unknown codes come from the shared payment code set, while the
                    // KnownByBank codes below come from the local one.
                    return Quanotra.Banking.Business.Payment.Validation.ValidationWarningCodes.Unknown;
                }

                return Quanotra.Banking.Business.Payment.Validation.ValidationErrorCodes.Unknown;
            }
            else
            {
                if (reportType == StatusReportTypes.Accepted)
                {
                    return ValidationWarningCodes.KnownByBank;
                }

                return ValidationErrorCodes.KnownByBank;
            }
        }
    }

    /// <summary>
    /// Resolves the account side for AC01 and AC04 from the raw field values carried by the status
    /// report.
    /// </summary>
    internal static class UnknownPartyExtensions
    {
        /// <summary>
        /// AC01 maps to Unrecognized when an account id is present and to UnrecognizedUnknown when
        /// none is.
        /// </summary>
        public static (ValidationMessageType messageType, IValidationReportMessage message) GenerateAC01Error(this IValidationReportFieldName name, StatusReportMessage message, Dictionary<string, string> fields)
        {
            return name.GenerateAccountError(message, fields, ValidationErrorCodes.Unrecognized, ValidationErrorCodes.UnrecognizedUnknown);
        }

        /// <summary>
        /// AC04 maps to Closed when an account id is present and to ClosedUnknown when none is.
        /// </summary>
        public static (ValidationMessageType messageType, IValidationReportMessage message) GenerateAC04Error(this IValidationReportFieldName name, StatusReportMessage message, Dictionary<string, string> fields)
        {
            return name.GenerateAccountError(message, fields, ValidationErrorCodes.Closed, ValidationErrorCodes.ClosedUnknown);
        }

        /// <summary>
        /// The creditor key is checked first, so it wins when both are present. Example: fields
        /// {"DbtrAcct.Id": "DE12"} with information "Closed" blame Debtor.Account with knownCode.
        /// CombineTexts receives "Closed" and "(DE12)" with a space separator. This path uses the
        /// raw information, not GenerateStatusMessage, so the bank's code is not added to the text.
        /// </summary>
        private static (ValidationMessageType messageType, IValidationReportMessage message) GenerateAccountError(this IValidationReportFieldName name, StatusReportMessage message, Dictionary<string, string> fields, object knownCode, object unknownCode)
        {
            if (fields.ContainsKey("CdtrAcct.Id"))
            {
                return name.Add("Creditor.Account").GenerateError(knownCode, Quanotra.Banking.Base.Extensions.StringExtensions.CombineTexts(" ", new[] { message?.Information, $"({fields["CdtrAcct.Id"]})" }));
            }
            if (fields.ContainsKey("DbtrAcct.Id"))
            {
                return name.Add("Debtor.Account").GenerateError(knownCode, Quanotra.Banking.Base.Extensions.StringExtensions.CombineTexts(" ", new[] { message?.Information, $"({fields["DbtrAcct.Id"]})" }));
            }
            // With neither account id available, the creditor account is blamed with the unknown
            // variant and the usual status message text.
            return name.Add("Creditor.Account").GenerateError(unknownCode, message);
        }
    }

    /// <summary>
    /// The StatusReportMessage overloads first reduce the message to text. The string overloads
    /// then tag it as warning or error and build the report entry.
    /// </summary>
    internal static class ValidationExtensions
    {
        public static (ValidationMessageType messageType, IValidationReportMessage message) GenerateError(this IValidationReportFieldName name, object code, StatusReportMessage message)
        {
            return name.GenerateError(code, GenerateStatusMessage(message));
        }

        public static (ValidationMessageType messageType, IValidationReportMessage message) GenerateWarning(this IValidationReportFieldName name, object code, StatusReportMessage message)
        {
            return name.GenerateWarning(code, GenerateStatusMessage(message));
        }

        public static (ValidationMessageType messageType, IValidationReportMessage message) GenerateError(this IValidationReportFieldName name, object code, string information)
        {
            return name.Generate(ValidationMessageType.Error, code, information);
        }

        public static (ValidationMessageType messageType, IValidationReportMessage message) GenerateWarning(this IValidationReportFieldName name, object code, string information)
        {
            return name.Generate(ValidationMessageType.Warning, code, information);
        }

        /// <summary>
        /// The type is irrelevant here: only the null message matters, because the validator
        /// filters on it.
        /// </summary>
        public static (ValidationMessageType messageType, IValidationReportMessage message) GenerateEmpty(this IValidationReportFieldName name)
        {
            return (ValidationMessageType.Warning, null);
        }

        /// <summary>
        /// Codes are typed as object so values from both the local and shared code sets can be
        /// passed; ToString turns each one, and the field name, into the text stored in the report
        /// message.
        /// </summary>
        private static (ValidationMessageType messageType, IValidationReportMessage message) Generate(this IValidationReportFieldName name, ValidationMessageType messageType, object code, string information)
        {
            // The factory is resolved from InterfaceProvider on every call rather than cached.
            var factory = InterfaceProvider.Provide<IValidationReportMessageFactory>();

            return (
                messageType,
                factory.Create(
                    name.ToString(),
                    code.ToString(),
                    information));
        }

        /// <summary>
        /// Both blank gives null, only information gives the information, only a code gives the
        /// code, and both give "information (code)". Example: "Account blocked" and "AC06" give
        /// "Account blocked (AC06)". A null message counts as both blank.
        /// </summary>
        private static string GenerateStatusMessage(this StatusReportMessage message)
        {
            if ((string.IsNullOrWhiteSpace(message?.Information)) && (string.IsNullOrWhiteSpace(message?.Code)))
            {
                return null;
            }
            if ((!string.IsNullOrWhiteSpace(message?.Information)) && (string.IsNullOrWhiteSpace(message?.Code)))
            {
                return message.Information;
            }
            if ((string.IsNullOrWhiteSpace(message?.Information)) && (!string.IsNullOrWhiteSpace(message?.Code)))
            {
                return message.Code;
            }
            return $"{message?.Information} ({message?.Code})";
        }
    }
}
