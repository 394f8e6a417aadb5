/*
 * Sorts exceptions from file I/O, LiteDB, NEventStore storage and network paths into app-level
 * categories: missing data, locked data, denied access, corruption, full disk and a Dropbox-synced
 * data folder. Each public check hands a predicate to IsExceptionWithCondition. Several checks
 * build on one another: IsDropboxDetected and IsConflictingSoftwareDetected reuse
 * IsDataAlreadyAccessed and IsDataAccessDenied, and IsDataNotFound folds in the private
 * network-error test.
 */
using System;
using System.IO;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Infrastructure.Exceptions;
using LiteDB;
using NEventStore.Persistence;

namespace Quanotra.Banking.Infrastructure;

public static class CommonExceptionExtensions
{
    /// <summary>
    /// Network failures from IsUnknownNetworkError also count as not found, alongside missing
    /// directories and missing files.
    /// </summary>
    public static bool IsDataNotFound(this Exception ex)
    {
        return ex.IsExceptionWithCondition(
            _ex =>
                _ex is DirectoryNotFoundException
                || _ex is FileNotFoundException
                || IsUnknownNetworkError(_ex)
        );
    }

    /// <summary>
    /// Both parts must hold. The data path, lowercased with the invariant culture, must contain
    /// "dropbox", so "D:\Dropbox\Bank" matches. The exception must also be a lock, a denied access
    /// or the given Windows IO code.
    /// </summary>
    public static bool IsDropboxDetected(this Exception ex, string dataPath)
    {
        return (dataPath?.ToLowerInvariant().Contains("dropbox")).ToValue()
            && (
                ex.IsDataAlreadyAccessed()
                || ex.IsDataAccessDenied()
                || ex.IsWithWindowsIOErrorCodeCondition(0x800704C8)
            );
    }

    public static bool IsConflictingSoftwareDetected(this Exception ex)
    {
        // Requires an already-accessed match and also a message containing "Cannot delete flag".
        // Each condition is tested through its own IsExceptionWithCondition call.
        return ex.IsDataAlreadyAccessed()
            && ex.IsExceptionWithCondition(_ex => _ex.Message.Contains("Cannot delete flag"));
    }

    public static bool IsDataAlreadyAccessed(this Exception ex)
    {
        // Here HResult is compared as the raw value 16, unlike the uint HRESULT constants used in
        // the network check.
        return ex.IsExceptionWithCondition(
            _ex =>
                _ex is IssuerLockedException
                || (
                    _ex is IOException
                    && (_ex.Message.Contains("is being used by another process")
                        || _ex.HResult == 16)
                )
        );
    }

    public static bool IsDataCorrupted(this Exception ex)
    {
        // && binds tighter than ||, so each paired check forms one alternative. The ?. combined
        // with == true treats a null message as no match.
        return ex.IsExceptionWithCondition(_ex =>
            _ex.Message?.Contains("Unable to cast object of type") == true
                && _ex.Message?.Contains("LiteDB") == true
            || _ex.Message?.Contains("The method or operation is not implemented") == true
                && (_ex.StackTrace?.Contains("LiteDB")).ToValue()
            || _ex.Message?.Contains("File has no content or is corrupted") == true
            || _ex.Message?.Contains("Cannot deserialize crb") == true
            || (
                _ex.Message?.Contains("Crb") == true
                && _ex.Message?.Contains("is empty") == true
            )
        );
    }

    public static bool IsDataAccessDenied(this Exception ex)
    {
        return ex.IsExceptionWithCondition(
            _ex => _ex is UnauthorizedAccessException || ex.IsWindowsIOErrorCode(0x80070005)
        );
    }

    public static bool IsFullDiskError(this Exception ex)
    {
        return ex.IsWithWindowsIOErrorCodeCondition(0x80070070);
    }

    static bool IsWithWindowsIOErrorCodeCondition(this Exception ex, uint errorCode)
    {
        return ex.IsExceptionWithCondition(_ex => _ex.IsWindowsIOErrorCode(errorCode));
    }

    static bool IsUnknownNetworkError(this Exception ex)
    {
        // Only the passed exception itself is tested, by type first. An IOException that matches
        // none of the codes or texts returns false without reaching the other branches.
        if (ex is IOException)
        {
            // Casting to uint lets the hex constants compare directly: an HResult of -2147024890
            // becomes 0x80070006.
            uint hResult = (uint)ex.HResult;

            // Matches by HRESULT code or by message text in English, French and German, because
            // Windows messages are localized.
            if (
                hResult == 0x80070006
                || hResult == 0x80070035
                || hResult == 0x8007003B
                || hResult == 0x80070040
                || hResult == 0x80070043
                || hResult == 0x8007001F
                || hResult == 0x80070015
                || hResult == 0x800703EE
                || hResult == 0x80070456
                || hResult == 0x80070570
                || hResult == 0x80070022
                || hResult == 0x800703EE
                || hResult == 0x800704C8
                || ex.HResult == 5
                || ex.Message.Contains("unexpected network error occurred")
                || ex.Message.Contains("network name cannot de found")
                || ex.Message.Contains("The network path was not found")
                || ex.Message.Contains("emplacement réseau ne peut pas être atteint")
                || ex.Message.Contains("Le chemin réseau n’a pas été trouvé")
                || ex.Message.Contains("Erreur réseau inattendue")
                || ex.Message.Contains("unerwarteter Netzwerkfehler")
            )
            {
                return true;
            }

            return false;
        }
        else if (ex is LiteException && ex.Message.Contains("Timeout. Database is locked for more than"))
        {
            // A LiteDB lock timeout is treated as a network error, so IsDataNotFound reports it as
            // well.
            return true;
        }
        else if (ex is StorageException && ex.Message.Contains("SQLite Error 10"))
        {
            // An NEventStore StorageException whose message contains "SQLite Error 10" is treated
            // the same way.
            return true;
        }

        return false;
    }
}
