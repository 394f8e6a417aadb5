/*
 * Thin wrapper that exposes an IPartner unchanged through IEbicsPartner.
 */
using Quanotra.Banking.Model.Ebics;
using Quanotra.Ebics.Interfaces;

namespace Quanotra.Banking.Model.Implementation.Ebics
{
  internal class EbicsPartner :
    IEbicsPartner
  {
    public EbicsPartner(IPartner partner)
    {
      this.Partner = partner;
    }

    public IPartner Partner { get; }
  }
}
