/*
 * Text helpers for a line-based KEY=value accounting plan file. Content is decoded as Windows-1252
 * and split into non-empty lines. The header is everything before the first BEGIN= line, and a
 * section lies between BEGIN=name and END=name. Entries inside a section start at ENTRY lines, and
 * a value may run onto following lines that are not keys. ExtractValue underlies the higher-level
 * readers for flags, main currency, period dates, locales and localized names.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Quanotra.Banking.Business.Implementation.AccountingPlan.Parsers
{
    internal static class PlanExtensions
    {
        public static IEnumerable<string> ToLines(this IFile file)
        {
            // RemoveEmptyEntries drops empty lines, so blank lines never reach the section and
            // entry logic.
            return file.Content
                .ToWin1252String()
                .CanonicalizeNewLines()
                .Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries)
                .ToList();
        }

        public static IEnumerable<string> ExtractHeader(this IEnumerable<string> doc)
        {
            return doc
                .TakeWhile(line => !line.StartsWith("BEGIN="))
                .ToList();
        }

        public static IEnumerable<string> ExtractSection(this IEnumerable<string> doc, string sectionName)
        {
            // Example: [A, BEGIN=X, k=1, END=X] is reduced to [k=1], because Skip(1) removes the
            // BEGIN line. A missing section yields an empty list, and a missing END line runs to
            // the end of the document.
            return doc
                .SkipWhile(line => line != "BEGIN=" + sectionName)
                .TakeWhile(line => line != "END=" + sectionName)
                .Skip(1)
                .ToList();
        }

        public static IEnumerable<IEnumerable<string>> ExtractEntries(this IEnumerable<string> section)
        {
            // An ENTRY marker is prepended so the section always starts with a separator. The
            // first group produced by Split is then discarded by Skip(1).
            var concat = new List<string>() { "ENTRY" }.Concat(section);

            return concat
                .Split(line => line == "ENTRY")
                .Skip(1)
                .ToList();
        }

        public static string ExtractValue(this IEnumerable<string> block, string valueName)
        {
            // Collects the first line that starts with "KEY=" and every following line until the
            // next line that matches KeyPattern, joined with CRLF. "NAME.1=" does not match the
            // key "NAME", because the "=" must follow the key directly.
            var value = string.Join
            (
                "\r\n",
                block
                    .SkipWhile(line => !line.StartsWith(valueName + "="))
                    .TakeWhile((line, index) => index == 0 || !KeyPattern.Match(line).Success)
            );

            // A missing key leaves an empty string, which is shorter than "KEY=", so null is
            // returned. For example, an absent FLAGS gives "" and then null.
            if (value.Count() < valueName.Count() + 1)
            {
                return null;
            }

            // Removes the "KEY=" prefix and trims. For example, "DATEBEG=01.01.2020" becomes
            // "01.01.2020".
            return string
                .Join("", value.Skip(valueName.Count() + 1))
                .Trim();
        }

        public static IAccountingPlanTemplateConfiguration ExtractConfiguration(this IEnumerable<string> header)
        {
            var factory = InterfaceProvider
                .Provide<IAccountingPlanTemplateConfigurationFactory>();

            // Throws when FLAGS is missing or not an integer; analytic codes are always handled
            // regardless of the flags.
            var flag = int
                .Parse(header.ExtractValue("FLAGS"), CultureInfo.InvariantCulture);

            // VAT handling comes from flag bit 29 and TDFN from bit 19, as tested by BitSet.
            return factory.Create
            (
                vatHandled: flag.BitSet(29),
                analyticHandled: true,
                isTdfn: flag.BitSet(19)
            );
        }

        public static string ExtractMainCurrency
        (
            this IEnumerable<string> header,
            IEnumerable<IForeignCurrency> foreignCurrencies
        )
        {
            // REFCURRENCY is upper-cased and trimmed, and is null when the key is absent.
            var refCurrencyHeader = header
                .ExtractValue("REFCURRENCY")
                ?.ToUpperInvariant()
                ?.Trim();

            // A blank or unknown header currency yields "CHF" only when no foreign currency is
            // named CHF. Otherwise control falls through and the header value is returned as read,
            // even if null or unknown.
            if
            (
                string.IsNullOrWhiteSpace(refCurrencyHeader)
                || !IsKnownCurrency(refCurrencyHeader)
            )
            {
                var defaultCurrencyExistInForeignCurrencies = foreignCurrencies
                    .Any(foreignCurrency => foreignCurrency.Name == "CHF");

                if (!defaultCurrencyExistInForeignCurrencies)
                {
                    return "CHF";
                }
            }
            return refCurrencyHeader;
        }

        public static Tuple<DateTime, DateTime> ExtractDates(this IEnumerable<string> header)
        {
            // ParseExact throws if DATEBEG or DATEEND is missing (null) or not in dd.MM.yyyy form.
            // For example, "31.12.2020" parses.
            var start = DateTime.ParseExact
            (
                header.ExtractValue("DATEBEG"),
                "dd.MM.yyyy",
                CultureInfo.InvariantCulture
            );

            var end = DateTime.ParseExact
            (
                header.ExtractValue("DATEEND"),
                "dd.MM.yyyy",
                CultureInfo.InvariantCulture
            );

            return new Tuple<DateTime, DateTime>(start, end);
        }

        public static IDictionary<string, string> ExtractLocales(this IEnumerable<string> doc)
        {
            // Maps each language NUM to its ISOCODE plus "-CH". For example, NUM=2 and ISOCODE=fr
            // give "2" → "fr-CH". ToDictionary throws on a duplicate or null NUM.
            return doc
                .ExtractSection("LANGUAGES")
                .ExtractEntries()
                .ToDictionary
                (
                    language => language.ExtractValue("NUM"),
                    language => language.ExtractValue("ISOCODE") + "-CH"
                );
        }

        public static IDictionary<string, string> ExtractNames(this IEnumerable<string> account, IDictionary<string, string> locales)
        {
            // Keyed by culture name. Each culture takes NAME.<num> and falls back to plain NAME
            // when that is blank. For example, locale {"2","fr-CH"} with NAME.2=Caisse gives fr-CH
            // → Caisse. Two locales sharing one culture make ToDictionary throw.
            return
                locales
                    .ToDictionary
                    (
                        locale => locale.Value,
                        locale =>
                        {
                            string specializedValue = account.ExtractValue("NAME." + locale.Key);

                            if (string.IsNullOrWhiteSpace(specializedValue))
                            {
                                return account.ExtractValue("NAME");
                            }
                            return specializedValue;
                        }
                    );
        }

        /// <summary>
        /// A key line starts with uppercase letters, digits, dots, underscores or hyphens followed
        /// by "=". Lines in lower case therefore count as continuation text.
        /// </summary>
        private static readonly Regex KeyPattern
            = new Regex("^[A-Z0-9\\._-]+?=.*$");

        /// <summary>
        /// Numeric strings are rejected before the conversion to KnownCurrency is attempted. Any
        /// exception from the conversion counts as an unknown currency.
        /// </summary>
        private static bool IsKnownCurrency(this string currency)
        {
            try
            {
                if (currency.IsNumeric())
                {
                    return false;
                }

                var knownCurrency = currency.ToEnum<KnownCurrency>();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
