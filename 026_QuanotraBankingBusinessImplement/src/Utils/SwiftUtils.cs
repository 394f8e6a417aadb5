/*
 * Checks free text against the SWIFT character set after replacing typographic apostrophes.
 */
using Quanotra.Banking.Business.Utils;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    internal class SwiftUtils : FinanceUtils
    {
        public override bool IsValid(string element)
        {
            if (string.IsNullOrWhiteSpace(element))
            {
                // Unlike the other checkers, null or blank text counts as valid.
                return true;
            }

            return SwiftCharset.Instance.Match(element);
        }

        public override string Canonicalize(string element)
        {
            if (string.IsNullOrWhiteSpace(element))
            {
                return element;
            }

            // Only the right single quotation mark is replaced, with an ASCII apostrophe; other
            // characters are left for IsValid to judge.
            return element.Replace('’', '\'');
        }
    }
}
