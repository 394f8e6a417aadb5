namespace Quanotra.Banking.Base.Utils.Archive
{
    public interface IArchiverFactory
    {
        Archiver Create(ArchiveFormats format);

        /// <summary>
        /// Picks the archiver from the extension of the archive name.
        /// </summary>
        Archiver Create(string archiveName);

        Archiver Create(IFile archive);
    }
}
