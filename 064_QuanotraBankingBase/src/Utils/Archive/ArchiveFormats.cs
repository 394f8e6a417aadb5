/*
 * Archive formats an archiver can be created for; Zip is the only one.
 */
namespace Quanotra.Banking.Base.Utils.Archive
{
    public enum ArchiveFormats
    {
        Zip,
    }
}
