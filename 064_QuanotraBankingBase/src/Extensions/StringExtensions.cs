using System.Collections.Generic;
using System.Linq;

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
    }
}
