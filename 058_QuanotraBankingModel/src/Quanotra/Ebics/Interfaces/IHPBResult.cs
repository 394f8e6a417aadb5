/*
 * Result of SendHPBRequest, pairing bank keys with a key store.
 */
namespace Quanotra.Ebics.Interfaces
{
	public interface IHPBResult
	{
		IBankKeys BankKeys { get; }

		IKeyStore KeyStore { get; }
	}
}
