/*
 * Builds a structured letter from a title, eight labelled header fields, a hash with its title,
 * and footer date and signature texts.
 */
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Ebics.Factories
{
    public interface IEbicsStructuredLetterFactory : IJsonSerializable<IEbicsStructuredLetter>
    {
        /// <summary>
        /// The parameter order is the same as the property order of IEbicsStructuredLetter.
        /// </summary>
        IEbicsStructuredLetter Create(string letterTitle, IEbicsLetterField letterDate, IEbicsLetterField letterTime,
            IEbicsLetterField letterHost, IEbicsLetterField letterBank, IEbicsLetterField letterUserId,
            IEbicsLetterField letterUserName, IEbicsLetterField letterPartnerId, IEbicsLetterField letterVersion,
            string hashTitle, string hash, string footerDate, string footerSignature);
    }
}
