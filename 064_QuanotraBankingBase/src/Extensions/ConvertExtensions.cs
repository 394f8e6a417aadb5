/*
 * Converts between byte arrays and text (UTF-8, Windows-1252, any named or given encoding,
 * Base64), packs an int into a big-endian byte array, and formats and parses dates and window
 * handles with the invariant culture. The string and Encoding overloads differ only in how the
 * encoding is looked up.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Quanotra.Banking.Base.Extensions
{
    public static class ConvertExtensions
    {
        /// <summary>
        /// StreamReader decodes as UTF-8 by default and consumes a leading byte order mark rather
        /// than returning it as text.
        /// </summary>
        public static string ToUTF8String(this byte[] bytes)
            => new StreamReader(new MemoryStream(bytes)).ReadToEnd();

        public static string ToWin1252String(this byte[] bytes)
            => bytes.ToEncodedString(CodePagesEncodingProvider.Instance.GetEncoding(1252));

        public static string ToEncodedString(this byte[] bytes, string encoding)
            => Encoding.GetEncoding(encoding).GetString(bytes, 0, bytes.Count());

        public static string ToEncodedString(this byte[] bytes, Encoding encoding)
            => encoding.GetString(bytes, 0, bytes.Count());

        public static string ToBase64(this byte[] bytes)
            => Convert.ToBase64String(bytes);

        public static byte[] ToUTF8Bytes(this string text)
            => Encoding.UTF8.GetBytes(text);

        public static byte[] ToWin1252Bytes(this string text)
            => text.ToEncodedBytes(CodePagesEncodingProvider.Instance.GetEncoding(1252));

        public static byte[] ToEncodedBytes(this string text, string encoding)
            => Encoding.GetEncoding(encoding).GetBytes(text);

        public static byte[] ToEncodedBytes(this string text, Encoding encoding)
            => encoding.GetBytes(text);

        public static byte[] FromBase64(this string text)
            => Convert.FromBase64String(text);

        /// <summary>
        /// Returns the lowest arrayLentgh bytes, most significant first, dropping the higher ones.
        /// Example: 0x01020304 with length 2 gives 04 03 02 01 on a little-endian machine, reversed
        /// to 01 02 03 04, then Skip(2) leaves 03 04.
        /// </summary>
        public static byte[] ToBytes(this int value, int arrayLentgh = 4)
        {
            if (arrayLentgh > 4 || arrayLentgh <= 0)
            {
                throw new ArgumentException("Array length must be between 1 and 4", "ArrayLentgh");
            }
            var bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes.Skip(4 - arrayLentgh).ToArray();
        }

        public static string Print(this DateTime date, string format = null)
            => date.ToString(format ?? "o", CultureInfo.InvariantCulture);

        public static DateTime AsDate(this string date, string format = null)
            => DateTime.ParseExact(date, format ?? "o", CultureInfo.InvariantCulture);

        /// <summary>
        /// X16 pads to sixteen hex digits, e.g. 255 gives "0x00000000000000FF", which ToPtrHwnd
        /// reads back because Convert.ToInt64 in base 16 accepts the 0x prefix.
        /// </summary>
        public static string ToStringHwnd(this IntPtr hwnd)
            => "0x" + hwnd.ToString("X16", CultureInfo.InvariantCulture);

        public static IntPtr ToPtrHwnd(this string hwnd)
            => new IntPtr(Convert.ToInt64(hwnd, 16));
    }
}
