/*
 * Immutable user record holding identification, owning partner ID, display name and Dn, all set
 * once by the constructor.
 */
using Quanotra.Ebics.Interfaces;

namespace Quanotra.Ebics.Entities
{
  internal class User : IUser
  {
    public User(
      string identification,
      string partnerId,
      string name,
      string dn)
    {
      this.Identification = identification;
      this.PartnerId = partnerId;
      this.Name = name;
      this.Dn = dn;
    }

    public string Identification { get; }

    public string PartnerId { get; }

    public string Name { get; }

    public string Dn { get; }
  }
}
