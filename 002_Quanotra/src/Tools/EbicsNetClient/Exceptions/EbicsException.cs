using System;

namespace Quanotra.Tools.EbicsNetClient.Exceptions {
    /// <summary>
    /// Describes a expected EBICS error such as invalid parameters
    /// </summary>
    public class EbicsException : Exception {
        /// <summary>
        /// The error code is kept apart from the message text so callers can branch on it.
        /// </summary>
        public EbicsException(string errorCode, string text, Exception innerException = null) : base(text, innerException) {
            this.ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }
}
