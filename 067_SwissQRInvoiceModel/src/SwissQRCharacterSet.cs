/*
 * Holds the characters allowed in invoice text and removes all others. The set is built once in
 * the static constructor. StripInvalid keeps allowed characters and line breaks, turns the degree
 * sign into 'o' and drops everything else, and the array overload does this for each line.
 * SwissQRInvoiceField runs every value through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SwissQRInvoice.Model
{
    public static class SwissQRCharacterSet
    {
        private static readonly HashSet<char> set;

        static SwissQRCharacterSet()
        {
            string validCharacters = @"abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789.,;:'+-/()?*[]{}\`´~ !""#%&<>÷=@_$£àáâäçèéêëìíîïñòóôöùúûüýßÀÁÂÄÇÈÉÊËÌÍÎÏÒÓÔÖÙÚÛÜÑ";
            set = new HashSet<char>();
            foreach (var ch in validCharacters)
            {
                set.Add(ch);
            }
        }

        public static bool Contains(char c)
        {
            return set.Contains(c);
        }

        /// <summary>
        /// Only CR and LF are allowed on top of the set, so other control characters are removed.
        /// </summary>
        public static bool ContainsOrNewline(char c)
        {
            switch (c)
            {
                case '\n':
                case '\r':
                    return true;
            }

            return set.Contains(c);
        }

        public static string[] StripInvalid(string[] lines)
        {
            if (lines == null)
                throw new ArgumentNullException(nameof(lines));

            string[] result = new string[lines.Length];
            for (int i = 0; i < lines.Length; i++)
            {
                result[i] = StripInvalid(lines[i]) ?? string.Empty;
            }

            return result;
        }

        public static string StripInvalid(string text)
        {
            // Returns the input string itself when nothing needs removing; null gives an empty
            // string.
            if (string.IsNullOrEmpty(text) || text.All(x => ContainsOrNewline(x)))
                return text ?? string.Empty;

            var result = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                if (ContainsOrNewline(c))
                {
                    result.Append(c);
                    continue;
                }

                // e.g. "20°C" becomes "20oC"; any other character outside the set is dropped.
                if (c == '°')
                    result.Append('o');
            }

            return result.ToString();
        }
    }
}
