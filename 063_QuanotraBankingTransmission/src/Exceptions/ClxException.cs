/*
 * Defines a BankingException whose code text is the name of an Errors member.
 */
using Quanotra.Banking.Base.Exceptions;
using System;

namespace Quanotra.Banking.Transmission.Exceptions
{
    public class ClxException : BankingException
    {
        /// <summary>
        /// The second and third base arguments are LayerInfo.Code and nameof(Clx), which is the
        /// text Clx. ToString turns the enum into its name, so UnknownBusinessError becomes the
        /// text UnknownBusinessError.
        /// </summary>
        public ClxException(string message, ClxException.Errors code, Exception innerException = null)
            : base(message, LayerInfo.Code, nameof(Clx), code.ToString(), innerException) { }

        public enum Errors
        {
            UnauthorizedPaymentsUpload,
            UnauthorizedBvrsDownload,
            UnauthorizedNotificationsDownload,
            UnauthorizedStatusReportsDownload,
            UnauthorizedStatementsDownload,
            UnauthorizedEDocumentsDownload,
            UnknownBusinessError,
            ServiceCurrentlyUnavailable,
            DeprecatedClientCredentials,
        }
    }
}
