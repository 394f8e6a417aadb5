/*
 * Declares the file-system contract: creating, copying, moving and deleting files and folders for
 * a user config, listing folder contents, path string helpers, and well-known locations such as
 * the program, user-data and temporary paths. Members that act on disk take an IUserConfig, while
 * the pure path helpers do not.
 */
using Quanotra.Banking.Base.Config;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quanotra.Banking.Storage.File
{
  public interface IFileSystem
  {
    /// <summary>
    /// Returns a task yielding an IDisposable, so exclusive access is scoped by when the caller
    /// disposes it; waitTimeout defaults to -1.
    /// </summary>
    Task<IDisposable> AccessFileExclusive(IUserConfig config, string filePath, int waitTimeout = -1);
    void CreateFile(IUserConfig config, string filePath);
    void DeleteFile(IUserConfig config, string filePath);
    bool FileExists(IUserConfig config, string filePath);
    void CopyFile(IUserConfig config, string srcFilePath, string destFilePath);
    void MoveFile(IUserConfig config, string srcFilePath, string destFilePath);

    void CreateFolder(IUserConfig config, string folderPath);
    void DeleteFolder(IUserConfig config, string folderPath);
    bool FolderExists(IUserConfig config, string folderPath);
    void CopyFolder(IUserConfig config, string srcFolderPath, string destFolderPath);
    void MoveFolder(IUserConfig config, string srcFolderPath, string destFolderPath);

    IEnumerable<string> GetSubfolders(IUserConfig config, string folderPath);
    IEnumerable<string> GetFiles(IUserConfig config, string folderPath, bool extension = true);

    string GetProgramFolderPath();

    bool IsAbsolute(string path);
    /// <summary>
    /// Sensitivity defaults to Unknown when the caller does not state it.
    /// </summary>
    bool IsPathEqual(string originalPath, string checkPath, CaseSensitivity sensitivity = CaseSensitivity.Unknown);
    string GetRealPath(IUserConfig config, string path);
    bool IsFileSystemCaseSensitive(string path);
    /// <summary>
    /// Both casing methods return a sequence of paths rather than a single path.
    /// </summary>
    IEnumerable<string> GetActualFolderCasingPaths(string absFolderPath);
    IEnumerable<string> GetActualFileCasingPaths(string absFilePath);
    string CombinePath(params string[] paths);
    string NormalizePathSeparators(string path);
    string GetDirectoryName(string path);
    string GetExtension(string path);
    string GetFileName(string path);
    string GetFileNameWithoutExtension(string path);
    string ChangeExtension(string path, string ext);

    string GetCommonDataPath();
    string GetUserProfilePath();
    string GetUserDataPath();
    string GetTemporaryFile(string? prefix = null);
    string GetTemporaryFolder(string? prefix = null);
    string GetRelativePath(string mainPath, string relativePath);
  }
}
