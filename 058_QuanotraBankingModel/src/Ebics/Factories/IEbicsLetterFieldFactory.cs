/*
 * Builds a letter field from a label and a value, with JSON conversion.
 */
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Ebics.Factories
{
    public interface IEbicsLetterFieldFactory : IJsonSerializable<IEbicsLetterField>
    {
        IEbicsLetterField Create(string label, string value);
    }
}
