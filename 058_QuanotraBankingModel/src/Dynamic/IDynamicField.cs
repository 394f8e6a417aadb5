/*
 * Describes one dynamic field: string-keyed labels, field kind, an untyped value with its value
 * type, options, position, verbosity and an indexed flag.
 */
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Dynamic
{
    public interface IDynamicField
    {
        Dictionary<string, string> Labels { get; }

        DynamicFieldType FieldType { get; }

        object Value { get; }

        DynamicValueType ValueType { get; }

        IEnumerable<IDynamicFieldOption> Options { get; }

        int Position { get; }

        int Verbosity { get; }

        bool Indexed { get; }
    }
}
