/*
 * Describes an EBICS user with identification, partner id, name, email, organization, country and
 * the library IUser.
 */
using Quanotra.Ebics.Interfaces;

namespace Quanotra.Banking.Model.Ebics
{
    public interface IEbicsUser
    {
        string Identification { get; }

        string PartnerId { get; }

        string Name { get; }

        string Email { get; }

        string Organization { get; }

        string Country { get; }

        IUser User { get; }
    }
}
