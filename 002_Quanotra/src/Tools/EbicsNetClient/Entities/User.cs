using Quanotra.Tools.EbicsNetClient.Interfaces;

namespace Quanotra.Tools.EbicsNetClient.Entities {
    /// <summary>
    /// Software representation of a EBICS user
    /// This is a internal entityu, use IUser interface
    /// </summary>
    internal class User : IUser {
        /// <summary>
        /// Each parameter must share a name with its property so UserFromJson can map the JSON back
        /// through this constructor.
        /// </summary>
        public User(string identification, string partnerId, string name, string dn) {
            Identification = identification;
            PartnerId = partnerId;
            Name = name;
            Dn = dn;
        }

        public string Identification { get; }

        public string PartnerId { get; }

        public string Name { get; }

        public string Dn { get; }
    }
}
