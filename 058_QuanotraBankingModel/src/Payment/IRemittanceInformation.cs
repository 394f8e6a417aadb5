/*
 * Remittance data held as strings: reference number, creditor reference, communication and
 * accounting text.
 */
namespace Quanotra.Banking.Model.Payment
{
    public interface IRemittanceInformation
    {
        string ReferenceNumber { get; }

        string CreditorReference { get; }

        string Communication { get; }

        string AccountingText { get; }
    }
}
