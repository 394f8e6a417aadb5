/*
 * Writes ordered key/value string pairs to a UTF-8 file, one key:value line each, and reads them
 * back lazily as pairs. The CreateTupleFor* helpers turn typed values into pairs using invariant
 * or round-trip formats. A reader takes the enumerator of Deserialize, calls ParseNext* in the
 * same key order the writer used, then calls EnsureIsAtEnd. A missing, extra or out-of-order key
 * throws InvalidDataException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Quanotra.Brirelio3.ToolBox
{
	/// <summary>
	/// Case files: UTF-8 text, one "key:value" pair per line, read back in the order written.
	/// </summary>
	public static class TupleSerialization
	{
		public static void Serialize(this IEnumerable<Tuple<string, string>> data, FileInfo file)
		{
			var text = new StringBuilder();
			foreach (var tuple in data)
			{
				// Keys may not hold a colon or line break, and values may not hold a line break.
				// Values may hold colons because reading splits at the first colon, so
				// "time:12:30" reads back as key "time" and value "12:30".
				if (tuple.Item1.IndexOfAny(new[] { ':', '\n', '\r' }) >= 0 || tuple.Item2.IndexOfAny(new[] { '\n', '\r' }) >= 0)
				{
					throw new ArgumentException("Usage of forbidden char in string.");
				}
				text.AppendLine(tuple.Item1 + ":" + tuple.Item2);
			}
			// The file is written only after every pair passed the check, so a bad pair throws
			// before anything is written.
			File.WriteAllText(file.FullName, text.ToString(), Encoding.UTF8);
		}

		/// <summary>
		/// This is an iterator: the file is read only when enumeration starts. A bad line throws at
		/// that point, after the pairs before it were already yielded.
		/// </summary>
		public static IEnumerable<Tuple<string, string>> Deserialize(this FileInfo file)
		{
			foreach (var line in File.ReadAllLines(file.FullName, Encoding.UTF8))
			{
				var index = line.IndexOf(':');
				// A line without a colon, including a blank line, is rejected.
				if (index < 0)
				{
					throw new InvalidDataException("Invalid line: " + line);
				}
				yield return Tuple.Create(line.Substring(0, index), line.Substring(index + 1));
			}
		}

		public static Tuple<string, string> CreateTupleForString(this string key, string value)
		{
			return Tuple.Create(key, value);
		}

		/// <summary>
		/// The enum is written by its name, which ParseNextEnum reads back through Enum.TryParse.
		/// </summary>
		public static Tuple<string, string> CreateTupleForEnum<T>(this string key, T value) where T : struct
		{
			return Tuple.Create(key, value.ToString());
		}

		public static Tuple<string, string> CreateTupleForDateTime(this string key, DateTime value)
		{
			// The "O" round-trip format keeps ticks and Kind; ParseNextDateTime reads them back
			// with RoundtripKind.
			return Tuple.Create(key, value.ToString("O", CultureInfo.InvariantCulture));
		}

		public static Tuple<string, string> CreateTupleForBool(this string key, bool value)
		{
			// Writes "True" or "False", which bool.Parse in ParseNextBool accepts.
			return Tuple.Create(key, value.ToString());
		}

		public static Tuple<string, string> CreateTupleForInt(this string key, int value)
		{
			return Tuple.Create(key, value.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// The ParseNext* methods advance the enumerator, then check the key of the pair reached.
		/// </summary>
		public static string ParseNextString(this IEnumerator<Tuple<string, string>> enumerator, string key)
		{
			return enumerator.ParseNext(key, s => s);
		}

		public static T ParseNextEnum<T>(this IEnumerator<Tuple<string, string>> enumerator, string key) where T : struct
		{
			return enumerator.ParseNext(key, s =>
			{
				T value;
				// Enum.TryParse also accepts numeric text, so "7" parses even when no member has
				// that value.
				if (!Enum.TryParse(s, out value))
				{
					throw new InvalidDataException("Invalid enum.");
				}
				return value;
			});
		}

		public static DateTime ParseNextDateTime(this IEnumerator<Tuple<string, string>> enumerator, string key)
		{
			return enumerator.ParseNext(key, s => DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));
		}

		public static bool ParseNextBool(this IEnumerator<Tuple<string, string>> enumerator, string key)
		{
			return enumerator.ParseNext(key, bool.Parse);
		}

		public static int ParseNextInt(this IEnumerator<Tuple<string, string>> enumerator, string key)
		{
			return enumerator.ParseNext(key, s => int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture));
		}

		public static void EnsureIsAtEnd(this IEnumerator<Tuple<string, string>> enumerator)
		{
			// If another pair exists, it is consumed by this check before the exception is thrown.
			if (enumerator.MoveNext())
			{
				throw new InvalidDataException("There is a next element, but there should not.");
			}
		}

		private static T ParseNext<T>(this IEnumerator<Tuple<string, string>> enumerator, string key, Func<string, T> parser)
		{
			// The enumerator is advanced first, so each call consumes exactly one pair, even when
			// the key then fails.
			if (!enumerator.MoveNext())
			{
				throw new InvalidDataException("There is no next element.");
			}
			// Keys are compared ordinally and case-sensitively; the message names both the
			// expected and the found key.
			if (enumerator.Current.Item1 != key)
			{
				throw new InvalidDataException("Invalid key: '" + key + "' expected but '" + enumerator.Current.Item1 + "' found.");
			}
			// Exceptions from the parser, such as FormatException from int.Parse, pass through
			// unwrapped.
			return parser(enumerator.Current.Item2);
		}
	}
}
