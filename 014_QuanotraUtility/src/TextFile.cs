/*
 * Reads and writes text files with retries for filesystems that reject some operations. Line-based
 * reads and the Hidden write mode use ISO-8859-1, so each byte maps to one char; whole-text reads
 * and the Text mode use the default encoding plus Unicode normalization. ManageFile and
 * ExecuteCopyFile make up to eight attempts, delete the target on certain IO error codes, and
 * leave a one-line status file named after the target in a fixed folder under the temp path.
 * Writers clear a file's attributes before touching it, then restore or extend them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Quanotra.Utility
{
    public class TextFile
    {
        /// <summary>
        /// Serializes WriteAllText among threads of this process only; WriteHidden and the copy do
        /// not take this lock.
        /// </summary>
        private static readonly object _locker = new object();

        /// <summary>
        /// These three values are compared with IOException.HResult in both retry loops; a match
        /// allows the target to be deleted before retrying.
        /// </summary>
        private static int InvalidFunctionWindowsHResult = -2147024895;
        private static int NotSupportedWindowsHResult = unchecked((int)0x80070032);
        private static int NotSupportedCopyHResult = -2147024864;
        
        public static string[] ReadAllLines(Stream ecxStream)
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            // The reader disposes ecxStream when done, so the caller cannot reuse it.
            using (StreamReader sr = new StreamReader(ecxStream, System.Text.Encoding.GetEncoding("iso-8859-1")))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    list.Add(line);
                }
            }
            // Select(l => l).ToArray only copies the list into an array.
            return list.Select(l => l).ToArray();
        }

        public static string[] ReadAllLines(string path)
        {
            if (File.Exists(path))
            {
                // A missing file gives an empty array rather than an exception.
                return File.ReadAllLines(path, System.Text.Encoding.GetEncoding("iso-8859-1")).Select(l => l).ToArray();
            }
            return new string[] {};
        }

        public static string ReadAllText(string path)
        {
            if (File.Exists(path))
            {
                // Uses File.ReadAllText's default encoding detection and normalizes to Form C; a
                // missing file gives an empty string.
                return File.ReadAllText(path).Normalize();
            }
            return string.Empty;
        }

        /// <summary>
        /// Makes up to 8 attempts. On a matching HResult the existing file is deleted before the
        /// next try, except after the eighth, so a failed final attempt leaves whatever remains.
        /// Without a type, every line is written as a hidden ISO-8859-1 file.
        /// </summary>
        public static void ManageFile(string path, IEnumerable<string> text, WritingType type = WritingType.Hidden)
        {
            // Every target with the same file name shares this status file, so it shows only the
            // latest outcome among them.
            var tempFolderPath = Path.Combine(Path.GetTempPath(), "SyncFilesSynology");
            FileAndDirectory.CreateDirectory(tempFolderPath);
            var fileName = Path.GetFileName(path);
            var tempFilePath = Path.Combine(tempFolderPath, fileName);

            // Attempts follow one another with no delay. An IOException with any other HResult is
            // also retried, while exceptions of other types escape on the first attempt.
            for (int currentTry = 0; currentTry < 8; currentTry++)
            {
                try
                {
                    switch (type)
                    {
                        case WritingType.Hidden:
                            WriteHidden(path, text);
                            break;
                        case WritingType.Text:
                            // Text mode joins the elements as lines; an empty sequence writes an
                            // empty file.
                            WriteAllText(path, string.Join(Environment.NewLine, text));
                            break;
                        default:
                            // An unknown WritingType writes nothing yet still records success and
                            // returns.
                            break;
                    }

                    try
                    {
                        // Failures while writing the status file are swallowed, so they never
                        // affect the main write.
                        System.IO.File.WriteAllText(tempFilePath, "Succeed to " + type.ToString() + " on file " + path);
                    }
                    catch (System.Exception) { }
                    return;
                }
                catch (IOException exCtx)
                {
                    // Because && binds tighter than ||, this reads as (exCtx != null && first
                    // match) || second || third.
                    if (exCtx != null && exCtx.HResult.Equals(InvalidFunctionWindowsHResult) || exCtx.HResult.Equals(NotSupportedWindowsHResult) || exCtx.HResult.Equals(NotSupportedCopyHResult))
                    {
                        if (File.Exists(path))
                        {
                            if (currentTry < 7)
                            {
                                try
                                {
                                    System.IO.File.WriteAllText(tempFilePath, $"Failed to {type.ToString()} on file {path} - Will Delete ({currentTry})");
                                }
                                catch (System.Exception) { }
                                Delete(path);
                            }
                        }
                    }
                    if (currentTry == 7)
                    {
                        throw;
                    }
                }
            }
        }

        public static void ExecuteCopyFile(string sourcePath, string destinationPath, bool overwrite)
        {
            var tempFolderPath = Path.Combine(Path.GetTempPath(), "SyncFilesSynology");
            FileAndDirectory.CreateDirectory(tempFolderPath);
            var fileName = Path.GetFileName(destinationPath);
            var tempFilePath = Path.Combine(tempFolderPath, fileName);

            // Unlike ManageFile, a matching error deletes the destination on every attempt, the
            // last included, which lets a later copy with overwrite false succeed.
            for (int currentTry = 0; currentTry < 8; currentTry++)
            {
                try
                {
                    File.Copy(sourcePath, destinationPath, overwrite);
                    try
                    {
                        System.IO.File.WriteAllText(tempFilePath, "Succeed to copy from " + sourcePath + " to file " + destinationPath);
                    }
                    catch (System.Exception) { }
                    return;
                }
                catch (IOException exCtx)
                {
                    if (exCtx != null && exCtx.HResult.Equals(InvalidFunctionWindowsHResult) || exCtx.HResult.Equals(NotSupportedWindowsHResult) || exCtx.HResult.Equals(NotSupportedCopyHResult))
                    {
                        if (File.Exists(destinationPath))
                        {
                            try
                            {
                                System.IO.File.WriteAllText(tempFilePath, "Failed to copy from " + sourcePath + " to file " + destinationPath);
                            }
                            catch (System.Exception) { }
                            
                            Delete(destinationPath);
                        }

                        // On the last attempt falls back to reading the source's bytes and
                        // writing them unchanged.
                        if (currentTry == 7)
                        {
                            try
                            {
                                System.IO.File.WriteAllText(tempFilePath, "Failed to copy from " + sourcePath + " to file " + destinationPath + " - Try write file");
                            }
                            catch (System.Exception) { }
                            // After this fallback the loop ends and the method returns normally;
                            // exceptions from the fallback escape.
                            File.WriteAllBytes(destinationPath, File.ReadAllBytes(sourcePath));
                        }
                    }
                    else if (currentTry == 7)
                    {
                        // Only a non-matching IOException on the eighth attempt is rethrown.
                        throw;
                    }
                }
            }
        }
        private static void WriteHidden(string path, IEnumerable<string> text)
        {
            System.IO.FileAttributes attributes = System.IO.FileAttributes.Normal;
            if (File.Exists(path))
            {
                attributes = File.GetAttributes(path);
                // Clearing the attributes first lets a read-only or hidden file be overwritten;
                // the saved attributes are put back below.
                File.SetAttributes(path, System.IO.FileAttributes.Normal);
            }

            IEnumerable<string> writer = text.Select(t => t);
            // Characters outside ISO-8859-1 are written as '?'.
            File.WriteAllLines(path, writer,System.Text.Encoding.GetEncoding("iso-8859-1"));
            // A new file ends up as Normal combined with Hidden; an existing file keeps its
            // attributes plus Hidden.
            File.SetAttributes(path, attributes | System.IO.FileAttributes.Hidden);
        }

        private static void WriteAllText(string path, String text)
        {
            lock (_locker)
            {
                System.IO.FileAttributes attributes = System.IO.FileAttributes.Normal;
                if (File.Exists(path))
                {
                    attributes = File.GetAttributes(path);
                    File.SetAttributes(path, System.IO.FileAttributes.Normal);
                }
                // The text is normalized to Form C before writing, matching ReadAllText.
                var writer = text.Normalize();
                File.WriteAllText(path, writer);

                // Restores the earlier attributes without adding Hidden; a new file is set to
                // Normal.
                File.SetAttributes(path, attributes);
            }
        }

        public static void Delete(string path)
        {
            if (File.Exists(path))
            {
                // Clearing the attributes lets a read-only file be deleted; a missing path is
                // ignored.
                File.SetAttributes(path, System.IO.FileAttributes.Normal);
                File.Delete(path);
            }
        }
    }

    /// <summary>
    /// Selects ManageFile's writer: Hidden writes the lines as a hidden ISO-8859-1 file, and Text
    /// joins them and keeps the file's attributes.
    /// </summary>
    public enum WritingType
    {
        Hidden,
        Text
    }
}
