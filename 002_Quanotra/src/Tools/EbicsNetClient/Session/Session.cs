using Quanotra.Tools.EbicsNetClient.Interfaces;

namespace Quanotra.Tools.EbicsNetClient.Session {
    /// <summary>
    /// Entity for current EBICS session, to be put into the client session
    /// </summary>
    internal class Session : ISession {
        /// <summary>
        /// Constructs a new Ebics session wich can be put in client session
        /// </summary>
        /// <param name="type">Type of EBICS session, related to the client type</param>
        public Session(SessionTypes type) {
            // Type is set only here, so it is fixed for the life of the session.
            this.Type = type;
        }

        /// <summary>
        /// Serialized by name through StringEnumConverter, so its JSON value is "Java" and
        /// SessionConverter can read it back.
        /// </summary>
        public SessionTypes Type { get; }
    }
}
