/*
 * Wraps an EBICS library IPartner into an IEbicsPartner, with JSON conversion support.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Ebics.Interfaces;

namespace Quanotra.Banking.Model.Ebics.Factories
{
    public interface IEbicsPartnerFactory : IJsonSerializable<IEbicsPartner>
    {
        IEbicsPartner Create(IPartner partner);
    }
}
