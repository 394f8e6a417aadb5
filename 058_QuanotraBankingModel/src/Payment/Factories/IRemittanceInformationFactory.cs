/*
 * Builds remittance information from a communication, a reference number, a creditor reference, or
 * all three; each of the four methods takes an optional accounting text that defaults to null.
 */
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Payment.Factories
{
    public interface IRemittanceInformationFactory : IJsonSerializable<IRemittanceInformation>
    {
        IRemittanceInformation Create(string communication, string referenceNumber, string creditorReference, string accountingText = null);

        IRemittanceInformation CreateFromCommunication(string communication, string accountingText = null);

        IRemittanceInformation CreateFromReferenceNumber(string referenceNumber, string accountingText = null);

        /// <summary>
        /// Unlike the reference number variant, this one also takes a communication.
        /// </summary>
        IRemittanceInformation CreateFromCreditorReference(string creditorReference, string communication, string accountingText = null);
    }
}
