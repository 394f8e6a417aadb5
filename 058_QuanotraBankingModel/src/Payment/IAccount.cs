/*
 * Identifies an account through an IBAN string and a number string.
 */
namespace Quanotra.Banking.Model.Payment
{
    public interface IAccount
    {
        string Iban { get; }

        string Number { get; }
    }
}
