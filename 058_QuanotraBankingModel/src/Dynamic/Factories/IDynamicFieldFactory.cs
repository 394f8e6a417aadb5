/*
 * Creates dynamic fields and compares two name-keyed field maps, with JSON conversion through
 * IJsonSerializable.
 */
using Quanotra.Banking.Base.Json;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Dynamic.Factories
{
    public interface IDynamicFieldFactory : IJsonSerializable<IDynamicField>
    {
        /// <summary>
        /// When omitted, position is 0, verbosity is 1 and indexed is false.
        /// </summary>
        IDynamicField Create(Dictionary<string, string> labels, DynamicFieldType fieldType, object value,
        DynamicValueType valueType, IEnumerable<IDynamicFieldOption> options, int position = 0, int verbosity = 1, bool indexed = false);

        bool AreEqual(IDictionary<string, IDynamicField> fields1, IDictionary<string, IDynamicField> fields2);
    }
}
