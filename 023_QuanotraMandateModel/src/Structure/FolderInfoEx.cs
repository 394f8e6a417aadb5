/*
 * Adds Apply, which merges a set of files into a folder through FolderManager.MixedFolder and
 * returns the resulting folder.
 */
using System.Collections.Generic;

namespace Quanotra.Mandate.Model.Structure
{
    public static class FolderInfoEx
    {
        public static FolderInfo Apply(this FolderInfo folder, IEnumerable<FileInfo> files)
        {
            return FolderManager.MixedFolder(files, folder);
        }
    }
}
