/*
 * Every concrete overload ends in an abstract Archive or Unarchive call and differs only in the
 * callback it passes per entry name. When archiving, the callback opens the input for that name.
 * When unarchiving, it returns the stream the entry is written into, which is backed by memory, by
 * a file under a folder, or by one fixed file. Only the folder overloads pass an extension filter
 * on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quanotra.Banking.Base.Utils.Archive
{
    /// <summary>
    /// An archive format: the subclass reads and writes the archive stream, this class maps it to
    /// in-memory files, folders and single files.
    /// </summary>
    public abstract class Archiver
    {
        public abstract void Archive(IEnumerable<string> fileNames, Func<string, Stream> fileStreamFunc, Stream outStream);

        public abstract void Unarchive(Stream archive, Func<string, Stream> fileStreamFunc, params string[] extensions);

        public abstract void ArchiveStream(FileStream inputStream, FileStream outputStream);

        public abstract void UnarchiveStream(FileStream inputStream, FileStream outputStream);

        public IFile Archive(string archiveName, IEnumerable<IFile> files)
        {
            // Keyed by file name, so two files with the same name make ToDictionary throw before
            // anything is archived.
            var contents = files.ToDictionary(file => file.FileName, file => file.Content);
            using var outStream = new MemoryStream();
            // Each name the archiver asks for gets a new memory stream over that file's bytes.
            Archive(contents.Keys, name => new MemoryStream(contents[name]), outStream);
            // ToArray copies the written bytes while outStream is still open; it is disposed when
            // the method returns.
            return InterfaceProvider.Provide<IFileFactory>().Create(archiveName, outStream.ToArray());
        }

        public IEnumerable<IFile> Unarchive(IFile archive)
        {
            // A list keeps the order in which streams were handed out and allows repeated entry
            // names.
            var streams = new List<KeyValuePair<string, MemoryStream>>();
            Unarchive(new MemoryStream(archive.Content), name =>
            {
                var stream = new MemoryStream();
                streams.Add(new KeyValuePair<string, MemoryStream>(name, stream));
                return stream;
            });
            var fileFactory = InterfaceProvider.Provide<IFileFactory>();
            // ToList copies each stream's bytes right away, so the returned files do not depend on
            // later enumeration.
            return streams.Select(entry => fileFactory.Create(entry.Key, entry.Value.ToArray())).ToList();
        }

        /// <summary>
        /// Archives every file under the folder, named by its path relative to the folder.
        /// </summary>
        public void Archive(string folder, string archivePath)
        {
            using var outStream = File.Create(archivePath);
            Archive(folder, outStream);
        }

        public void Archive(string folder, Stream outStream)
        {
            // For folder C:\data, the file C:\data\a\b.txt is named "a/b.txt", always with forward
            // slashes.
            var fileNames = Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Select(path => Path.GetRelativePath(folder, path).Replace('\\', '/'));
            Archive(fileNames, name => File.OpenRead(Path.Combine(folder, name)), outStream);
        }

        public void Unarchive(string archivePath, string folder, params string[] extensions)
        {
            using var archive = File.OpenRead(archivePath);
            Unarchive(archive, folder, extensions);
        }

        public void Unarchive(Stream archive, string folder, params string[] extensions)
        {
            var streams = new List<Stream>();
            try
            {
                Unarchive(archive, name =>
                {
                    var path = Path.Combine(folder, name);
                    // Creates the entry's subfolders first, so "a/b.txt" gets the folder a before
                    // the file is created.
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    var stream = File.Create(path);
                    streams.Add(stream);
                    return stream;
                }, extensions);
            }
            finally
            {
                // Disposes every file stream handed out, even when unarchiving throws; files
                // already created stay on disk.
                streams.ForEach(stream => stream.Dispose());
            }
        }

        /// <summary>
        /// Archives one file as the single entry of the archive, under its own name.
        /// </summary>
        public void ArchiveFile(string filePath, string archivePath)
        {
            using var outStream = File.Create(archivePath);
            // The callback ignores the name it is given and always opens filePath.
            Archive(new[] { Path.GetFileName(filePath) }, name => File.OpenRead(filePath), outStream);
        }

        /// <summary>
        /// Extracts the single entry of the archive to the file path.
        /// </summary>
        public void UnarchiveFile(string archivePath, string filePath)
        {
            using var archive = File.OpenRead(archivePath);
            using var output = File.Create(filePath);
            // Whatever name the archiver gives, the callback returns the same output stream.
            Unarchive(archive, name => output);
        }
    }
}
