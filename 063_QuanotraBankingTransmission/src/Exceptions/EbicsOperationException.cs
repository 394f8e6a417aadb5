/*
 * Defines a BankingException whose code text is the name of one of its Errors members.
 */
using Quanotra.Banking.Base.Exceptions;
using System;

namespace Quanotra.Banking.Transmission.Exceptions
{
    public class EbicsOperationException : BankingException
    {
        /// <summary>
        /// Passes LayerInfo.Code and the literal EbicsOperation to the base, along with the enum
        /// name from ToString.
        /// </summary>
        public EbicsOperationException(string message, EbicsOperationException.Errors code, Exception innerException = null)
            : base(message, LayerInfo.Code, "EbicsOperation", code.ToString(), innerException) { }

        public enum Errors
        {
            InvalidUserOrState,
            UnknownUser,
            UnknownPartner,
            UserNotActivated,
            ServerCurrentlyBusy,
            ServerCurrentlyUnavailable,
            InvalidCode,
            InternalServerError,
            MissingKeyStore,
            /// <summary>
            /// Because the code text is the member name, renaming any member, including this one,
            /// changes the text carried by thrown exceptions.
            /// </summary>
            ClientServerClockMissmatch,
            UnauthorizedIPAddress,
            UnauthorizedDownload,
            UnauthorizedPaymentsUpload,
            UnauthorizedBvrsDownload,
            UnauthorizedNotificationsDownload,
            UnauthorizedStatusReportsDownload,
            UnauthorizedStatementsDownload,
            UnauthorizedEDocumentsDownload,
        }
    }
}
