/*
 * Raw bytes of the bank's E002 and X002 keys and their digests.
 */
namespace Quanotra.Ebics.Interfaces
{
    public interface IBankKeys
    {
        byte[] E002Key { get; }
        byte[] X002Key { get; }
        byte[] E002Digest { get; }
        byte[] X002Digest { get; }
    }
}
