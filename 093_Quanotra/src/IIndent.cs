/*
 * Contract for one indentation level: margin, line separator, stepping deeper or shallower, and
 * joining.
 */
namespace Quanotra
{
  using System.Collections.Generic;

  public interface IIndent
  {
    string Separator { get; }
    string Margin { get; }
    IIndent Increment();
    IIndent Decrement();
    string Join(IEnumerable<string> values);
  }
}
