/*
 * Groups the A005, E002 and X002 structured letters into one letters value, with JSON conversion.
 */
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Ebics.Factories
{
    public interface IEbicsLettersFactory : IJsonSerializable<IEbicsLetters>
    {
        IEbicsLetters Create(IEbicsStructuredLetter a005Letter, IEbicsStructuredLetter e002Letter, IEbicsStructuredLetter x002Letter);
    }
}
