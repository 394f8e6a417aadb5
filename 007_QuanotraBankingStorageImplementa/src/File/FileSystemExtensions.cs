using System.IO;
using System.Threading;

namespace Quanotra.Banking.Storage.Implementation.File
{
    internal static class FileSystemExtensions
    {
        /// <summary>
        /// The polling runs 50, 100, ..., 3200 ms, which is seven checks and about 6.35 s at most.
        /// </summary>
        private const int MaxWaitDeleteTimeout = 50 * 2 * 2 * 2 * 2 * 2 * 2;

        /// <summary>
        /// Returns false if the file still exists after all checks. This is not an exception, and
        /// callers here ignore the result.
        /// </summary>
        public static bool DeleteFileSafe(this string absPath)
        {
            /*
                Sometimes just deleting a file (or a folder) is not successful, as the call succeeds while the file is
                still present. This is probably because another process has the file opened, like a Virus Scanner, an
                Indexer or other to name a few.
                That's why a retry attempt is done in case the file was not deleted: while the file is still present,
                the deletion attempt will be repeated with an increasing time lag, until the file no longer exists or
                the time exceeds the maximum blocking time allowed for normal user interactions.
            */

            System.IO.File.Delete(absPath);

            if (System.IO.File.Exists(absPath))
            {
                for (int timeWaited = 50; timeWaited <= MaxWaitDeleteTimeout; timeWaited *= 2)
                {
                    Thread.Sleep(timeWaited);
                    if (!System.IO.File.Exists(absPath))
                    {
                        return true;
                    }
                }
                return false;
            }

            return true;
        }

        public static bool CopyFileSafe(this string srcAbsPath, string destAbsPath)
        {
            /*
                Sometimes just copying a file is not immediately visible, as the call succeeds while the file is
                not yet present on the destination path.
                That's why, while the copied file is not present, its existence is checked again with an increasing
                time lag, until the file exists or the time exceeds the maximum blocking time allowed for normal
                user interactions.
            */

            System.IO.File.Copy(srcAbsPath, destAbsPath, true);

            // Returns true once the destination is visible. Exceptions from File.Copy propagate.
            if (!System.IO.File.Exists(destAbsPath))
            {
                for (int timeWaited = 50; timeWaited <= MaxWaitDeleteTimeout; timeWaited *= 2)
                {
                    Thread.Sleep(timeWaited);
                    if (System.IO.File.Exists(destAbsPath))
                    {
                        return true;
                    }
                }
                return false;
            }

            return true;
        }

        public static bool DeleteFolderSafe(this string absPath, bool recursive)
        {
            /*
                Sometimes just deleting a file (or a folder) is not successful, as the call succeeds while the folder is
                still present. This is probably because another process has the folder opened, like a Virus Scanner, an
                Indexer or other to name a few.
                That's why a retry attempt is done in case the folder was not deleted: while the folder is still present,
                the deletion attempt will be repeated with an increasing time lag, until the folder no longer exists or
                the time exceeds the maximum blocking time allowed for normal user interactions.
            */

            Directory.Delete(absPath, recursive);

            if (Directory.Exists(absPath))
            {
                for (int timeWaited = 50; timeWaited <= MaxWaitDeleteTimeout; timeWaited *= 2)
                {
                    Thread.Sleep(timeWaited);
                    if (!Directory.Exists(absPath))
                    {
                        return true;
                    }
                }
                return false;
            }

            return true;
        }

        public static bool MoveFolderSafe(this string srcAbsPath, string destAbsPath)
        {
            /*
                Sometimes just moving a folder is not successful, as the call succeeds while the folder is
                still present on the source path and not present on the destination path.
                This is probably because another process has the folder opened, like a Virus Scanner, an
                Indexer or other to name a few.
                That's why a retry attempt is done in case the folder was not moved: while the folder is still present,
                the movement attempt will be repeated with an increasing time lag, until the folder no longer exists
                on the source path and it does exists on the destination path, or
                the time exceeds the maximum blocking time allowed for normal user interactions.
            */

            Directory.Move(srcAbsPath, destAbsPath);

            // Success needs both conditions: the source is gone and the destination exists.
            // Otherwise it waits and checks again, but Move is not called again.
            if (Directory.Exists(srcAbsPath) || !Directory.Exists(destAbsPath))
            {
                for (int timeWaited = 50; timeWaited <= MaxWaitDeleteTimeout; timeWaited *= 2)
                {
                    Thread.Sleep(timeWaited);
                    if (!Directory.Exists(srcAbsPath) && Directory.Exists(destAbsPath))
                    {
                        return true;
                    }
                }
                return false;
            }

            return true;
        }
    }
}
