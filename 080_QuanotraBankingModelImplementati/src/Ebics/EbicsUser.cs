/*
 * Holds an EBICS user's identification, email, organization and country together with the wrapped
 * IUser.
 */
using Quanotra.Banking.Model.Ebics;
using Quanotra.Ebics.Interfaces;

namespace Quanotra.Banking.Model.Implementation.Ebics
{
  internal class EbicsUser :
    IEbicsUser
  {
    public EbicsUser(string identification, string email, string organization, string country, IUser user)
    {
      this.Identification = identification;
      // PartnerId and Name are copied from the IUser at construction, so they are snapshots, and a
      // null user makes the constructor throw.
      this.PartnerId = user.PartnerId;
      this.Name = user.Name;
      this.Email = email;
      this.Organization = organization;
      this.Country = country;
      this.User = user;
    }

    public string Identification { get; }

    public string PartnerId { get; }

    public string Name { get; }

    public string Email { get; }

    public string Organization { get; }

    public string Country { get; }

    public IUser User { get; }
  }
}
