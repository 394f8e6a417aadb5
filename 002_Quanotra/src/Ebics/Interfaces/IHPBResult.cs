/*
 * Result that pairs the bank keys with a key store.
 */
namespace Quanotra.Ebics.Interfaces
{
    public interface IHPBResult
    {
        IBankKeys BankKeys
        {
            get;
        }

        IKeyStore KeyStore
        {
            get;
        }
    }
}
