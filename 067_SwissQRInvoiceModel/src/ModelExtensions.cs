/*
 * Helpers for the model types: ToField wraps a string with its position, and SubfieldsHaveContent
 * walks an object's properties by reflection to decide whether any of them carries data, recursing
 * into nested objects so a whole model can be tested for emptiness.
 */
using System;
using System.Reflection;

namespace SwissQRInvoice.Model
{
    public static class ModelExtensions
    {
        /// <summary>
        /// The value passes through the SwissQRInvoiceField constructor, so invalid characters are
        /// stripped and null becomes an empty string.
        /// </summary>
        public static SwissQRInvoiceField ToField(this string element, int line, int column)
        {
            return new SwissQRInvoiceField(line, column, element);
        }

        /// <summary>
        /// Check if an element that has no direct non-null content is not empty, by the standard definition if:
        /// - All fields are null or empty
        /// - strings/dates/guids are null/empty
        /// - enumerables are empty
        /// </summary>
        public static bool SubfieldsHaveContent(this object element)
        {
            if (element == null)
            {
                return false;
            }

            var typeInfo = ((object)element).GetType().GetTypeInfo();
            // Both public and non-public instance properties are inspected.
            var props = typeInfo.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (var prop in props)
            {
                var subobj = prop.GetValue(element);
                if (subobj == null)
                {
                    continue;
                }

                var propertyType = prop.PropertyType;
                // For a Nullable<T> property the boxed value's runtime type, which is T, is used,
                // so a set int? is treated like an int.
                if (propertyType.Name.StartsWith("Nullable"))
                {
                    propertyType = subobj.GetType();
                }

                // Types are matched by simple name, not by type identity.
                switch (propertyType.Name)
                {
                    case "String":
                        if (!string.IsNullOrWhiteSpace(subobj as string))
                            return true;

                        break;

                    case nameof(SwissQRInvoiceField):
                        if (!string.IsNullOrWhiteSpace(((SwissQRInvoiceField)subobj).Value))
                            return true; // Non-empty string

                        break;

                    default:
                        // Any non-null value of these kinds counts as content even when it is
                        // zero, default or an empty collection, e.g. an int of 0 or an empty List
                        // returns true.
                        if (propertyType.IsPrimitive || propertyType.Name == "DateTime" || propertyType.Name == "Guid" || propertyType.Name == "Decimal" || propertyType.IsEnum
                            || propertyType.Name.StartsWith("IEnumerable") || propertyType.Name.StartsWith("List") || propertyType.Name.StartsWith("Dictionary"))
                        {
                            return true; // Not null -> has data
                        }
                        else if (subobj.SubfieldsHaveContent())
                        {
                            return true; // We need more depth
                        }

                        break;
                }

                // Just continue
            }

            // Reached for objects whose properties are all null, blank strings or blank fields, or
            // nested objects without content.
            return false;
        }
    }
}
