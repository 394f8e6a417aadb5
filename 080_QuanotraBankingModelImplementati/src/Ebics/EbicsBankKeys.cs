/*
 * Immutable holder for the E002 and X002 key bytes and their digests. The four arrays are kept by
 * reference, so a caller that mutates them afterwards changes what these properties return.
 */
using Quanotra.Banking.Model.Ebics;
using Quanotra.Ebics;

namespace Quanotra.Banking.Model.Implementation.Ebics
{
  internal class EbicsBankKeys :
    IEbicsBankKeys
  {
    public EbicsBankKeys(byte[] e002Key, byte[] x002Key, byte[] e002Digest, byte[] x002Digest)
    {
      this.E002Key = e002Key;
      this.X002Key = x002Key;
      this.E002Digest = e002Digest;
      this.X002Digest = x002Digest;
    }

    public byte[] E002Key { get; }

    public byte[] X002Key { get; }

    public byte[] E002Digest { get; }

    public byte[] X002Digest { get; }
  }
}
