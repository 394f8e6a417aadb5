/*
 * Checks the charge bearer code against the payment type in the config. For domestic
 * foreign-currency payments the code must be the debtor, creditor or shared code. For cheque and
 * international payments it is also checked for existence. Other payment types get an empty
 * report.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Implementation.Validation;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;

namespace Quanotra.Banking.Business.Implementation.Payment.Validation
{
    internal static class ChargeBearerValidator
    {
        public static IValidationReport Validate(this string? chargeBearer, ValidationConfig config, IValidationReportFieldName parentName)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            // The field name is "ChargeBearer" below the parent, so messages from both checks land
            // on the same field.
            var name = parentName.Add("ChargeBearer");
            switch (config.PaymentType)
            {
                // DomesticForeignCurrency accepts a missing charge bearer but rejects any value outside the three
                // codes.
                case PaymentType.DomesticForeignCurrency:
                    return factory.Create(
                        chargeBearer.CheckEqual(name, ChargeBearers.BorneByDebtor, ChargeBearers.BorneByCreditor, ChargeBearers.Shared));

                case PaymentType.Cheque:
                case PaymentType.International:
                    return factory.Create(
                        chargeBearer.CheckDoesExist(name),
                        chargeBearer.CheckEqual(name, ChargeBearers.BorneByDebtor, ChargeBearers.BorneByCreditor, ChargeBearers.Shared));

                // For payment types not listed here, such as Sepa or Domestic, the charge bearer
                // is not examined, even if it holds an unknown code.
                default:
                    return factory.Empty;
            }
        }
    }
}
