/*
 * Immutable record of a host id with the bank's E002 and X002 keys as raw byte arrays, kept as the
 * same arrays that were passed in.
 */
namespace Quanotra.Ebics.Core.Client
{
    public class BankKeys
    {
        public BankKeys(string hostId, byte[] e002Key, byte[] x002Key)
        {
            this.HostId = hostId;
            this.E002Key = e002Key;
            this.X002Key = x002Key;
        }
        public string HostId { get; }
        public byte[] E002Key { get; }
        public byte[] X002Key { get; }
    }
}
