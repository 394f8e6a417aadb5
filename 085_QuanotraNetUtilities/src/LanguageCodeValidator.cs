/*
 * Accepts only the exact, case-sensitive codes "fr" and "de".
 */
#nullable enable

using System.Diagnostics.CodeAnalysis;

namespace Quanotra.Net.Utilities
{
    public static class LanguageCodeValidator
    {
        public static bool IsValid(string code)
        {
            // A null code matches no case and falls through to false.
            switch (code)
            {
                case "fr":
                case "de":
                    return true;
            }

            return false;
        }
    }
}
