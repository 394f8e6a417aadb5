/*
 * Guards locale arguments. Only the exact, case-sensitive values "fr" and "de" pass, and anything
 * else, null included, throws ArgumentOutOfRangeException. The second guard also lets null or
 * empty values through.
 */
namespace Quanotra.Auth;

using System;

public static class AuthLocales
{
    public static void EnsureSupportedLocale(string locale)
    {
        switch (locale)
        {
            case "fr":
            case "de":
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(locale));
        }
    }

    public static void EnsureEmptyOrSupportedLocale(string locale)
    {
        if (String.IsNullOrEmpty(locale))
        {
            return;
        }

        AuthLocales.EnsureSupportedLocale(locale);
    }
}
