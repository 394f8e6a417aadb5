/*
 * Extension checks on FileInfo: whether it carries pending add or remove entries, and whether its
 * name ends in .tcc.
 */
using Quanotra.Mandate.Model.Structure;
using System.IO;

namespace Quanotra.Sync.Client.Cresus
{
    public static class FileInfoExtension
    {
        public static bool HasEntries(this Quanotra.Mandate.Model.Structure.FileInfo file)
        {
            return file.AddEntries.Count > 0 || file.RemoveEntries.Count > 0;
        }

        /// <summary>
        /// Case-insensitive, so 'RATES.TCC' matches.
        /// </summary>
        public static bool IsTcc(this Quanotra.Mandate.Model.Structure.FileInfo file)
        {
            return System.IO.Path.GetExtension(file.ItemName).ToLowerInvariant().Equals(".tcc");
        }
    }
}
