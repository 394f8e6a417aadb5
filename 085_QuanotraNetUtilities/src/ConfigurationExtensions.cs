/*
 * Reads typed settings from an IConfiguration by key and converts the raw string to an int,
 * string, string array, bool or enum. Each method first rejects a null configuration or key, then
 * looks the key up once. It then applies its own rule for missing, empty and unparsable text,
 * usually falling back to the caller's default and throwing when there is none.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.Globalization;

namespace Quanotra.Net.Utilities
{
    public static class ConfigurationExtensions
    {
        public static int GetInt(this IConfiguration configuration, string name, int? defaultValue = null)
        {
            ArgumentNullException.ThrowIfNull(configuration);
            ArgumentNullException.ThrowIfNull(name);

            var stringValue = configuration[name];

            // A missing value and an empty value are treated alike here. With "" and defaultValue
            // 5 the result is 5, and with no default an InvalidOperationException is thrown.
            if (string.IsNullOrEmpty(stringValue))
            {
                return defaultValue ?? throw new InvalidOperationException($"Missing {name} in configuration");
            }

            // Parsing uses the invariant culture, so "42" gives 42 on any machine. Text such as
            // "4.2" or "abc" falls back to the default, or throws FormatException when there is
            // none.
            if (!int.TryParse(stringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
            {
                return defaultValue ?? throw new FormatException($"Value is not a number: {stringValue}");
            }

            return value;
        }

        /// <summary>
        /// Because defaultValue is params, a call that passes no default receives an empty array,
        /// so only an explicit null makes a missing key throw.
        /// </summary>
        public static string[] GetStringArray(this IConfiguration configuration, string name, params string[]? defaultValue)
        {
            ArgumentNullException.ThrowIfNull(configuration);
            ArgumentNullException.ThrowIfNull(name);

            var stringValue = configuration[name];

            if (stringValue == null)
            {
                return defaultValue ?? throw new InvalidOperationException($"Missing {name} in configuration");
            }

            if (stringValue.Length == 0)
            {
                return Array.Empty<string>();
            }

            // Entries are separated by ';' and empty pieces are dropped, so "a;;b;" yields ["a",
            // "b"].
            return stringValue.Split(';', StringSplitOptions.RemoveEmptyEntries);
        }

        public static string GetString(this IConfiguration configuration, string name, string? defaultValue = null)
        {
            ArgumentNullException.ThrowIfNull(configuration);
            ArgumentNullException.ThrowIfNull(name);

            var stringValue = configuration[name];

            if (stringValue == null)
            {
                return defaultValue ?? throw new InvalidOperationException($"Missing {name} in configuration");
            }

            return stringValue;
        }

        public static bool GetBool(this IConfiguration configuration, string name)
        {
            ArgumentNullException.ThrowIfNull(configuration);
            ArgumentNullException.ThrowIfNull(name);

            // Upper-casing with the invariant culture makes "true", "True" and "TRUE" all match.
            var stringValue = configuration[name]?.ToUpperInvariant();

            // A missing key counts as false, but an empty value is neither null nor a recognised
            // word, so it falls through to the exception.
            if (stringValue == null || stringValue == "FALSE")
            {
                return false;
            }

            if (stringValue == "TRUE")
            {
                return true;
            }

            throw new InvalidOperationException($"Configuration {name} is not a boolean");
        }

        public static TEnum GetEnum<TEnum>(this IConfiguration configuration, string name, TEnum defaultValue)
            where TEnum : struct
        {
            ArgumentNullException.ThrowIfNull(configuration);
            ArgumentNullException.ThrowIfNull(name);

            var stringValue = configuration[name];

            if (string.IsNullOrEmpty(stringValue))
            {
                return defaultValue;
            }

            // Names match without regard to case, and text that names no member of TEnum makes
            // Enum.Parse throw.
            return Enum.Parse<TEnum>(stringValue, ignoreCase: true);
        }
    }
}
