/*
 * Immutable holder for one dynamic field: its labels keyed by string, its field and value types,
 * the value itself, its options, and its position, verbosity and indexed flag. The Labels
 * dictionary and the Options sequence are kept by reference, so later changes made by the caller
 * show through.
 */
using Quanotra.Banking.Model.Dynamic;

using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Implementation.Dynamic
{
  internal class DynamicField :
    IDynamicField
  {
    /// <summary>
    /// All arguments are stored as given, with no null or range checks. DynamicFieldFactory.Create
    /// supplies the defaults: position 0, verbosity 1 and not indexed.
    /// </summary>
    public DynamicField(Dictionary<string, string> labels, DynamicFieldType fieldType, object value, DynamicValueType valueType, IEnumerable<IDynamicFieldOption> options, int position, int verbosity, bool indexed)
    {
      this.Labels = labels;
      this.FieldType = fieldType;
      this.ValueType = valueType;
      this.Value = value;
      this.Options = options;
      this.Position = position;
      this.Verbosity = verbosity;
      this.Indexed = indexed;
    }

    public Dictionary<string, string> Labels { get; }
    public DynamicFieldType FieldType { get; }
    public object Value { get; }
    public DynamicValueType ValueType { get; }
    public IEnumerable<IDynamicFieldOption> Options { get; }

    public int Position { get; }
    public int Verbosity { get; }
    public bool Indexed { get; }
  }
}
