/*
 * Adds gettext-style lookups to three kinds of localizable object, each set fetching a catalog
 * from CatalogRepository.Default and passing the call straight to it. ILocalizable<T> uses T's
 * assembly name as domain, ILocalizable uses the object's Domain, and both use the current UI
 * culture; ILocalizableSpecificCulture also supplies its own Culture. After the first call for a
 * domain and culture, getting the catalog is a dictionary lookup under a lock.
 */
using NGettext;

namespace Alririo.Localization
{
    public static class LocalizableExtensions
    {
        /// <summary>
        /// The receiver is unused; only T matters, so every ILocalizable&lt;T&gt; with the same T
        /// shares one domain.
        /// </summary>
        public static string DefaultDomain<T>(this ILocalizable<T> self) => Localizable.DefaultDomain<T>();

        /// <summary>
        /// Reads CultureInfo.CurrentUICulture on each call, so changing it switches to another
        /// cached catalog.
        /// </summary>
        public static ICatalog DefaultCatalog<T>(this ILocalizable<T> self) => CatalogRepository.Default.GetCatalog(self.DefaultDomain<T>());

        public static string GetString<T>(this ILocalizable<T> self, string text) =>
            self.DefaultCatalog<T>().GetString(text);

        /// <summary>
        /// With only text given, the compiler picks the overload above; this one forwards args for
        /// the catalog to format into the translation.
        /// </summary>
        public static string GetString<T>(this ILocalizable<T> self, string text, params object[] args) =>
            self.DefaultCatalog<T>().GetString(text, args);

        /// <summary>
        /// n picks the form by the catalog's plural rules; with no translation found, n = 1 returns
        /// text and n = 3 returns pluralText.
        /// </summary>
        public static string GetPluralString<T>(this ILocalizable<T> self, string text, string pluralText, long n) =>
            self.DefaultCatalog<T>().GetPluralString(text, pluralText, n);

        public static string GetPluralString<T>(this ILocalizable<T> self, string text, string pluralText, long n, params object[] args) =>
            self.DefaultCatalog<T>().GetPluralString(text, pluralText, n, args);

        /// <summary>
        /// context separates identical source texts that need different translations.
        /// </summary>
        public static string GetParticularString<T>(this ILocalizable<T> self, string context, string text) =>
            self.DefaultCatalog<T>().GetParticularString(context, text);

        public static string GetParticularString<T>(this ILocalizable<T> self, string context, string text, params object[] args) =>
            self.DefaultCatalog<T>().GetParticularString(context, text, args);

        /// <summary>
        /// Combines context with plural selection; n follows the same rule as GetPluralString.
        /// </summary>
        public static string GetParticularPluralString<T>(this ILocalizable<T> self, string context, string text, string pluralText, long n) =>
            self.DefaultCatalog<T>().GetParticularPluralString(context, text, pluralText, n);

        public static string GetParticularPluralString<T>(this ILocalizable<T> self, string context, string text, string pluralText, long n, params object[] args) =>
            self.DefaultCatalog<T>().GetParticularPluralString(context, text, pluralText, n, args);

        /// <summary>
        /// Uses the object's own Domain, which Localizable derives from its runtime type, with the
        /// current UI culture.
        /// </summary>
        public static ICatalog DefaultCatalog(this ILocalizable self) => CatalogRepository.Default.GetCatalog(self.Domain);

        public static string GetString(this ILocalizable self, string text) =>
            self.DefaultCatalog().GetString(text);

        public static string GetString(this ILocalizable self, string text, params object[] args) =>
            self.DefaultCatalog().GetString(text, args);

        public static string GetPluralString(this ILocalizable self, string text, string pluralText, long n) =>
            self.DefaultCatalog().GetPluralString(text, pluralText, n);

        public static string GetPluralString(this ILocalizable self, string text, string pluralText, long n, params object[] args) =>
            self.DefaultCatalog().GetPluralString(text, pluralText, n, args);

        public static string GetParticularString(this ILocalizable self, string context, string text) =>
            self.DefaultCatalog().GetParticularString(context, text);

        public static string GetParticularString(this ILocalizable self, string context, string text, params object[] args) =>
            self.DefaultCatalog().GetParticularString(context, text, args);

        public static string GetParticularPluralString(this ILocalizable self, string context, string text, string pluralText, long n) =>
            self.DefaultCatalog().GetParticularPluralString(context, text, pluralText, n);

        public static string GetParticularPluralString(this ILocalizable self, string context, string text, string pluralText, long n, params object[] args) =>
            self.DefaultCatalog().GetParticularPluralString(context, text, pluralText, n, args);

        /// <summary>
        /// For an object implementing ILocalizableSpecificCulture, such as Localizable, the
        /// compiler prefers these overloads over the ILocalizable ones, so its Culture is used
        /// instead of the current UI culture.
        /// </summary>
        public static ICatalog DefaultCatalog(this ILocalizableSpecificCulture self) => CatalogRepository.Default.GetCatalog(self.Domain, self.Culture);

        /// <summary>
        /// Each call reads Domain and Culture afresh, so a change to either takes effect on the
        /// next lookup.
        /// </summary>
        public static string GetString(this ILocalizableSpecificCulture self, string text) =>
            self.DefaultCatalog().GetString(text);

        public static string GetString(this ILocalizableSpecificCulture self, string text, params object[] args) =>
            self.DefaultCatalog().GetString(text, args);

        public static string GetPluralString(this ILocalizableSpecificCulture self, string text, string pluralText, long n) =>
            self.DefaultCatalog().GetPluralString(text, pluralText, n);

        public static string GetPluralString(this ILocalizableSpecificCulture self, string text, string pluralText, long n, params object[] args) =>
            self.DefaultCatalog().GetPluralString(text, pluralText, n, args);

        public static string GetParticularString(this ILocalizableSpecificCulture self, string context, string text) =>
            self.DefaultCatalog().GetParticularString(context, text);

        public static string GetParticularString(this ILocalizableSpecificCulture self, string context, string text, params object[] args) =>
            self.DefaultCatalog().GetParticularString(context, text, args);

        public static string GetParticularPluralString(this ILocalizableSpecificCulture self, string context, string text, string pluralText, long n) =>
            self.DefaultCatalog().GetParticularPluralString(context, text, pluralText, n);

        /// <summary>
        /// Same forwarding as the overloads above; args reach the catalog for formatting of the
        /// chosen plural form.
        /// </summary>
        public static string GetParticularPluralString(this ILocalizableSpecificCulture self, string context, string text, string pluralText, long n, params object[] args) =>
            self.DefaultCatalog().GetParticularPluralString(context, text, pluralText, n, args);
    }
}
