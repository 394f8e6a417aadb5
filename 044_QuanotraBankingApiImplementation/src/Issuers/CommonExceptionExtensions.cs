using System;

using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;

namespace Quanotra.Banking.Api.Implementation.Issuers
{
    /// <summary>
    /// Sorts storage, network and sync-folder exceptions into known categories; each check uses
    /// IsExceptionWithCondition to test the exception against a condition.
    /// </summary>
    static class CommonExceptionExtensions
    {
        public static bool IsDataNotFound(this Exception ex)
        {
            return ex.IsExceptionWithCondition(_ex => 
                _ex is System.IO.DirectoryNotFoundException ||
                _ex is System.IO.FileNotFoundException || 
                _ex.IsUnknownNetworkError());
        }

        public static bool IsDropboxDetected(this Exception ex, Api.Commands.ICommand command)
        {
            // Only applies when the data path contains "dropbox" in any case; a null config or
            // path yields false.
            return (command.UserConfig?.DataPath?.ToLowerInvariant().Contains("dropbox")).ToValue() == true &&
                (ex.IsDataAlreadyAccessed() ||
                ex.IsDataAccessDenied() ||
                ex.IsWithWindowsIOErrorCodeCondition(0x800704c8)); // ERROR_USER_MAPPED_FILE
        }

        public static bool IsConflictingSoftwareDetected(this Exception ex)
        {
            //  This error was seen with code V 5.4.9.2110
            if (ex.IsDataAlreadyAccessed())
            {
                // Only a lock error whose message also holds "Cannot delete flag" counts; any
                // other lock error yields false.
                return ex.IsExceptionWithCondition(_ex => _ex.Message.Contains("Cannot delete flag"));
            }

            return false;
        }

        public static bool IsDataAlreadyAccessed(this Exception ex)
        {
            // An IOException counts if its message reports use by another process or its HResult
            // is 0x10.
            return ex.IsExceptionWithCondition(_ex => 
                _ex is Infrastructure.Exceptions.IssuerLockedException ||
                (_ex is System.IO.IOException && (_ex.Message.Contains("is being used by another process") || _ex.HResult == 0x00000010)));
        }

        public static bool IsDataCorrupted(this Exception ex)
        {
            // Recognised purely by message text, so these checks depend on the exact wording of
            // the storage layer's messages.
            return ex.IsExceptionWithCondition(_ex =>
                (_ex.Message.Contains("Unable to cast object of type") && _ex.Message.Contains("LiteDB")) ||                 // V5.2: .Unstructured field that cannot be resolved
                _ex.Message.Contains("File has no content or is corrupted") ||                                              // V5.2: Legacy issuers to purge, generates an exception
                _ex.Message.Contains("Cannot deserialize crb") ||                                                           // V5.1 to V5.2: Update legacy CRB to new dll version failed
                (_ex.Message.Contains("Crb") && _ex.Message.Contains("is empty")));                                         // V5.0: Rare issue during migration of 5.0 to 5.1 where some CRB are empty
        }

        public static bool IsDataAccessDenied(this Exception ex)
        {
            return ex.IsExceptionWithCondition(_ex => _ex is UnauthorizedAccessException);
        }

        public static bool IsRedirectionUnknownError(this Exception ex)
        {
            return ex.IsExceptionWithCondition(_ex => _ex is Exceptions.RedirectionErrorException);
        }

        public static bool IsRedirectionSlowCommunication(this Exception ex)
        {
            return ex.IsExceptionWithCondition(_ex => _ex is Exceptions.SlowCommunicationException);
        }

        public static bool IsFullDiskError(this Exception ex)
        {
            return ex.IsWithWindowsIOErrorCodeCondition(0x80070070);                                                        // ERROR_DISK_FULL
        }

        private static bool IsWithWindowsIOErrorCodeCondition(this Exception ex, uint errorCode)
        {
            return ex.IsExceptionWithCondition(_ex => _ex.IsWindowsIOErrorCode(errorCode));
        }

        /// <summary>
        /// Only tests this exception itself; callers walk the chain through
        /// IsExceptionWithCondition.
        /// </summary>
        private static bool IsUnknownNetworkError(this Exception ex)
        {
            if (ex is System.IO.IOException)
            {
                // HResult is cast to uint so it compares with the 0x8007xxxx constants, which do
                // not fit in a signed int.
                var errorId = (uint)ex.HResult;

                // Both codes and localized message texts are tested because the message language
                // follows the system locale.
                if (errorId == 0x80070006 ||                                                                                // ERROR_INVALID_HANDLE                     The handle is invalid.
                    errorId == 0x80070035 ||                                                                                // ERROR_BAD_NETPATH                        The network path was not found.
                    errorId == 0x8007003b ||                                                                                // ERROR_UNEXP_NET_ERR                      An unexpected network error occurred.
                    errorId == 0x80070040 ||                                                                                // ERROR_NETNAME_DELETED                    The specified network name is no longer available.
                    errorId == 0x80070043 ||                                                                                // ERROR_BAD_NET_NAME                       The network name cannot be found.
                    errorId == 0x8007001f ||                                                                                // ERROR_GEN_FAILURE                        A device attached to the system is not functioning.
                    ex.HResult == 0x00000005 ||                                                                             // ERROR_ACCESS_DENIED                      Access is denied.
                    ex.Message.Contains("unexpected network error occurred") ||                                             // EN: An unexpected network error occurred.
                    ex.Message.Contains("network name cannot de found") ||                                                  // EN: The network name cannot be found.
                    ex.Message.Contains("The network path was not found") ||                                                // EN: The network path was not found.
                    ex.Message.Contains("emplacement réseau ne peut pas être atteint") ||                                   // FR: L’emplacement réseau ne peut pas être atteint
                    ex.Message.Contains("Le chemin réseau n’a pas été trouvé") ||                                           // FR: Le chemin réseau n’a pas été trouvé
                    ex.Message.Contains("Erreur réseau inattendue") ||                                                      // FR: Erreur réseau inattendue
                    ex.Message.Contains("unerwarteter Netzwerkfehler"))                                                     // DE: Unerwarteter Netzwerkfehler
                {
                    return true;
                }

                return false;
            }
            else if (ex is LiteDB.LiteException && ex.Message.Contains("Timeout. Database is locked for more than"))
            {
                return true;
            }
            else if (ex is NEventStore.Persistence.StorageException && ex.Message.Contains("SQLite Error 10"))
            {
                return true;
            }

            return false;
        }
    }
}
