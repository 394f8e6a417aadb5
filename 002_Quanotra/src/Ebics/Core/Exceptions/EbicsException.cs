using System;

namespace Quanotra.Ebics.Core.Exceptions
{
    /// <summary>
    /// Failure of an EBICS exchange; ReturnCode is set when the bank answered with a code other
    /// than EBICS_OK, and is null for transport or local failures.
    /// </summary>
    public class EbicsException : Exception
    {
        public EbicsException(ReturnCode returnCode)
            : base(string.Format("{0} ({1})", returnCode.SymbolicName, returnCode.Code))
        {
            this.ReturnCode = returnCode;
        }

        public EbicsException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }

        public EbicsException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }

        public ReturnCode ReturnCode { get; }
    }
}
