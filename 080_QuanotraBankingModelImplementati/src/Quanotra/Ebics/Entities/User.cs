/*
 * Holds a user's identification, partner id, name and Dn as get-only values set once by the
 * constructor. EntitiesFactory rebuilds it from JSON by matching property names to the constructor
 * parameters.
 */
namespace Quanotra.Ebics.Entities
{
    using Interfaces;

    internal class User : IUser
    {
        public User(string identification, string partnerId, string name, string dn)
        {
            this.Identification = identification;
            this.PartnerId = partnerId;
            this.Name = name;
            this.Dn = dn;
        }

        #region Implementation of IUser

        public string Identification { get; }
        public string PartnerId { get; }
        public string Name { get; }
        public string Dn { get; }

        #endregion
    }
}
