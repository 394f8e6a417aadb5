namespace Quanotra.Tools.EbicsNetClient.Interfaces {
    /// <summary>
    /// Ebics user connector for bank connection
    /// </summary>
    public interface IUser {
        /// <summary>
        /// Unique identifier of the Ebics user
        /// </summary>
        string Identification { get; }
        /// <summary>
        /// Unique identifier of the parner of this user
        /// </summary>
        string PartnerId { get; }
        /// <summary>
        ///  n attribute of the user's Distinguished Name (DN)
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Distinguished Name of user
        /// </summary>
        string Dn { get; }
    }
}
