/*
 * Reports storage failures as a BankingException in category "Storage", with layer LayerInfo.Code
 * and the Errors member's name as code. DropboxDetected produces "DropboxDetected", the same text
 * as WarningCode.DropboxDetected, while the other six codes have no warning of the same name.
 */
using System;
using Quanotra.Banking.Base.Exceptions;

namespace Quanotra.Banking.Api.Exceptions
{
    public class StorageException : BankingException
    {
        public StorageException(string message, Errors code, Exception innerException = null)
            : base(
                message,
                LayerInfo.Code,
                "Storage",
                code.ToString(),
                innerException
            ) { }

        public enum Errors
        {
            DataNotFound,
            DataAlreadyAccessed,
            DataAccessDenied,
            DataCorrupted,
            FullDisk,
            DropboxDetected,
            ConflictingSoftwareDetected,
        }
    }
}
