/*
 * Validates an optional payment amount under the field name "Amount" below the parent name. It
 * merges an existence check with range and precision rules, and those rules run only when a value
 * is present.
 */
using System;
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Implementation.Validation;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;
using Quanotra.Banking.Business.Payment.Validation;

namespace Quanotra.Banking.Business.Implementation.Payment.Validation
{
    internal static class AmountValidator
    {
        public static IValidationReport Validate(this decimal? amount, ValidationConfig config, IValidationReportFieldName parentName)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            var name = parentName.Add("Amount");
            // Both reports are built before merging, so a null amount contributes only the
            // existence check's result.
            return factory.Create(amount.CheckDoesExist(name), amount.ValidateOnNotNull(config, name));
        }

        private static IValidationReport ValidateOnNotNull(this decimal? amount, ValidationConfig config, IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            var messageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();
            if (amount.HasValue)
            {
                // Allowed values run from 0.01 through 999999999.99 inclusive, with at most five
                // decimal places. On little-endian hardware, byte 2 of decimal's flags word is the
                // scale. For example, 1.000000m has scale 6 and fails although it equals 1, while
                // 10.50m has scale 2 and passes.
                if (amount < 0.01m || amount > 999999999.99m || BitConverter.GetBytes(decimal.GetBits(amount.Value)[3])[2] > 5)
                {
                    return factory.CreateWithErrors(messageFactory.Create(name.ToString(), ValidationErrorCodes.Amount.ToString()));
                }
            }
            return factory.Empty;
        }
    }
}
