/*
 * Immutable pair of a label dictionary and a value.
 */
using Quanotra.Banking.Model.Dynamic;

using System.Collections.Generic;

namespace Quanotra.Banking.Model.Implementation.Dynamic
{
  internal class DynamicFieldOption :
    IDynamicFieldOption
  {
    public DynamicFieldOption(Dictionary<string, string> labels, object value)
    {
      this.Labels = labels;
      this.Value = value;
    }

    /// <summary>
    /// Returns a new option that shares this option's Labels dictionary but carries the given
    /// value; this option is left unchanged.
    /// </summary>
    public IDynamicFieldOption WithValue(object value)
    {
      return new Implementation.Dynamic.DynamicFieldOption(this.Labels, value);
    }

    public Dictionary<string, string> Labels { get; }
    public object Value { get; }
  }
}
