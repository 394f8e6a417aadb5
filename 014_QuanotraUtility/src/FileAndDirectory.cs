/*
 * Filesystem helpers that create or remove paths only when needed, compare names using the probed
 * case sensitivity of a real folder, and poll whether a file can be opened exclusively. The case
 * probe writes and deletes a temporary file, so the comparisons need write access to the folder
 * they test. When that folder is missing, they fall back to an ordinal case-insensitive
 * comparison.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

namespace Quanotra.Utility
{
    public class FileAndDirectory
    {
        public static void CreateFile(string path)
        {
            if (!File.Exists(path))
            {
                // Disposing the stream at once leaves an empty file without holding it open.
                using (var f = File.Create(path)) { }
            }
        }

        public static void CreateDirectory(string path)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        public static void RemoveDirectory(string path)
        {
            // The recursive delete removes all contents; a missing directory is ignored.
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }

        public static bool AreSameFile(string fileNameA, string fileNameB, string pathForTest)
        {
            // For a bare root, GetDirectoryName returns null and Directory.Exists(null) is false,
            // so the case-insensitive branch is taken.
            var existsFolder = Path.GetDirectoryName(pathForTest);
            bool isSystemCaseSensitive = false;
            if (Directory.Exists(existsFolder))
            {
                isSystemCaseSensitive = IsFileSystemCaseSensitive(pathForTest);
            }
            
            if (isSystemCaseSensitive)
            {
                return fileNameA.Equals(fileNameB, System.StringComparison.Ordinal);
            }
            else
            {
                return string.Equals(fileNameA, fileNameB, System.StringComparison.OrdinalIgnoreCase);
            }
        }
        public static bool AreSameDirectory(string directoryA, string directoryB, string directoryForTest)
        {
            bool isSystemCaseSensitive = false;
            if (Directory.Exists(directoryForTest))
            {
                // Passing isDirectory true puts the probe file inside directoryForTest itself
                // rather than in its parent.
                isSystemCaseSensitive = IsFileSystemCaseSensitive(directoryForTest, true);
            }
            
            if (isSystemCaseSensitive)
            {
                return directoryA.Equals(directoryB, System.StringComparison.Ordinal);
            }
            else
            {
                return string.Equals(directoryA, directoryB, System.StringComparison.OrdinalIgnoreCase);
            }
        }

        public static bool IsFileLocked(string filePath)
        {
            if (!File.Exists(filePath))
                return false;

            for (int numTries = 0; numTries < 8; numTries++)
            {
                // Opening with FileShare.None succeeds only if no other handle is open. Failed
                // attempts wait 0, 100, … 700 ms, about 2.8 seconds in all, before the method
                // reports the file locked. Errors other than IOException, such as denied access,
                // escape.
                try
                {
                    using FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.None);
                    return false;
                }
                catch (IOException)
                {
                    Thread.Sleep(100 * numTries); //file is used by another process
                }
            }

            return true;
        }

        private static bool IsFileSystemCaseSensitive(string pathForTest, bool isDirectory = false)
        {
            
            string directoryPath = pathForTest;
            if (!isDirectory)
            {
                directoryPath = Path.GetDirectoryName(pathForTest);
            }
            // The probe name is a lowercase GUID; if a lookup of its uppercase form finds the
            // file, names match case-insensitively and the method returns false.
            var tempFileWithUpperCase = Guid.NewGuid().ToString().ToLower();
            var pathFileWithUpperCase = Path.Combine(directoryPath, tempFileWithUpperCase);
            File.CreateText(pathFileWithUpperCase).Dispose();

            var existActual = File.Exists(Path.Combine(directoryPath, tempFileWithUpperCase.ToUpper()));

            // TextFile.Delete clears the probe file's attributes before deleting it.
            TextFile.Delete(pathFileWithUpperCase);
            return !existActual;
        }
    }
}
