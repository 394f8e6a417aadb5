/*
 * Extension methods that validate a reference and a client BVR number against an account. They
 * return the factory's empty report whenever there is nothing to check.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Implementation.Validation;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;

namespace Quanotra.Banking.Business.Implementation.Bvr.Validation
{
    internal static class ClientValidator
    {
        public static IValidationReport ValidateAsReference(this string reference, IBvrAccount account, IValidationReportFieldName parentName)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            var formName = parentName.Add("ReferenceNumber");

            // All three conditions must hold before CheckPrefix runs, because it reads
            // account.ReferenceFormat.Prefix without its own null checks.
            if (account != null && !string.IsNullOrWhiteSpace(reference) && account.ReferenceFormat != null)
            {
                var reports = factory.Create(
                        reference.CheckPrefix(account, formName),
                        reference.ValidateReferenceLength(account.ReferenceFormat.ReferenceNumberSize, formName));
                return reports;
            }

            return factory.Empty;
        }

        public static IValidationReport ValidateAsClientNumber(this string clientBvrNumber, IBvrAccount account, IValidationReportFieldName parentName)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            var formName = parentName.Add("BvrNumber");

            // A blank number gives an empty report; a null account is passed on to CheckExistance,
            // which turns it into a warning.
            if (!string.IsNullOrWhiteSpace(clientBvrNumber))
            {
                var reports = factory.Create(account.CheckExistance(clientBvrNumber, formName));
                return reports;
            }

            return factory.Empty;
        }

        private static IValidationReport ValidateReferenceLength(this string reference, int referenceSize, IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();

            switch (referenceSize)
            {
                // Size 16 also accepts a 27-character reference starting with eleven zeros (11 +
                // 16 = 27). Any other length must be exactly 16, so a 27-character reference with
                // fewer leading zeros fails.
                case 16: // No format, might have padding zeros
                    if (reference.StartsWith("00000000000") && reference.Length == 27)
                    {
                        return factory.Empty;
                    }

                    return factory.Create(reference.ShouldHaveExactLength(16, name));
                default:
                    // Every other configured size needs an exact length match, with no padding
                    // allowance.
                    return factory.Create(reference.ShouldHaveExactLength(referenceSize, name));
            }
        }
    }
}
