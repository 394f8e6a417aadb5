/*
 * Low-level content checks that return warning reports, not errors, for a missing BVR account or a
 * reference that lacks the account's prefix.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;

namespace Quanotra.Banking.Business.Implementation.Bvr.Validation
{
    internal static class ContentExtensions
    {
        public static IValidationReport CheckExistance(this IBvrAccount account, string clientBvrNumber, IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            var messageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();

            // Only a null account produces a result; the warning uses the MissingBvrAccount code
            // from the account validation codes and carries the client BVR number as its value.
            if (account == null)
            {
                return factory.CreateWithWarnings(
                    messageFactory.Create(
                        name.ToString(),
                        Implementation.Account.Validation.ValidationWarningCodes.MissingBvrAccount.ToString(),
                        clientBvrNumber));
            }

            return factory.Empty;
        }

        public static IValidationReport CheckPrefix(this string reference, IBvrAccount account, IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            var messageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();

            // This only warns when the account defines a non-blank prefix and the reference does
            // not start with it. For example, prefix "12" with reference "3400…" warns, while an
            // empty prefix never does.
            if (!string.IsNullOrWhiteSpace(reference) &&
                !string.IsNullOrWhiteSpace(account.ReferenceFormat.Prefix) &&
                !reference.StartsWith(account.ReferenceFormat.Prefix))
            {
                return factory.CreateWithWarnings(
                    messageFactory.Create(
                        name.ToString(),
                        ValidationWarningCodes.ReferencePrefix.ToString(),
                        null));
            }

            return factory.Empty;
        }
    }
}
