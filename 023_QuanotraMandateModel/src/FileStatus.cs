/*
 * Gives each file state its own power of two, from 1 for Done to 2048 for Remove, so states can be
 * combined bitwise.
 */
namespace Quanotra.Mandate.Model
{
    public enum FileStatus
    {
        Done    = 1,
        Pending = 2,
        Unknown = 4,
        Initialize    = 8,
        Empty         = 16,
        Locked        = 32,
        Excluded      = 64,
        ToFileArchive = 128,
        Consolidated  = 256,
        Sent          = 512,
        Nominal       = 1024,
        Remove        = 2048,
    }
}
