using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Quanotra.Banking.Base.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Joins the texts that are not blank, so "1.0.0" and an empty stage give "1.0.0".
        /// </summary>
        public static string CombineTexts(string separator, IEnumerable<string> texts)
            => string.Join(separator, texts.Where(text => !string.IsNullOrWhiteSpace(text)));

        /// <summary>
        /// Turns "\r\n" and a lone "\r" into "\n".
        /// </summary>
        public static string CanonicalizeNewLines(this string text)
            => text.Replace("\r\n", "\n").Replace('\r', '\n');

        /// <summary>
        /// The first length characters; a shorter text, or null, is returned as it is.
        /// </summary>
        public static string Truncate(this string text, int length)
            => text == null || text.Length <= length ? text : text.Substring(0, length);

        /// <summary>
        /// Pads on the left with zeroes to the length; null counts as empty, so it gives only zeroes.
        /// </summary>
        public static string PadLeftZeroes(this string text, int length)
            => (text ?? "").PadLeft(length, '0');

        public static string PadRightSpaces(this string text, int length)
            => (text ?? "").PadRight(length, ' ');

        /// <summary>
        /// The amount in cents, zero-padded on the left: 12.34 with length 6 gives "001234".
        /// </summary>
        public static string PadWithoutDot(this decimal amount, int length)
            => decimal.Round(amount * 100).ToString("0", CultureInfo.InvariantCulture).PadLeft(length, '0');

        public static string PadWithoutDot(this decimal? amount, int length)
            => (amount ?? 0m).PadWithoutDot(length);

        /// <summary>
        /// Splits on "\r\n", "\n" and "\r"; null gives no lines.
        /// </summary>
        public static string[] SplitOnNewLine(this string text)
            => text?.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None) ?? Array.Empty<string>();

        /// <summary>
        /// Cuts the text into pieces of the size, the last one possibly shorter.
        /// </summary>
        public static IEnumerable<string> SplitIntoChunks(this string text, int size)
        {
            for (var index = 0; index < text.Length; index += size)
            {
                yield return text.Substring(index, Math.Min(size, text.Length - index));
            }
        }

        /// <summary>
        /// The first character, as text.
        /// </summary>
        public static string Head(this string text) => text.Substring(0, 1);

        /// <summary>
        /// All but the first character.
        /// </summary>
        public static string Tail(this string text) => text.Substring(1);

        /// <summary>
        /// The last character, as text (a check digit, for example).
        /// </summary>
        public static string Last(this string text) => text.Substring(text.Length - 1);

        /// <summary>
        /// All but the last character (the digits a check digit covers, for example).
        /// </summary>
        public static string TailFromEnd(this string text) => text.Substring(0, text.Length - 1);

        /// <summary>
        /// True for a text of digits only.
        /// </summary>
        public static bool IsNumeric(this string text)
            => !string.IsNullOrEmpty(text) && text.All(character => character >= '0' && character <= '9');

        /// <summary>
        /// Removes accents: "Genève" gives "Geneve"; null stays null.
        /// </summary>
        public static string RemoveDiacritics(this string text)
            => text == null
                ? null
                : new string(text.Normalize(NormalizationForm.FormD).Where(character => CharUnicodeInfo.GetUnicodeCategory(character) != UnicodeCategory.NonSpacingMark).ToArray()).Normalize(NormalizationForm.FormC);
    }
}
