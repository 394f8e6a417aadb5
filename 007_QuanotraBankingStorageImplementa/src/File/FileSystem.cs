/*
 * Implements the storage file system on top of System.IO. Disk operations resolve the caller's
 * path with SystemPaths.GetRealPath and the user config, and most wrap failures in
 * FileOperationException. Failed writes, copies and moves get one more attempt through the
 * FileErrorExtensions recoveries. Deletes and moves that hit access denied are also repeated by
 * private *WithRetry methods, with sleeps doubling from 50 ms up to MaxWaitTimeout. Folder
 * deletion falls back to a file-by-file walk, exclusive access polls for an unshared FileStream,
 * and the path helpers forward to SystemPaths.
 */
namespace Quanotra.Banking.Storage.Implementation.File
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Threading;
    using System.Threading.Tasks;
    using Quanotra.Banking.Base.Config;
    using Quanotra.Banking.Base.Extensions;
    using Quanotra.Banking.Storage.Exceptions;
    using Quanotra.Banking.Storage.File;

    internal class FileSystem : IFileSystem
    {
        /// <summary>
        /// 50 doubled six times is 3200 ms. The *WithRetry methods accept waits of 50, 100, …,
        /// 3200, so up to seven sleeps totalling 6350 ms pass before the eighth failure is
        /// rethrown.
        /// </summary>
        private const int MaxWaitTimeout = 50 * 2 * 2 * 2 * 2 * 2 * 2;

        /// <summary>
        /// Both data folders exist once an instance is built; CreateDirectory is skipped when they
        /// are already there.
        /// </summary>
        public FileSystem()
        {
            if (!Directory.Exists(SystemPaths.GetCommonDataFolderPath()))
            {
                Directory.CreateDirectory(SystemPaths.GetCommonDataFolderPath());
            }

            if (!Directory.Exists(SystemPaths.GetUserDataFolderPath()))
            {
                Directory.CreateDirectory(SystemPaths.GetUserDataFolderPath());
            }
        }

        /// <summary>
        /// waitTimeout is in milliseconds: -1 waits indefinitely, 0 tries once and lets that error
        /// propagate, and a positive value polls until it elapses. The file is created if missing.
        /// The lock is held until the returned object is disposed, which closes the stream.
        /// </summary>
        public async Task<IDisposable> AccessFileExclusive(IUserConfig config, string filePath, int waitTimeout = -1)
        {
            string absPath = SystemPaths.GetRealPath(config, filePath);

            FileStream stream = await this.WaitOpenExclusive(absPath, waitTimeout).ConfigureAwait(false);

            // Null comes only from the polling loop when its timeout expired.
            if (stream == null)
            {
                throw new FileOperationException("Timeout did expire for accessing file exclusively", null);
            }

            return Disposable.Create(stream.Dispose);
        }

        public void CreateFile(IUserConfig config, string filePath)
        {
            string absPath = SystemPaths.GetRealPath(config, filePath);

            try
            {
                try
                {
                    // Creating the file and disposing it at once leaves an empty file, and
                    // truncates an existing one.
                    using (System.IO.File.Create(absPath)) { }
                }
                catch (Exception ex)
                {
                    ex.TryHandleFileWriteException(absPath, () => { using (System.IO.File.Create(absPath)) { } });
                }
            }
            catch (Exception ex)
            {
                // Failures of both the first attempt and the recovery end up here, wrapped with
                // the absolute path.
                throw new FileOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot create the file located at \"{0}\"", absPath), ex);
            }
        }

        public void DeleteFile(IUserConfig config, string filePath)
        {
            string absPath = SystemPaths.GetRealPath(config, filePath);

            try
            {
                // The first access-denied retry waits 50 ms; see MaxWaitTimeout for the full
                // schedule.
                this.DeleteFileWithRetry(config, absPath, 50);
            }
            catch (Exception ex)
            {
                throw new FileOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot delete the file located at \"{0}\"", absPath), ex);
            }
        }

        public bool FileExists(IUserConfig config, string filePath)
        {
            return System.IO.File.Exists(SystemPaths.GetRealPath(config, filePath));
        }

        public void CopyFile(IUserConfig config, string srcFilePath, string destFilePath)
        {
            string srcAbsPath = SystemPaths.GetRealPath(config, srcFilePath);
            string destAbsPath = SystemPaths.GetRealPath(config, destFilePath);

            try
            {
                // Missing parent folders of the destination are created; the call does nothing
                // when they exist.
                Directory.CreateDirectory(Path.GetDirectoryName(destAbsPath));

                try
                {
                    // CopyFileSafe overwrites the destination and waits for it to become visible.
                    // If it throws, the recovery repeats the copy with plain File.Copy.
                    srcAbsPath.CopyFileSafe(destAbsPath);
                }
                catch (Exception ex)
                {
                    ex.TryHandleFileWriteException(destAbsPath, () => { System.IO.File.Copy(srcAbsPath, destAbsPath, true); });
                }
            }
            catch (Exception ex)
            {
                throw new FileOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot copy file from \"{0}\" to \"{1}\"", srcAbsPath, destAbsPath), ex);
            }
        }

        public void MoveFile(IUserConfig config, string srcFilePath, string destFilePath)
        {
            string srcAbsPath = SystemPaths.GetRealPath(config, srcFilePath);
            string destAbsPath = SystemPaths.GetRealPath(config, destFilePath);

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(destAbsPath));
                // Parent folders must exist before the move, or File.Move fails on a missing
                // destination folder.
                this.MoveFileWithRetry(config, srcAbsPath, destAbsPath, 50);
            }
            catch (Exception ex)
            {
                throw new FileOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot move file from \"{0}\" to \"{1}\"", srcAbsPath, destAbsPath), ex);
            }
        }

        public void CreateFolder(IUserConfig config, string folderPath)
        {
            string absPath = SystemPaths.GetRealPath(config, folderPath);

            try
            {
                Directory.CreateDirectory(absPath);
            }
            catch (Exception ex)
            {
                throw new FileOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot create the folder located at {0}", absPath), ex);
            }
        }

        public void DeleteFolder(IUserConfig config, string folderPath)
        {
            string absPath = SystemPaths.GetRealPath(config, folderPath);

            try
            {
                // IO and access errors other than a missing folder fall back to deleting piece by
                // piece. Other errors are wrapped directly.
                this.DeleteFolderWithRetry(config, absPath, true, 50);
            }
            catch (Exception ioEx) when ((ioEx is IOException || ioEx is UnauthorizedAccessException) && !(ioEx is DirectoryNotFoundException))
            {
                try
                {
                    // The folder is deleted content by content after clearing file attributes,
                    // which handles read-only files that make a recursive Directory.Delete fail.
                    this.DeleteFolderRecursive(config, absPath);
                }
                catch (Exception ex)
                {
                    throw new FileOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot delete recursively the folder located at {0}", absPath), ex);
                }
            }
            catch (Exception ex)
            {
                throw new FileOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot delete the folder located at {0}", absPath), ex);
            }
        }

        public void CopyFolder(IUserConfig config, string srcFolderPath, string destFolderPath)
        {
            string srcAbsPath = SystemPaths.GetRealPath(config, srcFolderPath);
            string destAbsPath = SystemPaths.GetRealPath(config, destFolderPath);

            try
            {
                Directory.CreateDirectory(destAbsPath);

                // The caller's unresolved paths are passed down, so each nested call resolves them
                // through config again. A failure deep in the tree is wrapped once per folder
                // level.
                foreach (string fileName in this.GetFiles(config, srcFolderPath, true))
                {
                    this.CopyFile(config, this.CombinePath(srcFolderPath, fileName), this.CombinePath(destFolderPath, fileName));
                }

                foreach (string subfolderName in this.GetSubfolders(config, srcFolderPath))
                {
                    this.CopyFolder(config, this.CombinePath(srcFolderPath, subfolderName), this.CombinePath(destFolderPath, subfolderName));
                }
            }
            catch (Exception ex)
            {
                throw new FileOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot copy folder from \"{0}\" to \"{1}\"", srcAbsPath, destAbsPath), ex);
            }
        }

        public void MoveFolder(IUserConfig config, string srcFolderPath, string destFolderPath)
        {
            string srcAbsPath = SystemPaths.GetRealPath(config, srcFolderPath);
            string destAbsPath = SystemPaths.GetRealPath(config, destFolderPath);

            try
            {
                this.MoveFolderWithRetry(config, srcAbsPath, destAbsPath, 50);
            }
            catch (Exception ex)
            {
                throw new FileOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot move folder from \"{0}\" to \"{1}\"", srcAbsPath, destAbsPath), ex);
            }
        }

        public bool FolderExists(IUserConfig config, string folderPath)
        {
            return Directory.Exists(SystemPaths.GetRealPath(config, folderPath));
        }

        public IEnumerable<string> GetSubfolders(IUserConfig config, string folderPath)
        {
            string absPath = SystemPaths.GetRealPath(config, folderPath);

            try
            {
                // ToList forces enumeration inside the try, so a missing folder gives an empty
                // list here; a lazy sequence would throw later at the caller.
                return SystemPaths.EnumerateDirectories(absPath).Select(folder => new DirectoryInfo(folder).Name).ToList();
            }
            catch (DirectoryNotFoundException)
            {
                return new List<string>();
            }
        }

        public IEnumerable<string> GetFiles(IUserConfig config, string folderPath, bool extension = true)
        {
            string absPath = SystemPaths.GetRealPath(config, folderPath);

            try
            {
                // With extension false, "report.csv" is returned as "report".
                return SystemPaths.EnumerateFiles(absPath).Select(file => extension ? new FileInfo(file).Name : Path.GetFileNameWithoutExtension(file)).ToList();
            }
            catch (DirectoryNotFoundException)
            {
                return new List<string>();
            }
        }

        public string GetProgramFolderPath()
        {
            return SystemPaths.GetProgramFolderPath();
        }

        public bool IsAbsolute(string path)
        {
            return SystemPaths.IsAbsolute(path);
        }

        public bool IsPathEqual(string originalPath, string checkPath, CaseSensitivity sensitivity = CaseSensitivity.Unknown)
        {
            return SystemPaths.IsPathEqual(originalPath, checkPath, sensitivity);
        }

        public string CombinePath(params string[] paths)
        {
            return SystemPaths.CombinePath(paths);
        }

        public string NormalizePathSeparators(string path)
        {
            return SystemPaths.NormalizePathSeparators(path);
        }

        public string GetDirectoryName(string path)
        {
            return SystemPaths.GetDirectoryName(path);
        }

        public string GetExtension(string path)
        {
            return SystemPaths.GetExtension(path);
        }

        public string GetFileName(string path)
        {
            return SystemPaths.GetFileName(path);
        }

        public string GetFileNameWithoutExtension(string path)
        {
            return SystemPaths.GetFileNameWithoutExtension(path);
        }

        public string ChangeExtension(string path, string ext)
        {
            return SystemPaths.ChangeExtension(path, ext);
        }

        public string GetCommonDataPath()
        {
            return SystemPaths.GetCommonDataFolderPath();
        }

        public string GetUserProfilePath()
        {
            return SystemPaths.GetUserProfileFolderPath();
        }

        public string GetUserDataPath()
        {
            return SystemPaths.GetUserDataFolderPath();
        }

        public string GetRealPath(IUserConfig config, string path)
        {
            return SystemPaths.GetRealPath(config, path);
        }

        public bool IsFileSystemCaseSensitive(string path)
        {
            return SystemPaths.IsFileSystemCaseSensitive(path);
        }

        public IEnumerable<string> GetActualFolderCasingPaths(string absFolderPath)
        {
            // The second argument is false for folders and true for files in the otherwise
            // identical GetActualFileCasingPaths.
            return SystemPaths.GetActualCasingPaths(absFolderPath, false, false);
        }

        public IEnumerable<string> GetActualFileCasingPaths(string absFilePath)
        {
            return SystemPaths.GetActualCasingPaths(absFilePath, true, false);
        }

        public string GetTemporaryFile(string prefix = null)
        {
            // Example is "C:\Users\username\AppData\Local\Temp\tmp7A68.tmp"
            string file = "";
            try
            {
                // Path.GetTempFileName creates a zero-byte file with a unique name and returns its
                // path.
                file = Path.GetTempFileName();
            }
            catch (Exception ex)
            {
                if (ex.IsWindowsIOErrorCode(0x80070050))
                { // HRESULT 0x80070050 => The file exists.
                    // The fallback name is created explicitly, because Path.GetRandomFileName only
                    // produces a name.
                    file = SystemPaths.CombinePath(SystemPaths.GetUserTempFolderPath(), Path.GetRandomFileName());
                    CreateFile(null, file);
                }
                else
                {
                    throw;
                }
            }

            if (!string.IsNullOrWhiteSpace(prefix))
            {
                string fileFolder = Path.GetDirectoryName(file);
                string fileName = Path.GetFileName(file);
                // With prefix "bk_", "…\Temp\tmp7A68.tmp" becomes "…\Temp\bk_tmp7A68.tmp". The
                // unprefixed file is deleted and the prefixed one is created empty.
                string prefixedFile = Path.Combine(fileFolder, prefix + fileName);

                file.DeleteFileSafe();
                CreateFile(null, prefixedFile);

                return prefixedFile;
            }

            return file;
        }

        public string GetTemporaryFolder(string prefix = null)
        {
            // The unique temporary file name is reused: the file is deleted and a folder is
            // created under the same name, or under the prefixed name.
            string file = GetTemporaryFile();

            if (!string.IsNullOrWhiteSpace(prefix))
            {
                string fileFolder = Path.GetDirectoryName(file);
                string fileName = Path.GetFileName(file);
                string prefixedFolder = Path.Combine(fileFolder, prefix + fileName);

                file.DeleteFileSafe();
                Directory.CreateDirectory(prefixedFolder);

                return prefixedFolder;
            }

            file.DeleteFileSafe();
            Directory.CreateDirectory(file);

            return file;
        }

        public string GetRelativePath(string mainPath, string relativePath)
        {
            return SystemPaths.GetRelativePath(mainPath, relativePath);
        }

        /// <summary>
        /// Each failed attempt doubles waitTimeout through recursion. Access-denied errors are
        /// retried while the wait is at most MaxWaitTimeout, and any other error is rethrown at
        /// once.
        /// </summary>
        private void DeleteFileWithRetry(IUserConfig config, string absPath, int waitTimeout)
        {
            try
            {
                try
                {
                    absPath.DeleteFileSafe();
                }
                catch (Exception ex)
                {
                    // Hidden or read-only files are handled here by clearing their flags before a
                    // second delete.
                    ex.TryHandleFileDeleteException(absPath, () => { absPath.DeleteFileSafe(); });
                }
            }
            catch (Exception ex)
            {
                if ((ex is UnauthorizedAccessException) || ex.IsWindowsIOErrorCode(0x80070005))
                { // HRESULT 0x80070005 Access denied
                    if (waitTimeout <= MaxWaitTimeout)
                    {
                        Thread.Sleep(waitTimeout);
                        this.DeleteFileWithRetry(config, absPath, waitTimeout * 2);
                        return;
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// Uses the same doubling schedule as DeleteFileWithRetry, with no attribute recovery;
        /// recursive is passed unchanged to every attempt.
        /// </summary>
        private void DeleteFolderWithRetry(IUserConfig config, string absPath, bool recursive, int waitTimeout)
        {
            try
            {
                absPath.DeleteFolderSafe(recursive);
            }
            catch (Exception ex)
            {
                if ((ex is UnauthorizedAccessException) || ex.IsWindowsIOErrorCode(0x80070005))
                { // HRESULT 0x80070005 Access denied
                    if (waitTimeout <= MaxWaitTimeout)
                    {
                        Thread.Sleep(waitTimeout);
                        this.DeleteFolderWithRetry(config, absPath, recursive, waitTimeout * 2);
                        return;
                    }
                }
                throw;
            }
        }

        private void MoveFileWithRetry(IUserConfig config, string srcAbsPath, string destAbsPath, int waitTimeout)
        {
            try
            {
                try
                {
                    // The overwrite flag lets an existing destination file be replaced in place.
                    System.IO.File.Move(srcAbsPath, destAbsPath, true);
                }
                catch (Exception ex)
                {
                    ex.TryHandleFileWriteException(destAbsPath, () => { System.IO.File.Move(srcAbsPath, destAbsPath, true); });
                }
            }
            catch (Exception ex)
            {
                if ((ex is UnauthorizedAccessException) || ex.IsWindowsIOErrorCode(0x80070005))
                { // HRESULT 0x80070005 Access denied
                    if (waitTimeout <= MaxWaitTimeout)
                    {
                        Thread.Sleep(waitTimeout);
                        this.MoveFileWithRetry(config, srcAbsPath, destAbsPath, waitTimeout * 2);
                        return;
                    }
                }
                throw;
            }
        }

        private void MoveFolderWithRetry(IUserConfig config, string srcAbsPath, string destAbsPath, int waitTimeout)
        {
            try
            {
                try
                {
                    // MoveFolderSafe also waits until the source is gone and the destination
                    // exists. If it throws, an existing destination folder may be moved aside and
                    // the move repeated.
                    srcAbsPath.MoveFolderSafe(destAbsPath);                    
                }
                catch (Exception ex)
                {
                    ex.TryHandleFolderWriteException(destAbsPath, () => { Directory.Move(srcAbsPath, destAbsPath); });
                }
            }
            catch (Exception ex)
            {
                if ((ex is UnauthorizedAccessException) || ex.IsWindowsIOErrorCode(0x80070005))
                { // HRESULT 0x80070005 Access denied
                    if (waitTimeout <= MaxWaitTimeout)
                    {
                        Thread.Sleep(waitTimeout);
                        this.MoveFolderWithRetry(config, srcAbsPath, destAbsPath, waitTimeout * 2);
                        return;
                    }
                }
                throw;
            }
        }

        private void DeleteFolderRecursive(IUserConfig config, string absPath)
        {
            foreach (string fileName in this.GetFiles(config, absPath, true))
            {
                string file = this.CombinePath(absPath, fileName);

                // Setting Normal clears ReadOnly and Hidden, so the following delete does not hit
                // access denied because of file flags.
                System.IO.File.SetAttributes(file, FileAttributes.Normal);
                this.DeleteFile(config, file);
            }

            foreach (string folderName in this.GetSubfolders(config, absPath))
            {
                string folder = this.CombinePath(absPath, folderName);

                // Subfolders are emptied depth-first before their parent is removed.
                this.DeleteFolderRecursive(config, folder);
            }

            // Non-recursive, because files and subfolders have already been removed by this point.
            this.DeleteFolderWithRetry(config, absPath, false, 50);
        }

        private async Task<FileStream> WaitOpenExclusive(string filePath, int waitTimeout)
        {
            // A zero timeout means a single attempt; any failure reaches the caller unchanged.
            if (waitTimeout == 0)
            {
                try
                {
                    return System.IO.File.Open(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            else
            {
                // Any timeout below 0 leaves cts null, which makes the loop poll until the open
                // succeeds.
                var cts = (waitTimeout > -1) ? new CancellationTokenSource() : null;
                cts?.CancelAfter(waitTimeout);

                return await Task.Run(() =>
                {
                    while (cts == null || !cts.Token.IsCancellationRequested)
                    {
                        try
                        {
                            // FileShare.None makes the open fail while any other handle is open,
                            // including one held by another AccessFileExclusive call.
                            return System.IO.File.Open(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                        }
                        catch (IOException)
                        {
                            // Sharing and access errors are treated as "still locked" and retried
                            // every 20 ms on a thread-pool thread.
                            Thread.Sleep(20);
                        }
                        catch (UnauthorizedAccessException)
                        {
                            Thread.Sleep(20);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }

                    // Reached only after the timeout cancelled the token.
                    return null;
                }).ConfigureAwait(false);
            }
        }
    }
}
