/*
 * Names one translation catalog by domain and culture; keys are equal when the domain strings
 * match exactly and the cultures compare equal.
 */
using System;
using System.Globalization;

namespace Alririo.Localization
{
    public class CatalogKey : IEquatable<CatalogKey>
    {
        public CatalogKey(string domain, CultureInfo culture)
        {
            Domain = domain;
            Culture = culture;
        }

        public CultureInfo Culture { get; }

        public string Domain { get; }

        /// <summary>
        /// Prints only the two-letter language, so en-US and en-GB keys look alike yet are unequal.
        /// </summary>
        public override string ToString() => $"Domain = {Domain}, Culture = {Culture.TwoLetterISOLanguageName}";

        public override int GetHashCode() => Domain.GetHashCode() ^ Culture.GetHashCode();

        public override bool Equals(object obj) => Equals(obj as CatalogKey);

        public bool Equals(CatalogKey other) => other != null && Domain == other.Domain && Equals(Culture, other.Culture);
    }
}
