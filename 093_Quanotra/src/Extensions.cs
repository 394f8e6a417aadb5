/*
 * Extension helpers: a TakeWhile that also yields the first item failing the predicate, and an
 * enum lookup that returns its Description attribute text or else the value's name.
 */
namespace Quanotra
{
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Reflection;

  using Common.Support.Extensions;
  
  public static class Extensions
  {
    /// <summary>
    /// Items are yielded before the test, so 1, 2, 5, 3 with x &lt; 4 gives 1, 2, 5.
    /// </summary>
    public static IEnumerable<TSource> TakeWhileInclusive<TSource>(this IEnumerable<TSource> source, System.Func<TSource, bool> predicate)
    {
      source.ThrowIfNull("source");
      predicate.ThrowIfNull("predicate");

      foreach (var item in source)
      {
        yield return item;
        if (!predicate(item))
        {
          break;
        }
      }
    }

    public static string GetDescription(this System.Enum value)
    {
      var attribute = value.GetDescriptionAttribute();
      return attribute != null ? attribute.Description : value.ToString();
    }

    private static DescriptionAttribute GetDescriptionAttribute(this System.Enum value)
    {
      var type = value.GetType();
      // Combined flags or undefined values, e.g. "7", name no field, so null leads to ToString.
      var fieldInfo = type.GetField(value.ToString());
      if (fieldInfo == null)
      {
        return null;
      }
      var attributes = fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
      return attributes.OfType<DescriptionAttribute>().FirstOrDefault();
    }
  }
}
