/*
 * Archives and unarchives IFile objects and renames them by extension, getting the archiver and
 * file factories from InterfaceProvider on each call. The rename helpers build new files that
 * carry the same content.
 */
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Base.Utils.Archive;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Path = System.IO.Path;

namespace Quanotra.Banking.Base.Extensions
{
    public static class FileExtensions
    {
        public static IFile Archive(this IEnumerable<IFile> files, string archiveName)
            => InterfaceProvider.Provide<IArchiverFactory>().Create(archiveName).Archive(archiveName, files);

        /// <summary>
        /// ToList runs the unarchiving immediately rather than on later enumeration.
        /// </summary>
        public static IEnumerable<IFile> Unarchive(this IFile file)
            => InterfaceProvider.Provide<IArchiverFactory>().Create(file).Unarchive(file).ToList();

        public static IFile WithoutExt(this IFile file)
            => InterfaceProvider.Provide<IFileFactory>().Create(Path.GetFileNameWithoutExtension(file.FileName), file.Content);

        /// <summary>
        /// A leading dot on ext is trimmed, so "csv" and ".csv" both turn "report.txt" into
        /// "report.csv".
        /// </summary>
        public static IFile ChangeExt(this IFile file, string ext)
            => InterfaceProvider.Provide<IFileFactory>().Create(WithoutExt(file).FileName + "." + ext.TrimStart('.'), file.Content);

        public static IFile AddExt(this IFile file, string ext)
            => InterfaceProvider.Provide<IFileFactory>().Create(file.FileName + "." + ext.TrimStart('.'), file.Content);
    }
}
