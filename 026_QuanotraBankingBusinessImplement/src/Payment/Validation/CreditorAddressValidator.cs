/*
 * Validates an optional creditor address under the field name "Address"; a null address yields an
 * empty report. Otherwise, existence rules chosen by payment type, SWIFT character checks and
 * maximum field lengths are merged into one report. Which existence rules apply depends on whether
 * the free-text Unstructured field is filled. Domestic postal orders further restrict the country.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Implementation.Validation;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;

namespace Quanotra.Banking.Business.Implementation.Payment.Validation
{
    internal static class CreditorAddressValidator
    {
        public static IValidationReport Validate(this IAddress? address, ValidationConfig config, IValidationReportFieldName parentName)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            var name = parentName.Add("Address");
            if (address is not null)
            {
                return factory.Create(address.ValidateExistance(config, name), address.ValidateSwiftFormat(config, name), address.ValidateLength(config, name));
            }
            return factory.Empty;
        }

        /// <summary>
        /// Most structured fields are limited to 35 characters, the postal box to 30, the country
        /// to 3 and the unstructured text to 140. BuildingNumber and TownName pass StreetName and
        /// Postcode as an extra argument to CheckMaxLength.
        /// </summary>
        private static IValidationReport ValidateLength(this IAddress address, ValidationConfig config, IValidationReportFieldName name) =>
            InterfaceProvider.Provide<IValidationReportFactory>()
                .Create(
            address.StreetName.CheckMaxLength(35, name.Add(nameof(address.StreetName))),
            address.BuildingNumber.CheckMaxLength(35, name.Add(nameof(address.BuildingNumber)), address.StreetName),
            address.PostalBox.CheckMaxLength(30, name.Add(nameof(address.PostalBox))),
            address.Postcode.CheckMaxLength(35, name.Add(nameof(address.Postcode))),
            address.TownName.CheckMaxLength(35, name.Add(nameof(address.TownName)), address.Postcode),
            address.Country.CheckMaxLength(3, name.Add(nameof(address.Country))),
            address.Unstructured.CheckMaxLength(140, name.Add(nameof(address.Unstructured))));

        private static IValidationReport ValidateExistance(this IAddress? address, ValidationConfig config, IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            switch (config.PaymentType)
            {
                // Isr skips all address existence rules; length and SWIFT checks still apply.
                case PaymentType.Isr:
                    return factory.Empty;

                default:
                    // When no unstructured text is present, the structured fields are needed.
                    // These are a street or postal box (warning only), postcode, town and country,
                    // and the country must also be non-numeric.
                    if (string.IsNullOrWhiteSpace(address?.Unstructured))
                    {
                        return factory.Create(
                            address.CheckStreetOrBoxShouldExist(config, name),
                            address.Postcode.CheckShouldExist(name.Add(nameof(address.Postcode))),
                            address.TownName.CheckShouldExist(name.Add(nameof(address.TownName))),
                            address.Country.CheckShouldExist(name.Add(nameof(address.Country))),
                            address.Country.CheckIsNotNumeric(name.Add(nameof(address.Country))),
                            address.Country.ValidateOnDomesticPostal(config, name));
                    }
                    // When unstructured text is present, only the country rules still apply;
                    // street, postcode and town are not required.
                    return factory.Create(
                        address.Country.CheckShouldExist(name.Add(nameof(address.Country))),
                        address.Country.CheckIsNotNumeric(name.Add(nameof(address.Country))),
                        address.Country.ValidateOnDomesticPostal(config, name));
            }
        }

        private static IValidationReport ValidateOnDomesticPostal(this string? country, ValidationConfig config, IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            // Domestic postal orders only allow a creditor country of CH or LI.
            if (config.PaymentType == PaymentType.DomesticPostalOrder)
            {
                // The incoming name is already the address name, so this message lands on
                // Address.Country. That is the same field name the existence checks use for the
                // country.
                return country.CheckEqual(name.Add("Country"), "CH", "LI");
            }
            return factory.Empty;
        }
    }
}
