/*
 * Lists the error codes that the sync client's exceptions carry, and gives each code its own
 * distinct power of two, so each one uses a single separate bit.
 */
using System;

namespace Quanotra.Sync.Client.Exception
{
    public enum ErrorCode
    {
        /// <summary>
        /// None is 1, not 0, so an ErrorCode property left unset keeps the default value 0, which
        /// matches no named member.
        /// </summary>
        None = 1,
        Compta = 2,
        Locked = 4,
        Network = 8,
        Attached = 16,
        Buffer = 32,
        Remote = 64,
        NoFile = 128,
        NoCrp = 256,
        Registered = 512,
        Login = 1024,
        AlreadyRegistered = 2048,
        LocalMandate = 4096,
        FileMoved = 8192,
        IsOld = 16384,
        InvalidFileForSetup = 32768,
        InvalidFolder = 65536,
        RequiredTagsNotFound = 131072,
        WrongTicket = 262144,
        InternalError = 524288,
    }
}
