/*
 * Builds DynamicField instances and compares two keyed sets of fields by value only. The base
 * Factory is constructed with an InterfaceConverter that pairs IDynamicFieldOption with
 * DynamicFieldOption.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Dynamic.Factories;
using Newtonsoft.Json;

using System;
using System.Collections;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Implementation.Dynamic.Factories
{
  internal sealed class DynamicFieldFactory :
    Factory<IDynamicField, Implementation.Dynamic.DynamicField>,
    IDynamicFieldFactory
  {
    public DynamicFieldFactory()
      : base
      (
          new InterfaceConverter<IDynamicFieldOption, Implementation.Dynamic.DynamicFieldOption>()
      )
    { }

    public IDynamicField Create(Dictionary<string, string> labels, DynamicFieldType fieldType, object value, DynamicValueType valueType, IEnumerable<IDynamicFieldOption> options, int position = 0, int verbosity = 1, bool indexed = false)
    {
      return new Implementation.Dynamic.DynamicField(labels, fieldType, value, valueType, options, position, verbosity, indexed);
    }

    /// <summary>
    /// The sets are equal when they have the same number of keys and every key of the first is
    /// present in the second with an Equals-matching Value. Labels, types and options are ignored.
    /// For example, {a: 1} against {a: 1} is true, while {a: 1} against {b: 1} is false.
    /// </summary>
    public bool AreEqual(IDictionary<string, IDynamicField> fields1, IDictionary<string, IDynamicField> fields2)
    {
      if (fields1.Keys.Count != fields2.Keys.Count)
      {
        return false;
      }

      foreach (KeyValuePair<string, IDynamicField> field1 in fields1)
      {
        try
        {
          if (!fields2.ContainsKey(field1.Key))
          {
            return false;
          }

          IDynamicField field2 = fields2[field1.Key];

          // object.Equals compares the boxed values, so int 1 and long 1 differ, while two null
          // values count as equal.
          if (!object.Equals(field1.Value.Value, field2.Value))
          {
            return false;
          }
        }
        catch (Exception)
        {
          // Any exception during lookup or comparison, such as from a null field entry, is treated
          // as a mismatch and is not rethrown.
          return false;
        }
      }

      return true;
    }
  }
}
