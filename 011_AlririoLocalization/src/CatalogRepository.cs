/*
 * Caches NGettext catalogs by domain and culture, building each one on first request from the
 * locale folder beside the application and returning the same instance afterwards. Every public
 * overload narrows to a CatalogKey: a type gives its assembly name as domain, a culture name
 * becomes a CultureInfo, and an omitted culture becomes the current UI culture at call time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NGettext;

namespace Alririo.Localization
{
    public class CatalogRepository
    {
        private readonly Dictionary<CatalogKey, ICatalog> container = new Dictionary<CatalogKey, ICatalog>();

        /// <summary>
        /// Shared instance used by the methods in LocalizableExtensions.
        /// </summary>
        public static readonly CatalogRepository Default = new CatalogRepository();

        public ICatalog GetCatalog<T>() => GetCatalog(Localizable.DefaultDomain(typeof(T)));

        public ICatalog GetCatalog<T>(string culture) => GetCatalog(Localizable.DefaultDomain(typeof(T)), culture);

        public ICatalog GetCatalog<T>(CultureInfo culture) => GetCatalog(Localizable.DefaultDomain(typeof(T)), culture);

        public ICatalog GetCatalog(Type type) => GetCatalog(Localizable.DefaultDomain(type));

        public ICatalog GetCatalog(Type type, string culture) => GetCatalog(Localizable.DefaultDomain(type), culture);

        public ICatalog GetCatalog(Type type, CultureInfo culture) => GetCatalog(Localizable.DefaultDomain(type), culture);

        public ICatalog GetCatalog(string domain) => GetCatalog(domain, this.DefaultCulture);

        /// <summary>
        /// new CultureInfo throws for a culture name the runtime does not know.
        /// </summary>
        public ICatalog GetCatalog(string domain, string culture) => GetCatalog(domain, new CultureInfo(culture));

        public ICatalog GetCatalog(string domain, CultureInfo culture) => GetCatalog(new CatalogKey(domain, culture));

        public ICatalog GetCatalog(CatalogKey key) => GetOrAdd(key, k => new Catalog(k.Domain, this.DefaultLocaleDir, k.Culture));

        private object SyncRoot => this.container;

        private CultureInfo DefaultCulture => CultureInfo.CurrentUICulture;

        private string DefaultLocaleDir => Path.Combine(AppContext.BaseDirectory, "locale");

        private ICatalog GetOrAdd(CatalogKey key, Func<CatalogKey, ICatalog> catalogFactory)
        {
            lock (SyncRoot)
            {
                if (!this.container.TryGetValue(key, out ICatalog obj))
                {
                    // The factory runs inside the lock, so concurrent first requests for one key
                    // build only one catalog; entries are never removed.
                    this.container[key] = obj = catalogFactory(key);
                }
                return obj;
            }
        }
    }
}
