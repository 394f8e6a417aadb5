/*
 * Wraps System.IO for the sync client. It hands out FileReader and FileWriter instances after lock
 * checks, copies files with retries, and reads and writes timestamps and attributes through
 * FileMetaAttributes letter strings. It also lists files and folders and finds application data
 * folders. IsFileLocked is the shared gate: CreateReader, CreateWriter, SetFileMeta and DeleteFile
 * call it, and it can block the thread for seconds on a busy file. The factories throw
 * SyncException with FileBusy or FileNotFound, while SetFileMeta and DeleteFile silently skip a
 * locked file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Synchro.Exception;
using Quanotra.Synchro.Utility.IO.Model;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;

namespace Quanotra.Synchro.Utility.IO.Platform.Win32;

public class FileSystem : IFileSystem
{
    private const int InvalidFunctionWindowsHResult = -2147024895;
    private const int NotSupportedWindowsHResult = -2147024846;
    private const int NotSupportedCopyHResult = -2147024864;

    public IFileReader CreateReader(string filePath)
    {
        // A blank or null path only writes a trace line; it then fails the existence check below
        // and throws FileNotFound.
        if (string.IsNullOrWhiteSpace(filePath))
        {
            Trace.WriteLine("---- SyncClient : Try to read an empty File");
        }

        // The lock test runs only for existing files, so a busy file reports FileBusy and a
        // missing one falls through to FileNotFound.
        if (File.Exists(filePath) && this.IsFileLocked(filePath, FileAccess.Read))
        {
            Trace.WriteLine("---- SyncClient : File " + filePath + " is busy, can't read");
            throw new SyncException(string.Empty, ErrorCode.FileBusy, filePath);
        }

        if (!File.Exists(filePath))
        {
            Trace.WriteLine("---- SyncClient : File " + filePath + " not esist");
            throw new SyncException(string.Empty, ErrorCode.FileNotFound, filePath);
        }

        return new FileReader(filePath);
    }

    public IFileWriter CreateWriter(string filePath)
    {
        // A path that does not exist yet is not checked; FileWriter creates it and any missing
        // parent folder.
        if (File.Exists(filePath))
        {
            if (this.IsFileLocked(filePath, FileAccess.Write))
            {
                Trace.WriteLine("---- SyncClient : File " + filePath + " is busy, can't write");
                throw new SyncException(string.Empty, ErrorCode.FileBusy, filePath);
            }
        }

        return new FileWriter(filePath);
    }

    public async Task ExecuteCopyFile(string sourcePath, string destinationPath, bool overwrite)
    {
        int attempt = 0;
        // Up to 8 attempts. Any other IOException is passed on to the caller.
        while (attempt < 8)
        {
            try
            {
                File.Copy(sourcePath, destinationPath, overwrite);
                break;
            }
            catch (IOException iox)
            {
                // After one of the three named failures, a partly written destination is removed
                // and File.Copy runs again at once, with no wait between attempts.
                if (iox.HResult.Equals(InvalidFunctionWindowsHResult)
                || iox.HResult.Equals(NotSupportedWindowsHResult)
                || iox.HResult.Equals(NotSupportedCopyHResult))
                {
                    if (File.Exists(destinationPath))
                    {
                        Trace.WriteLine("----- SyncClient -> Delete file " + destinationPath + " because of exception");
                        File.Delete(destinationPath);
                    }

                    // On the last attempt the bytes are copied through streams instead.
                    if (attempt == 7)
                    {
                        Trace.WriteLine("----- SyncClient -> Too many tries to copy");
                        // File.Create replaces the destination whatever overwrite says, and an
                        // exception here reaches the caller; after this the increment makes
                        // attempt 8 and the loop ends.
                        using (var sourceStream = File.OpenRead(sourcePath))
                        using (var destinationStream = File.Create(destinationPath))
                        {
                            await sourceStream.CopyToAsync(destinationStream).ConfigureAwait(false);
                        }
                    }
                }
                else
                {
                    throw;
                }
            }

            attempt++;
        }
    }

    public bool FileExists(string path)
    {
        return File.Exists(path);
    }

    /// <summary>
    /// Success means the file opens with the requested access while others may still read and write
    /// it. Each IOException leads to a sleep of 0, 100, …, 800 ms over 9 tries, 3600 ms in all,
    /// before the file counts as locked. Other exception types are not caught.
    /// </summary>
    public bool IsFileLocked(string filePath, FileAccess access = FileAccess.ReadWrite)
    {
        // A missing file counts as not locked, so callers check existence separately.
        if (!File.Exists(filePath))
        {
            return false;
        }

        var attempt = 0;
        while (attempt < 9)
        {
            try
            {
                using (File.Open(filePath, FileMode.Open, access, FileShare.ReadWrite))
                {
                    return false;
                }
            }
            catch (IOException)
            {
                Thread.Sleep(100 * attempt);
                attempt++;
            }
        }

        return true;
    }

    public FileMetaInfo GetFileMeta(string filePath)
    {
        var fileInfo = new FileInfo(filePath);
        var attributes = FileMetaAttributes.FromAttributes(fileInfo.Attributes);
        var meta = new FileMetaInfo(fileInfo.Length, attributes, fileInfo.CreationTimeUtc, fileInfo.LastWriteTimeUtc);
        return meta;
    }

    public void SetFileMeta(string filePath, FileMetaInfo meta)
    {
        if (meta == null)
        {
            throw new ArgumentNullException(nameof(meta));
        }

        // A locked file is left unchanged without error; an unknown attribute letter throws only
        // after both timestamps were set.
        if (!IsFileLocked(filePath, FileAccess.Read))
        {
            File.SetCreationTimeUtc(filePath, meta.CreateDate);
            File.SetLastWriteTimeUtc(filePath, meta.UpdateTime);
            File.SetAttributes(filePath, FileMetaAttributes.ToAttributes(meta.Attributes));
        }
    }

    public Task<string[]> GetDirectoryFiles(string filePath, string pattern = "*")
    {
        // Runs the listing on the thread pool; a missing folder gives an empty array rather than
        // an exception.
        return Task.Run(() =>
         {
             return Directory.Exists(filePath) ? Directory.GetFiles(filePath, pattern) : System.Array.Empty<string>();
         });
    }

    public IEnumerable<string> GetFiles(string path, string pattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
    {
        string searchFileOrDirectory = path;
        // A path that is neither a file nor a folder is treated as a folder, so the existence
        // check below fails and an empty list is returned.
        var attributes = File.Exists(searchFileOrDirectory) || Directory.Exists(searchFileOrDirectory) ? File.GetAttributes(searchFileOrDirectory) : FileAttributes.Directory;

        if (!attributes.HasFlag(FileAttributes.Directory))
        {
            // For an existing file the pattern is applied in its parent folder.
            searchFileOrDirectory = Path.GetDirectoryName(path);
        }

        if (Directory.Exists(searchFileOrDirectory))
        {
            if (!pattern.Equals("*"))
            {
                var extension = Path.GetExtension(pattern);
                // Keeps only names whose extension equals the pattern's extension, ignoring case,
                // e.g. "*.txt" keeps "a.TXT" but not "a.txt2"; a pattern without an extension
                // keeps only files without one.
                var listfile = from f in Directory.GetFiles(searchFileOrDirectory, pattern, searchOption) where Path.GetExtension(f).Equals(extension, StringComparison.OrdinalIgnoreCase) select f.Normalize();

                if (listfile.Any())
                {
                    return listfile;
                }

                // When nothing matched, the search is repeated with the pattern in compatibility
                // decomposed form (FormKD); results are still normalized to form C.
                var listfile2 = from f in Directory.GetFiles(searchFileOrDirectory, pattern.Normalize(NormalizationForm.FormKD), searchOption) where Path.GetExtension(f).Equals(extension, StringComparison.OrdinalIgnoreCase) select f.Normalize();

                return listfile2;
            }

            return from p in Directory.GetFiles(searchFileOrDirectory, pattern, searchOption) select p.Normalize();
        }

        return new List<string>();
    }

    public IEnumerable<string> GetDirectories(string path) => Directory.GetDirectories(path).ToList();

    public string GetFullPath(string path) => Path.GetFullPath(path).Normalize();

    public void CreateDirectory(string directoryPath)
    {
        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }
    }

    public void CreateFile(string filePath)
    {
        // File.Create empties an existing file, and the handle is disposed at once so the file is
        // not held open.
        var createdFile = File.Create(filePath);
        createdFile.Dispose();
    }

    public void DeleteDirectory(string directoryPath)
    {
        if (Directory.Exists(directoryPath))
        {
            Directory.Delete(directoryPath, true);
        }
    }

    public void DeleteFile(string filePath)
    {
        if (File.Exists(filePath))
        {
            if (!this.IsFileLocked(filePath, FileAccess.Read))
            {
                // Clearing attributes first lets a ReadOnly file be deleted, which File.Delete
                // refuses otherwise.
                File.SetAttributes(filePath, FileAttributes.Normal);
                File.Delete(filePath);
            }
        }
    }

    public string GetLocalAppDataPath()
    {
        var appdDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        Trace.WriteLine($"LocalAppData : {appdDataPath}");
        return appdDataPath;
    }

    public string GetAppDataPath()
    {
        string appDataPath;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            Trace.WriteLine(@$"AppData : {appDataPath}");
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)!, "Library", "Application Support");
            Trace.WriteLine(@$"AppData : {appDataPath}");

        }
        else
        {
            appDataPath = GetLocalAppDataPath();
            Trace.WriteLine(@$"AppData : {appDataPath}");
        }

        return appDataPath;
    }
}
