/*
 * Merges an incoming set of files into a folder: same-named files are replaced, new ones appended
 * and files no longer present dropped, each step returning a new FolderInfo through With.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Mandate.Model.Structure
{
    internal class FolderManager
    {
        private static FolderInfo AddFileToFolder(FileInfo file, FolderInfo folder)
        {
            var nestedFiles = new List<FileInfo>();
            nestedFiles.AddRange(folder.Files);
            nestedFiles.Add(file);
            return folder.With(files: nestedFiles);
        }

        /// <summary>
        /// Drops each file whose name matches ordinally and case-sensitively, then appends the
        /// updated one, so a replaced file moves to the end.
        /// </summary>
        private static FolderInfo UpdateFileIntoFolder(FileInfo updatedFile, FolderInfo folder)
        {
            var nestedFiles = new List<FileInfo>();

            var nestedFilesNotUpdated = folder.Files.Where(f => !f.ItemName.Equals(updatedFile.ItemName));
            nestedFiles.AddRange(nestedFilesNotUpdated);

            nestedFiles.Add(updatedFile);
            return folder.With(files: nestedFiles);
        }

        private static FolderInfo RemoveFileFromFolder(FileInfo file, FolderInfo folder)
        {
            var nestFiles = new List<FileInfo>();
            nestFiles.AddRange(folder.Files);
            nestFiles.Remove(file);

            return folder.With(files: nestFiles);
        }

        /// <summary>
        /// E.g. folder files a, b with updated files b2 (named like b) and c give a, b2, c after
        /// the first loop; a is then dropped, leaving b2, c.
        /// </summary>
        public static FolderInfo MixedFolder(IEnumerable<FileInfo> updatedFile, FolderInfo folder)
        {
            foreach (var file in updatedFile)
            {
                if (folder.Files.Any(f => f.ItemName.Equals(file.ItemName)))
                {
                    folder = UpdateFileIntoFolder(file, folder);
                }
                else
                {
                    folder = AddFileToFolder(file, folder);
                }
            }

            // folder.Files is read once here, so reassigning folder in the loop does not change
            // the files visited; Contains uses FileInfo.Equals and enumerates updatedFile again
            // each time.
            foreach (var f in folder.Files)
            {
                if (!updatedFile.Contains(f))
                {
                    folder = RemoveFileFromFolder(f, folder);
                }
            }

            return folder;
        }
    }

}
