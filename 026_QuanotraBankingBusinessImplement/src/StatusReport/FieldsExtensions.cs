/*
 * Flattens an original transaction reference object graph into a dictionary of path-to-text
 * entries by reflection. ParseFields starts the recursive walk with an empty prefix, so each
 * collected path begins with a dot, then renames every key through PostProcessFieldName.
 * ParseObjectProperties writes leaf values (strings, enums, booleans, dates, numbers) under their
 * dotted path and recurses into arrays and into each non-null property of other objects, filling
 * one shared dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Quanotra.Banking.Business.Implementation.Resources.Pain002.V3;

namespace Quanotra.Banking.Business.Implementation.StatusReport
{
    internal static class FieldsExtensions
    {
        /// <summary>
        /// A null reference yields null rather than an empty dictionary; CreateStatusReport later
        /// substitutes an empty one for a null.
        /// </summary>
        public static Dictionary<string, string> ParseFields(this OriginalTransactionReference13 transaction)
        {
            if (transaction == null)
            {
                return null;
            }

            var fields = new Dictionary<string, string>();
            ParseObjectProperties(transaction, "", fields);

            // The keys are copied with ToList first because entries are added and removed inside
            // the loop, which would otherwise break the enumeration.
            foreach (var name in fields.Keys.ToList())
            {
                var newName = PostProcessFieldName(name);
                if (newName != name)
                {
                    fields.Add(newName, fields[name]);
                    fields.Remove(name);
                }
            }

            return fields;
        }

        /// <summary>
        /// The name parameter is the path built so far: the first call passes an empty string, and
        /// each nested property appends a dot and its property name.
        /// </summary>
        private static void ParseObjectProperties(Object obj, string name, Dictionary<string, string> fields)
        {
            // Get info about the current type

            var info = obj.GetType().GetTypeInfo();

            // Handle strings

            if (obj is String || info.Name == "String" || info.IsEnum)
            {
                fields.Add (name, obj.ToString ());
                return;
            }

            // Handle booleans (specified flags are ignored)

            if (obj is Boolean || info.Name == "Boolean")
            {
                // Flags ending in Specified, which XmlSerializer uses to mark whether an optional
                // value is present, are dropped so only real boolean data is kept.
                if (!name.EndsWith("Specified"))
                {
                    fields.Add(name, (obj as bool?)?.ToString(CultureInfo.InvariantCulture));
                }
                return;
            }

            // Handle dates (zero dates are ignored)

            if (obj is DateTime || info.Name == "DateTime")
            {
                // DateTime(1, 1, 1) equals default(DateTime), so unset dates leave no entry.
                if (DateTime.Compare((DateTime)obj, new DateTime(1, 1, 1)) != 0)
                {
                    fields.Add(name, (obj as DateTime?)?.ToString(CultureInfo.InvariantCulture));
                }
                return;
            }

            // Handle numbers

            if (info.IsPrimitive ||
                obj is decimal || obj is float || obj is double ||
                info.Name == "Double" || info.Name == "Float" || info.Name == "Decimal")
            {
                // Numbers are parsed back into a decimal and rewritten with the invariant culture,
                // so the stored text does not depend on the thread culture.
                fields.Add(name, decimal.Parse(obj.ToString()).ToString(CultureInfo.InvariantCulture));
                return;
            }

            // Handle arrays (if there is more than one element, the array
            // index is appended to the base name)
            
            if (obj.GetType().IsArray)
            {
                var array = ((Array)obj).Cast<object>();

                // One element keeps the parent name unchanged, while more elements get an index
                // suffix; for example, a two-element array at .Nm yields .Nm(0) and .Nm(1). An
                // empty array adds nothing.
                if (array.Count() == 1)
                {
                    ParseObjectProperties(array.ElementAt(0), name, fields);
                    return;
                }
                if (array.Count() > 1)
                {
                    for (int i = 0; i < array.Count(); i++)
                    {
                        ParseObjectProperties(array.ElementAt(i), string.Format(CultureInfo.InvariantCulture, "{0}({1})", name, i), fields);
                    }
                    return;
                }
                return;
            }

            // Handle all other objects

            foreach (var prop in obj.GetType().GetRuntimeProperties())
            {
                var value = prop.GetValue(obj);
                // Null properties are skipped, so absent optional elements produce no key.
                if (value != null)
                {
                    ParseObjectProperties(value, string.Format(CultureInfo.InvariantCulture, "{0}.{1}", name, prop.Name), fields);
                }
            }
        }

        /// <summary>
        /// For example, the collected path .A.Item.Value is stored as A.
        /// </summary>
        private static string PostProcessFieldName(string fieldName)
        {
            // Removes the leading dot and removes all suffixes that
            // are irrelevant in the name of the field
            return fieldName.TrimStart('.').Replace(".Value", "").Replace(".Item", "");
        }
    }
}
