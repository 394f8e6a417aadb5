/*
 * Defines an exception that carries an error code, an optional text detail, or a sequence of
 * rate-error records, plus the enum of those codes. Each constructor sets only its own fields, so
 * the property it doesn't take stays null. With no explicit values, the enum codes are numbered by
 * position.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Synchro.Exception
{
    /// <summary>
    /// Immutable holder for five strings, stored as given without parsing or checks, so null or
    /// malformed values pass through unchanged.
    /// </summary>
    public class RateError
    {
        public RateError(
            string year,
            string month,
            string oldRate,
            string newRate,
            string iso
        )
        {
            Year = year;
            Month = month;
            OldRate = oldRate;
            NewRate = newRate;
            Iso = iso;
        }
        public string Year { get; }
        public string Month { get; }
        public string OldRate { get; }
        public string NewRate { get; }
        public string Iso { get; }
    }

    public class SyncException : System.Exception
    {
        public ErrorCode ErrorCode { get; set; }
        public string ExtraInformation { get; set; }
        /// <summary>
        /// Stays null unless the rate-error constructor is used. Only the reference is stored, so a
        /// lazy sequence is enumerated when read, not when thrown.
        /// </summary>
        public IEnumerable<RateError> RateErrors { get; set; }

        public SyncException(
            string message,
            ErrorCode errorCode,
            string extraInformation = null
        )
            : base(message)
        {
            ErrorCode = errorCode;
            ExtraInformation = extraInformation;
        }

        /// <summary>
        /// Passing a bare null as the third argument is ambiguous between this overload and the
        /// string one and will not compile; cast it to pick one.
        /// </summary>
        public SyncException(
            string message,
            ErrorCode errorCode,
            IEnumerable<RateError> rateErrors
        )
            : base(message)
        {
            ErrorCode = errorCode;
            RateErrors = rateErrors;
        }

        /// <summary>
        /// A two-argument call binds here rather than to the overload with an optional parameter;
        /// both leave ExtraInformation null.
        /// </summary>
        public SyncException(string message, ErrorCode errorCode)
        : base(message)
        {
            ErrorCode = errorCode;
        }
    }

    public enum ErrorCode
    {
        /// <summary>
        /// None is value 0, so default(ErrorCode) is None. Inserting a member shifts the numbers of
        /// all later ones.
        /// </summary>
        None,
        Buffer,
        Attached,
        Compta,
        NoCrp,
        FileBusy,
        Remote,
        AlreadyAttachedId,
        AlreadyAttachedProcessor,
        AlreadyAttachedRange,
        AlreadyImported,
        CantAttachPEFile,
        CantCreateCrp,
        CantDetachCompta,
        CantLoadXml,
        CantSaveLocalMandate,
        ComptaNotInstalled,
        CrbAttached,
        Currency,
        CantShare,
        EmptyAccountToken,
        EmptySettingsFile,
        ExpiredSoftware,
        FileDifferentId,
        FileDifferentRange,
        FileIsNotValidPE,
        FileNotFound,
        FileCorrupted,
        FileMoved,
        HasEntries,
        InconsistentExtension,
        LoginFail,
        MandateAlreadyShared,
        MandateIdAlreadyExist,
        MandateNotFound,
        MigrateFileDifferentId,
        MissingMandate,
        MissingSettingsFile,
        NoCurrentMachine,
        NoExpirationDate,
        NoFolder,
        NotInstalledSoftware,
        NotSupportedFile,
        NotSupportedSoftware,
        OldFileNoDate,
        OldFileNoId,
        OldFileNoSoftware,
        ServerError,
        ServiceUnavailable,
        Software,
        SoftwareIsDemo,
        Ticket,
        Token,
        TooLongPath,
        UserNotLoggedIn,
        TimeOut,
        WrongPath,
        ComptaFileNotFound,
        Gaia1NotFound,
        ErrorOnNetworkVcf,
        FolderAlreadyConnected,
        AnotherFolderOverlap,
        FilesAlreadyConnected,
        OnlyOneError,
        Mandate,
        WithoutMandate,
        NetworkProblem,
        Dot7ZipNotAvailable,
    }
}
