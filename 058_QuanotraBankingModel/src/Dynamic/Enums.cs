/*
 * Lists the kinds of dynamic field and the types of value such a field can hold.
 */
namespace Quanotra.Banking.Model.Dynamic
{
    public enum DynamicFieldType
    {
        Label,
        TextField,
        Checkbox,
        Dropdown,
    }

    public enum DynamicValueType
    {
        String,
        Boolean,
        Date,
        Number,
        Object,
    }
}
