/*
 * Compares file paths as text, choosing case-sensitive or case-insensitive comparison by probing
 * the file system. The probe creates and deletes a file, so it needs write access to the
 * directory.
 */
using System;
using System.IO;

namespace Quanotra.Synchro.Utility.IO.Model
{
    public static class PathComparer
    {
        public static bool Equals(string filePath1, string filePath2)
        {
            if (filePath1 == null)
            {
                throw new ArgumentNullException(nameof(filePath1));
            }

            var directory = Path.GetDirectoryName(filePath1);
            bool isFileSystemCaseSensitive = false;
            // The probe runs only when the first path's directory exists; otherwise the comparison
            // ignores case. A null filePath2 yields false in both branches.
            if (Directory.Exists(directory))
            {
                isFileSystemCaseSensitive = IsFileSystemCaseSensitive(filePath1);
            }

            if (isFileSystemCaseSensitive)
            {
                return filePath1.Equals(filePath2);
            }
            else
            {
                return filePath1.Equals(filePath2, StringComparison.OrdinalIgnoreCase);
            }
        }

        public static bool IsFileSystemCaseSensitive(string pathForTest, bool isDirectory = false)
        {
            string directory = pathForTest;

            // With isDirectory false the parent directory of the path is probed; with true the
            // path itself is.
            if (isDirectory == false)
            {
                directory = Path.GetDirectoryName(pathForTest);
            }

            // A fresh GUID name makes a clash with an existing file unlikely; if the upper-case
            // spelling finds the lower-case file, names ignore case and the method returns false.
            string lowerCaseFile = Guid.NewGuid().ToString().ToLower();
            string upperCaseFile = lowerCaseFile.ToUpper();

            string lowerCaseFilePath = Path.Combine(directory, lowerCaseFile);
            string upperCaseFilePath = Path.Combine(directory, upperCaseFile);

            File.CreateText(lowerCaseFilePath).Dispose();

            bool fileExistsInUpperCase = File.Exists(upperCaseFilePath);

            File.Delete(lowerCaseFilePath);

            return !fileExistsInUpperCase;
        }
    }
}
