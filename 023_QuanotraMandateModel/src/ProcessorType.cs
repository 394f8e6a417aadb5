/*
 * Flags enum with one bit per processor kind, from 0x1 to 0x80, so several kinds combine in one
 * value with bitwise OR.
 */
using System;

namespace Quanotra.Mandate.Model
{
    [Flags]
    public enum ProcessorType : int
    {
        Cre  = 0x00000001,

        Salx = 0x00000002,

        Fac  = 0x00000004,

        Mch  = 0x00000008,

        Crb  = 0x00000010,

        Crx  = 0x00000020,

        CresusBackup    = 0x00000040,

        PchCresusBackup = 0x00000080,
    }
}
