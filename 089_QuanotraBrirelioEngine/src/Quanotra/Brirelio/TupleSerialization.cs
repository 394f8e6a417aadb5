/*
 * Stores a sequence of string key/value pairs as UTF-8 text, one "key:value" line per pair, and
 * reads it back by splitting each line at its first colon. The CreateTupleFor helpers encode typed
 * values as strings, using invariant or round-trip formats for numbers and dates. Readers walk the
 * pairs with extension methods on IEnumerator that check each expected key in order and convert
 * its value. The Parse family reads Current and then advances, so the caller must call MoveNext
 * once before the first Parse; the obsolete ParseNext family advances first and then reads.
 * EnsureIsAtEnd advances once more and throws if a pair is still there.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using Quanotra;
using Quanotra.ComponentModel;
using Quanotra.Diagnostics;


namespace Quanotra.Brirelio
{
	public static class TupleSerialization
	{
		/// <summary>
		/// Every pair is validated and the whole text built in memory before the single write, so a
		/// null or invalid pair throws before the file is created or overwritten.
		/// </summary>
		public static void Serialize(FileInfo file, IEnumerable<Tuple<string, string>> data)
		{
			Contract.ThrowIfNull(file, "file");
			Contract.ThrowIfNull(data, "data");

			// Keys may not hold ':' because reading splits at the first colon; values may, since
			// all text after that colon is kept. For key "a" and value "b:c", the line "a:b:c"
			// reads back as "a" and "b:c". Line breaks are barred in both so that each pair stays
			// on one line.
			var invalidKeyCharacters = new char[] { ':', '\n', '\r' };
			var invalidValueCharacters = new char[] { '\n', '\r' };
            var str = new StringBuilder();
			foreach (var tuple in data)
			{
                if (tuple == null)
                {
                    throw new ArgumentException("An element within data is null.");
                }
				var key = tuple.Item1;
				var value = tuple.Item2;
                Contract.ThrowIfNull(key, "key");
                Contract.ThrowIfNull(value, "value");
                CheckStringForChars(key, invalidKeyCharacters);
                CheckStringForChars(value, invalidValueCharacters);
                var serializedTuple = key + ":" + value;
                str.AppendLine(serializedTuple);
			}

			// Encoding.UTF8 writes a byte order mark, which ReadAllLines with the same encoding
			// skips when reading back.
			File.WriteAllText(file.FullName, str.ToString(), Encoding.UTF8);
		}

        public static IEnumerable<Tuple<string, string>> Deserialize(FileInfo file)
        {
            Contract.ThrowIfNull(file, "file");

            // The whole file is read at once, but the private Deserialize is an iterator, so a
            // malformed line throws only when enumeration reaches it; an empty file yields no
            // pairs.
            var lines = File.ReadAllLines(file.FullName, Encoding.UTF8);
            return Deserialize(lines);
        }

        public static Tuple<string, string> CreateTupleForString(string key, string value)
        {
            return Tuple.Create(key, value);
        }

        /// <summary>
        /// Uses the enum's ToString, which gives the member name for a defined value.
        /// </summary>
        public static Tuple<string, string> CreateTupleForEnum<T>(string key, T value) where T : struct
        {
            var encoded = value.ToString();
            return Tuple.Create(key, encoded);
        }

        public static Tuple<string, string> CreateTupleForDateTime(string key, DateTime value)
        {
            var encoded = value.ToString("O");  // use ISO 8601 format
            return Tuple.Create(key, encoded);
        }

        public static Tuple<string, string> CreateTupleForBool(string key, bool value)
        {
            // bool.ToString yields "True" or "False", and bool.TryParse in ParseBool accepts those
            // case-insensitively.
            var encoded = value.ToString();
            return Tuple.Create(key, encoded);
        }

        public static Tuple<string, string> CreateTupleForInt(string key, int value)
        {
            // Invariant culture matches ParseInt, so a value such as -1234 is written as "-1234"
            // without culture-specific signs or group separators.
            var encoded = value.ToString(CultureInfo.InvariantCulture);
            return Tuple.Create(key, encoded);
        }

#pragma warning disable 0618  // Obsolete

        /// <summary>
        /// The ParseNext family advances before reading, so it starts on a freshly created
        /// enumerator without a priming MoveNext.
        /// </summary>
        [Obsolete("Use Parse... instead")]
        public static string ParseNextString(this IEnumerator<Tuple<string, string>> enumerator, string key)
        {
            return enumerator.ParseNextElement(key, s => s);
        }

        [Obsolete("Use Parse... instead")]
        public static T ParseNextEnum<T>(this IEnumerator<Tuple<string, string>> enumerator, string key)
            where T : struct
        {
            return enumerator.ParseNextElement(key, s =>
                {
                    try
                    {
                        // Any failure from Enum.Parse, such as an unknown name, is rethrown as
                        // InvalidDataException so that all parse errors share one type.
                        return (T) Enum.Parse(typeof(T), s);
                    }
                    catch (Exception)
                    {
                        throw new InvalidDataException("Invalid enum");
                    }
                });
        }

        [Obsolete("Use Parse... instead")]
        public static DateTime ParseNextDateTime(this IEnumerator<Tuple<string, string>> enumerator, string key)
        {
            return enumerator.ParseNextElement(key, s =>
                {
                    DateTime x;
                    if (!DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out x))
                    {
                        throw new InvalidDataException("Invalid date time.");
                    }
                    return x;
                });
        }

        [Obsolete("Use Parse... instead")]
        public static bool ParseNextBool(this IEnumerator<Tuple<string, string>> enumerator, string key)
        {
            return enumerator.ParseNextElement(key, s =>
                {
                    bool x;
                    if (!bool.TryParse(s, out x))
                    {
                        throw new InvalidDataException("Invalid boolean.");
                    }
                    return x;
                });
        }

        [Obsolete("Use Parse... instead")]
        public static int ParseNextInt(this IEnumerator<Tuple<string, string>> enumerator, string key)
        {
            return enumerator.ParseNextElement(key, s =>
                {
                    int x;
                    if (!int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out x))
                    {
                        throw new InvalidDataException("Invalid boolean.");
                    }
                    return x;
                });
        }

#pragma warning restore 0618

        /// <summary>
        /// Parse family: reads the pair at Current, checks its key, then advances, leaving the next
        /// pair ready for the next call.
        /// </summary>
        public static string ParseString(this IEnumerator<Tuple<string, string>> enumerator, string key)
        {
            return enumerator.ParseElement(key, s => s);
        }

        public static T ParseEnum<T>(this IEnumerator<Tuple<string, string>> enumerator, string key, out IRange revision)
            where T : struct
        {
            IRange tagRevision = null;
            // Out parameters cannot be used inside a lambda, so the revision goes through the
            // captured local tagRevision and is copied to revision only after parsing succeeds.
            // Any exception from the tag lookup becomes InvalidDataException, and the caller then
            // never sees an out value.
            T result = enumerator.ParseElement(key, s =>
            {
                try
                {
                    var rTag = RTag.Tag<T>(TagName.Get(s));
                    tagRevision = rTag.Revision;
                    return rTag.Value;
                }
                catch (Exception)
                {
                    throw new InvalidDataException("Invalid enum");
                }
            });
            revision = tagRevision;
            return result;
        }

        public static T ParseEnum<T>(this IEnumerator<Tuple<string, string>> enumerator, string key)
            where T : struct
        {
            // Discards the revision for callers that need only the value.
            IRange revision;
            return enumerator.ParseEnum<T>(key, out revision);
        }

        public static DateTime ParseDateTime(this IEnumerator<Tuple<string, string>> enumerator, string key)
        {
            return enumerator.ParseElement(key, s =>
            {
                DateTime x;
                // RoundtripKind keeps the Kind of the "O" text written by CreateTupleForDateTime.
                if (!DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out x))
                {
                    throw new InvalidDataException("Invalid date time.");
                }
                return x;
            });
        }

        public static bool ParseBool(this IEnumerator<Tuple<string, string>> enumerator, string key)
        {
            return enumerator.ParseElement(key, s =>
            {
                bool x;
                if (!bool.TryParse(s, out x))
                {
                    throw new InvalidDataException("Invalid boolean.");
                }
                return x;
            });
        }

        public static int ParseInt(this IEnumerator<Tuple<string, string>> enumerator, string key)
        {
            return enumerator.ParseElement(key, s =>
            {
                int x;
                if (!int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out x))
                {
                    throw new InvalidDataException("Invalid integer.");
                }
                return x;
            });
        }

        /// <summary>
        /// Calls MoveNext once more and throws if it yields a pair; the enumerator moves either
        /// way.
        /// </summary>
        public static void EnsureIsAtEnd(this IEnumerator<Tuple<string, string>> enumerator)
        {
            Contract.ThrowIfNull(enumerator, "enumerator");
            if (enumerator.MoveNext())
            {
                throw new InvalidDataException("There is a next element, but there should not.");
            }
        }

        /// <summary>
        /// Advances first and then returns Current, so a sequence with no further pair throws
        /// InvalidDataException instead of returning a stale Current.
        /// </summary>
        public static Tuple<string, string> NextElement(this IEnumerator<Tuple<string, string>> enumerator)
        {
            if (!enumerator.MoveNext())
            {
                throw new InvalidDataException("There is no next element.");
            }
            return enumerator.Current;
        }

    #region private methods

        private static IEnumerable<Tuple<string, string>> Deserialize(string[] lines)
        {
            foreach (var line in lines)
            {
                // Splits at the first colon: "Mode:Auto" gives index 4, key "Mode", and a value
                // from index 5 of length 9 - 5 = 4, "Auto". A line without any colon gives index
                // -1, and Substring(0, -1) throws ArgumentOutOfRangeException.
                var index = line.IndexOf(':');
                var key = line.Substring(0, index);
                var value = line.Substring(index + 1, line.Length - (index + 1));
                yield return Tuple.Create(key, value);
            }
        }

        /// <summary>
        /// Assumes that enumerator.Current is not null. If there is a next element, it will be
        /// available in enumerator.Current, so that every method can assume that enumerator.Current
        /// is not null.
        /// </summary>
        [Obsolete("Use Parse... instead")]
        private static T ParseNextElement<T>(this IEnumerator<Tuple<string, string>> enumerator, string key, Func<string, T> valueParser)
        {
            Contract.ThrowIfNull(enumerator, "enumerator");
            Contract.ThrowIfNullOrEmpty(key, "key");
            Contract.ThrowIfNull(valueParser, "valueParser");

            return key.ParseElement(valueParser, enumerator.NextElement());
        }

        /// <summary>
        /// Assumes that enumerator.Current is not null. If there is a next element, it will be
        /// available in enumerator.Current, so that every method can assume that enumerator.Current
        /// is not null.
        /// </summary>
        private static T ParseElement<T>(this IEnumerator<Tuple<string, string>> enumerator, string key, Func<string, T> valueParser)
        {
            Contract.ThrowIfNull(enumerator, "enumerator");
            Contract.ThrowIfNullOrEmpty(key, "key");
            Contract.ThrowIfNull(valueParser, "valueParser");

            // Current is read before advancing, so the caller must already have moved onto the
            // first pair; the result of MoveNext is ignored, so this call does not report reaching
            // the end.
            var currentElement = enumerator.Current;
            Contract.ThrowIfNull(currentElement, "enumerator.Current");
            enumerator.MoveNext();
            return key.ParseElement(valueParser, currentElement);
        }

        private static T ParseElement<T>(this string key, Func<string, T> valueParser, Tuple<string, string> currentElement)
        {
            var actualKey = currentElement.Item1;
            var value = currentElement.Item2;
            // Keys are compared ordinally with ==, so the Parse calls must ask for keys in exactly
            // the order they were serialized, and the value parser runs only after the key
            // matches.
            if (actualKey != key)
            {
                throw new InvalidDataException(
                    "Invalid key: '" + actualKey +
                    "' expected but '" + key + "' found.");
            }
            return valueParser(value);
        }

        private static void CheckStringForChars(string data, char[] forbiddenChars) {
            // IndexOfAny returns -1 when none of the characters occurs, so any non-negative index
            // means a forbidden character.
            var first = data.IndexOfAny(forbiddenChars);
            if (first >= 0)
            {
                var message = "Usage of forbidden char in string.";
                throw new ArgumentException(message);
            }
        }
    #endregion
	}
}
