/*
 * Contracts selecting which LocalizableExtensions overloads give a class its translation domain
 * and culture.
 */
namespace Alririo.Localization
{
    public interface ILocalizable
    {
        string Domain { get; }
    }

    public interface ILocalizable<T>
    {
    }

    public interface ILocalizableSpecificCulture : ILocalizable
    {
        System.Globalization.CultureInfo Culture { get; }
    }
}
