using System.Text.RegularExpressions;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    /// <summary>
    /// The characters Swiss payment files may carry: printable Basic Latin, the Latin-1
    /// supplement, Latin Extended-A, the Romanian S/T with comma and the euro sign. Line breaks,
    /// control characters and other scripts are outside it.
    /// </summary>
    internal sealed class SwiftCharset
    {
        public static SwiftCharset Instance { get; } = new SwiftCharset();

        private static readonly Regex Pattern = new Regex("^[\u0020-\u007E\u00A0-\u017F\u0218-\u021B\u20AC]*$");

        private SwiftCharset()
        {
        }

        public bool Match(string text) => text != null && Pattern.IsMatch(text);
    }
}
