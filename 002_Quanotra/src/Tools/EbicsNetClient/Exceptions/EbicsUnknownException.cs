using System;

namespace Quanotra.Tools.EbicsNetClient.Exceptions {
    /// <summary>
    /// Describes a unexpected EBICS error such as runtime failure
    /// </summary>
    public class EbicsUnknownException : Exception {
        /// <summary>
        /// Used by EbicsClientFactory to wrap any failure while creating a client.
        /// </summary>
        public EbicsUnknownException(string message, Exception innerException = null) : base(message, innerException) { }
    }
}
