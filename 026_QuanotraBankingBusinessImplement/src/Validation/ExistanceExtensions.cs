/*
 * Turns the presence or absence of a value into validation reports: two checks emit an error code
 * and two emit a warning code, each naming the field through the given field name. They all rely
 * on a private Exists test: null never exists, a string exists only if it has non-whitespace text,
 * simple values (primitives, DateTime, Guid, Decimal, enums) and List, Dictionary or IEnumerable
 * instances always exist, and any other object exists only if at least one of its instance
 * properties, public or not, holds an existing value, tested recursively. When the check passes,
 * the factory's Empty report is returned.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;
using System;
using System.Collections.Generic;
using System.Reflection;
using Quanotra.Banking.Business.Payment.Validation;

namespace Quanotra.Banking.Business.Implementation.Validation
{
    /// <summary>
    /// Extension methods on object, so any field value, boxed or not, can be checked the same way.
    /// </summary>
    internal static class ExistanceExtensions
    {
        /// <summary>
        /// Error when the value is missing; for example, an address object whose only properties
        /// are null or whitespace strings counts as missing and yields a DoesNotExist error.
        /// </summary>
        public static IValidationReport CheckDoesExist(this object element, IValidationReportFieldName name)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();
            var validationReportMessageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();

            if (!element.Exists())
            {
                return validationReportFactory.CreateWithErrors(new IValidationReportMessage[] {
                validationReportMessageFactory.Create(
                    name.ToString(),
                    ValidationErrorCodes.DoesNotExist.ToString()
                )});
            }

            return validationReportFactory.Empty;
        }

        /// <summary>
        /// Error when the value is present, for fields that must stay empty in a given case.
        /// </summary>
        public static IValidationReport CheckDoesNotExist(this object element, IValidationReportFieldName name)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();
            var validationReportMessageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();

            if (element.Exists())
            {
                return validationReportFactory.CreateWithErrors(new IValidationReportMessage[] {
                validationReportMessageFactory.Create(
                    name.ToString(),
                    ValidationErrorCodes.DoesExist.ToString()
                )});
            }

            return validationReportFactory.Empty;
        }

        /// <summary>
        /// Same test as CheckDoesExist, but the finding is reported as a ShouldExist warning
        /// instead of an error.
        /// </summary>
        public static IValidationReport CheckShouldExist(this object element, IValidationReportFieldName name)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();
            var validationReportMessageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();

            if (!element.Exists())
            {
                return validationReportFactory.CreateWithWarnings(new IValidationReportMessage[] {
                validationReportMessageFactory.Create(
                    name.ToString(),
                    ValidationWarningCodes.ShouldExist.ToString()
                )});
            }

            return validationReportFactory.Empty;
        }

        /// <summary>
        /// Warning counterpart of CheckDoesNotExist, reporting ShouldNotExist when a value is
        /// present.
        /// </summary>
        public static IValidationReport CheckShouldNotExist(this object element, IValidationReportFieldName name)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();
            var validationReportMessageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();

            if (element.Exists())
            {
                return validationReportFactory.CreateWithWarnings(new IValidationReportMessage[] {
                validationReportMessageFactory.Create(
                    name.ToString(),
                    ValidationWarningCodes.ShouldNotExist.ToString()
                )});
            }

            return validationReportFactory.Empty;
        }

        /// <summary>
        /// Core presence test shared by all four checks; simple types decide directly, everything
        /// else falls through to a property scan.
        /// </summary>
        private static bool Exists(this object element)
        {
            // A null reference is the only case answered before any type inspection.
            if (element is null)
            {
                return false;
            }

            var value = element;
            Type type = element.GetType();

            if (type.Name.StartsWith("Nullable"))
            {
                type = value.GetType();
            }

            // Empty or whitespace-only strings count as absent, so "   " fails CheckDoesExist just
            // like null.
            if (type.Name == "String")
            {
                return !string.IsNullOrWhiteSpace(value as string);
            }

            // These types count as present as soon as they are non-null, whatever their value: an
            // int 0, a default DateTime or an empty List all exist. Type names are compared, so
            // List`1 and Dictionary`2 match by prefix.
            if (
                type.IsPrimitive ||
                type.Name == "DateTime" ||
                type.Name == "Guid" ||
                type.Name == "Decimal" ||
                type.IsEnum ||
                type.Name.StartsWith("IEnumerable") ||
                type.Name.StartsWith("List") ||
                type.Name.StartsWith("Dictionary")
                )
            {
                return true;
            }

            // Any other object is present only if something inside it is.
            return SubfieldsExist(value);
        }

        private static bool SubfieldsExist(this object element)
        {
            // Non-public instance properties are included, so a value filled only through a
            // private property still counts as present.
            PropertyInfo[] properties = element
                .GetType()
                .GetTypeInfo()
                .GetProperties(
                    BindingFlags.NonPublic |
                    BindingFlags.Public |
                    BindingFlags.Instance);

            // Stops at the first property holding an existing value; properties that are null are
            // skipped.
            foreach (var p in properties)
            {
                var value = p.GetValue(element);
                var type = p.PropertyType;

                if (value is not null)
                {
                    // For a Nullable<int> property, PropertyType.Name is "Nullable`1", while the
                    // boxed non-null value reports Int32, so switching to the runtime type lets it
                    // be classed as a primitive below.
                    if (type.Name.StartsWith("Nullable"))
                    {
                        type = value.GetType();
                    }

                    if (type.Name == "String")
                    {
                        if (!string.IsNullOrWhiteSpace(value as string))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        // Same simple-type rule as in Exists; a nested object property instead
                        // recurses through Exists, so an object exists if any level below holds a
                        // value.
                        if (
                            type.IsPrimitive ||
                            type.Name == "DateTime" ||
                            type.Name == "Guid" ||
                            type.Name == "Decimal" ||
                            type.IsEnum ||
                            type.Name.StartsWith("IEnumerable") ||
                            type.Name.StartsWith("List") ||
                            type.Name.StartsWith("Dictionary"))
                        {
                            return true;
                        }
                        else if (value.Exists())
                        {
                            return true;
                        }
                    }
                }
            }

            // Reached when no property held anything, which includes objects that have no instance
            // properties at all.
            return false;
        }
    }
}
