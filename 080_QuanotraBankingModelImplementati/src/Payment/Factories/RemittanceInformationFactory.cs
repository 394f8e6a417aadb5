/*
 * Builds RemittanceInformation from a communication, a reference number and a creditor reference,
 * plus an optional accounting text. The helper methods fill the slots they do not take with null.
 */
using Quanotra.Banking.Model.Implementation.Payment;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Base;

namespace Quanotra.Banking.Model.Implementation.Payment.Factories
{
  internal sealed class RemittanceInformationFactory :
    Factory<IRemittanceInformation, Payment.RemittanceInformation>,
    IRemittanceInformationFactory
  {
    public IRemittanceInformation Create(string communication, string referenceNumber, string creditorReference, string accountingText = null)
    {
      return new Payment.RemittanceInformation(communication, referenceNumber, creditorReference, accountingText);
    }

    /// <summary>
    /// Only the communication and accounting text are set; the reference number and creditor
    /// reference are null.
    /// </summary>
    public IRemittanceInformation CreateFromCommunication(string communication, string accountingText = null)
    {
      return new Payment.RemittanceInformation(communication, null, null, accountingText);
    }

    public IRemittanceInformation CreateFromReferenceNumber(string referenceNumber, string accountingText = null)
    {
      return new Payment.RemittanceInformation(null, referenceNumber, null, accountingText);
    }

    /// <summary>
    /// The parameter order here differs from the constructor's. creditorReference comes first in
    /// this signature but is passed third, after communication and a null reference number.
    /// </summary>
    public IRemittanceInformation CreateFromCreditorReference(string creditorReference, string communication, string accountingText = null)
    {
      return new Payment.RemittanceInformation(communication, null, creditorReference, accountingText);
    }
  }
}
