/*
 * Product name and locale, with the language taken as the lowercased text before the first hyphen.
 */
namespace Quanotra.Ebics
{
  using System.Linq;

  /// <summary>
  /// Product declaration
  /// </summary>
  public sealed class Product
  {
    public Product(string name, string localeName)
    {
      this.ProductName = name;
      this.LocaleName = localeName;

      // "fr-CH" gives "fr"; a locale without a hyphen, such as "EN", gives "en".
      this.Language = localeName.Split('-').First().ToLowerInvariant();
    }

    public string ProductName { get; }
    public string LocaleName { get; }
    public string Language { get; }
  }
}
