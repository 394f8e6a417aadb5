using System;
using System.Collections.Generic;

namespace Quanotra.Sync.Client.Exception
{
    /// <summary>
    /// Carries an error code and the accounting files it concerns. No constructor sets either
    /// property, so ErrorCode stays at the enum default 0, which matches no named code, and
    /// AccountingFiles stays null until a caller assigns them.
    /// </summary>
    public class LinkedException : System.Exception
    {
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public LinkedException()
        {
        }

        /// <summary>
        /// Constructor with message
        /// </summary>
        /// <param name="message">Message</param>
        public LinkedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor with message and inner exception
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="inner">Inner exception</param>
        public LinkedException(string message, System.Exception inner)
            : base(message, inner)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Error code
        /// </summary>
        public ErrorCode ErrorCode { get; set; }

        /// <summary>
        /// List of accounting files 
        /// </summary>
        public List<string> AccountingFiles { get; set; }

        #endregion
    }
}
