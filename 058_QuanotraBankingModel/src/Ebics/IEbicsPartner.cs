/*
 * Wraps the EBICS library partner object behind a model interface.
 */
using Quanotra.Ebics.Interfaces;

namespace Quanotra.Banking.Model.Ebics
{
    public interface IEbicsPartner
    {
        IPartner Partner { get; }
    }
}
