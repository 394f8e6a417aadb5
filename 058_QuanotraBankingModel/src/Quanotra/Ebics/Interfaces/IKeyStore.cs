/*
 * Holds a key store as raw bytes, as returned by GenerateKeyStore.
 */
namespace Quanotra.Ebics.Interfaces
{
	public interface IKeyStore
	{
		byte[] Store { get; }
	}
}
