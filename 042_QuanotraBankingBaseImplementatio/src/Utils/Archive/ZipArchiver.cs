/*
 * Writes a set of named files into a zip stream and extracts entries from one, with the caller
 * supplying a stream per file name through a callback in both directions. Archive compresses at
 * level 3 and copies each source in 32 KiB chunks. Unarchive skips directories and entries whose
 * names are absolute or climb out with ".." segments. When extensions are given, it also skips
 * entries with other extensions, and it hands each remaining entry to the callback's stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Quanotra.Banking.Base.Utils.Archive;

namespace Quanotra.Banking.Base.Implementation.Utils.Archive
{
    internal class ZipArchiver : Archiver
    {
        public override void Archive(IEnumerable<string> fileNames, Func<string, Stream> fileStreamFunc, Stream outStream)
        {
            using (var zipOutStream = new ZipOutputStream(outStream))
            {
                zipOutStream.SetLevel(3); //0-9, 9 being the highest level of compression

                foreach (var fileName in fileNames)
                {
                    // The source stream must report Length, because the entry size is set from it
                    // before any data is written.
                    using (var fileStream = fileStreamFunc(fileName))
                    {
                        var originalFileSize = fileStream.Length;
                        var newEntry = new ZipEntryFactory().MakeFileEntry(fileName);
                        newEntry.Size = originalFileSize;
                        zipOutStream.PutNextEntry(newEntry);

                        // Zip the file in buffered chunks
                        // the "using" will close the stream even if an exception occurs
                        var buffer = new byte[32768];
                        while (true)
                        {
                            int sizeRead = fileStream.Read(buffer, 0, buffer.Length);
                            if (sizeRead <= 0)
                            {
                                break;
                            }
                            zipOutStream.Write(buffer, 0, sizeRead);
                        }
                    }
                    // The entry is closed after the source stream is disposed, so each file ends
                    // its own entry before the next PutNextEntry.
                    zipOutStream.CloseEntry();
                }
            }
        }

        public override void Unarchive(Stream archive, Func<string, Stream> fileStreamFunc, params string[] extensions)
        {
            using (var zipStream = new ZipInputStream(archive))
            {
                ZipEntry entry;
                while ((entry = zipStream.GetNextEntry()) != null)
                {
                    if (entry.IsDirectory)
                    {
                        continue;
                    }

                    if (!IsRelativeEntryName(entry.Name))
                    {
                        continue;
                    }

                    // Extensions are compared without the dot and in lower case, so they must be
                    // passed that way. For example, "xml" matches Data.XML, but ".xml" or "XML"
                    // matches nothing.
                    if (extensions != null && extensions.Length > 0 &&
                        !extensions.Contains(Path.GetExtension(entry.Name).TrimStart('.').ToLower()))
                    {
                        continue;
                    }

                    var fileStream = fileStreamFunc(entry.Name);
                    // CopyTo reads only the current entry's data. The callback's stream is flushed
                    // but not disposed here, so its owner must close it.
                    zipStream.CopyTo(fileStream);
                    fileStream.Flush();
                }
            }
        }

        /// <summary>
        /// Rejects empty names, rooted paths, leading slashes or backslashes and any colon, then
        /// any ".." segment. For example, "docs/a.txt" passes, while "docs/../../a.txt" and
        /// "C:x.txt" do not.
        /// </summary>
        private static bool IsRelativeEntryName(string name)
        {
            if (string.IsNullOrEmpty(name) || Path.IsPathRooted(name) || name.StartsWith("/") || name.StartsWith("\\") || name.Contains(':'))
            {
                return false;
            }

            return !name.Split('/', '\\').Any(part => part == "..");
        }

        public override void ArchiveStream(FileStream inputStream, FileStream outputStream)
        {
            throw new NotImplementedException("Zip.ArchiveStream");
        }

        public override void UnarchiveStream(FileStream inputStream, FileStream outputStream)
        {
            throw new NotImplementedException("Zip.UnarchiveStream");
        }
    }
}
