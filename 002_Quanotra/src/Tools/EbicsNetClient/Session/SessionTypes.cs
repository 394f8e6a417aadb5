namespace Quanotra.Tools.EbicsNetClient.Session {
    /// <summary>
    /// Type of EBICS session, related to the client type
    /// </summary>
    internal enum SessionTypes {
        /// <summary>
        /// The only session kind; its name is the value stored in the session JSON.
        /// </summary>
        Java    // Java wrapped based
    };
}
