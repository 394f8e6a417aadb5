/*
 * Holds the E002 and X002 key bytes and their digest bytes.
 */
namespace Quanotra.Banking.Model.Ebics
{
    public interface IEbicsBankKeys
    {
        byte[] E002Key { get; }

        byte[] X002Key { get; }

        byte[] E002Digest { get; }

        byte[] X002Digest { get; }
    }
}
