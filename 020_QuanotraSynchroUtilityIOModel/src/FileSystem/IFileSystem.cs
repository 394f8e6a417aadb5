/*
 * Abstracts file and directory operations so callers can work against any file system
 * implementation, reading through IFileReader, writing through IFileWriter and moving metadata as
 * FileMetaInfo.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Quanotra.Synchro.Utility.IO.Model.FileSystem
{
    public interface IFileSystem
    {
        // Create a IFileReader instance.
        //
        IFileReader CreateReader(string path);

        // Create a IFileWriter instance.
        //
        IFileWriter CreateWriter(string path);

        Task ExecuteCopyFile(string sourcePath, string destinationPath, bool overwrite);

        bool FileExists(string path);

        bool IsFileLocked(string filePath, FileAccess access = FileAccess.ReadWrite);

        /// <summary>
        /// GetFileMeta and SetFileMeta exchange the same FileMetaInfo shape, so metadata read from
        /// one path can be applied to another.
        /// </summary>
        FileMetaInfo GetFileMeta(string path);

        void SetFileMeta(string path, FileMetaInfo meta);

        /// <summary>
        /// Returns an array through a Task, whereas GetFiles returns an IEnumerable and adds a
        /// SearchOption defaulting to the top directory only.
        /// </summary>
        Task<string[]> GetDirectoryFiles(string path, string pattern = "*");

        IEnumerable<string> GetFiles(string path, string pattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly);

        IEnumerable<string> GetDirectories(string path);

        string GetFullPath(string path);

        void CreateDirectory(string directoryPath);

        void CreateFile(string filePath);

        void DeleteDirectory(string directoryPath);

        void DeleteFile(string filePath);

        string GetLocalAppDataPath();

        string GetAppDataPath();
    }
}
