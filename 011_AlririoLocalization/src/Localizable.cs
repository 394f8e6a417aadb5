/*
 * Base class taking its domain from the runtime type's assembly name and its culture from the
 * current UI culture, both overridable.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace Alririo.Localization
{
    public class Localizable : ILocalizableSpecificCulture
    {
        public static string DefaultDomain<T>() => DefaultDomain(typeof(T));

        public static string DefaultDomain(Type type) => type.GetTypeInfo().Assembly.GetName().Name;

        public virtual CultureInfo Culture => CultureInfo.CurrentUICulture;

        public virtual string Domain => DefaultDomain(GetType());
    }
}
