/*
 * A selectable option with string-keyed labels and a value; WithValue returns an option for
 * another value.
 */
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Dynamic
{
    public interface IDynamicFieldOption
    {
        Dictionary<string, string> Labels { get; }

        object Value { get; }

        IDynamicFieldOption WithValue(object value);
    }
}
