using Quanotra.Bucket.ModelCommon;
using System;
using System.Collections.Generic;

namespace Quanotra.Sync.Client.Exception
{
    /// <summary>
    /// Carries the error code, mandate name, affected accounting files and cloud bucket state so
    /// callers can react and inform the user. Only the message constructors set ErrorCode; the rest
    /// stay null or default until assigned.
    /// </summary>
    public class SyncException : System.Exception
    {
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public SyncException()
        {
        }

        /// <summary>
        /// Constructor with message
        /// </summary>
        /// <param name="message">Message</param>
        public SyncException(string message)
            : base(message)
        {
            // Marks a message-only failure explicitly as None rather than leaving 0, which no code
            // names.
            this.ErrorCode = ErrorCode.None;
        }

        /// <summary>
        /// Constructor with message and code
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="code">Error code</param>
        public SyncException(string message, ErrorCode code)
            : base(message)
        {
            // The parameterless constructor sets nothing, so its ErrorCode is 0, not None.
            this.ErrorCode = code;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Error code
        /// </summary>
        public ErrorCode ErrorCode { get; set; }

        /// <summary>
        /// Mandate name
        /// </summary>
        public string MandateName { get; set; }

        /// <summary>
        /// List of accounting files
        /// </summary>
        public List<string> AccountingFiles { get; set; }

        /// <summary>
        /// Bucket cloud state
        /// </summary>
        public BucketStatus BucketState { get; set; }

        #endregion
    }
}
