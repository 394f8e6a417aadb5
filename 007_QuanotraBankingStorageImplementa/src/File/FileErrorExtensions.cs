/*
 * Turns a failed file or folder write or delete into one extra attempt when the exception matches
 * one of the listed Windows HResults, and rethrows the original exception otherwise. Each public
 * Try…Exception method receives the caught exception, the target path and a closure that repeats
 * the failed call, then chooses one or two private recoveries. One recovery moves an existing
 * target aside, reruns the action, and then deletes or restores the backup. The other clears
 * Hidden and ReadOnly on the file before rerunning. The recoveries report any failure as false
 * rather than throwing, so only the public methods rethrow.
 */
namespace Quanotra.Banking.Storage.Implementation.File
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Quanotra.Banking.Base.Extensions;
    using Quanotra.Banking.Storage.File;
    using System.IO;

    internal static class FileErrorExtensions
    {
        /// <summary>
        /// These values are compared with Exception.HResult. The first, second and fourth select
        /// the move-aside recovery, and the third selects the attribute-clearing recovery.
        /// </summary>
        private static int InvalidFunctionWindowsHResult = unchecked((int) 0x80070001);
        private static int NotSupportedWindowsHResult = unchecked((int) 0x80070032);
        private static int AccessDeniedWindowsHResult = unchecked((int) 0x80070005);
        private static int AlreadyExistsWindowsHResult = unchecked((int) 0x800700B7);

        /// <summary>
        /// Lazily strips exactly one trailing null character from each entry. For example,
        /// "a.txt\0" becomes "a.txt" and "a\0\0" becomes "a\0", while entries without one pass
        /// through unchanged. A null entry throws when the sequence is enumerated.
        /// </summary>
        public static IEnumerable<string> FixEntries(this IEnumerable<string> entries)
        {
            return entries.Select((entry) =>
            {
                return (entry.EndsWith('\0'))
                    ? string.Join("", entry.SkipLast(1))
                    : entry;
            });
        }

        /// <summary>
        /// The move-aside recovery is tried first. If it declines, or its retry fails, the
        /// attribute recovery gets the same original exception and may run the action again. If
        /// both decline, the first exception is rethrown.
        /// </summary>
        public static void TryHandleFileWriteException(this Exception ex, string filePath, Action actionToRetry)
        {
            if (!ex.TryHandleUnauthorizedFileOverwriteException(filePath, actionToRetry))
            {
                if (!ex.TryHandleUnauthorizedOperationToFlaggedFileException(filePath, actionToRetry))
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Folders get only the move-aside recovery; no attribute handling is attempted.
        /// </summary>
        public static void TryHandleFolderWriteException(this Exception ex, string folderPath, Action actionToRetry)
        {
            if (!ex.TryHandleUnauthorizedFolderOverwriteException(folderPath, actionToRetry))
            {
                throw ex;
            }
        }

        /// <summary>
        /// Deletes use only the attribute recovery, so an IOException with another HResult is
        /// rethrown at once.
        /// </summary>
        public static void TryHandleFileDeleteException(this Exception ex, string filePath, Action actionToRetry)
        {
            if (!ex.TryHandleUnauthorizedOperationToFlaggedFileException(filePath, actionToRetry))
            {
                throw ex;
            }
        }

        /// <summary>
        /// For the three listed IOException HResults, the existing target is moved aside and the
        /// action is run once more; it is deleted only after the retry succeeded, else put back.
        /// Any failure during that recovery, including from the retried action, yields false so
        /// the caller rethrows the first exception.
        /// </summary>
        private static bool TryHandleUnauthorizedFileOverwriteException(this Exception ex, string filePath, Action actionToRetry)
        {
            try
            {
                if (ex is IOException)
                {
                    if (ex.HResult.Equals(InvalidFunctionWindowsHResult)
                        || ex.HResult.Equals(NotSupportedWindowsHResult)
                        || ex.HResult.Equals(AlreadyExistsWindowsHResult))
                    {
                        // The target is moved aside only if it exists, so a missing file goes
                        // straight to the retry.
                        string backupPath = null;
                        if (System.IO.File.Exists(filePath))
                        {
                            // The backup stays beside the target. For example, "data.db" is moved
                            // to "data.db." followed by a random 8.3-style name.
                            backupPath = filePath + "." + Path.GetRandomFileName();
                            System.IO.File.Move(filePath, backupPath);
                        }

                        try
                        {
                            actionToRetry();
                        }
                        catch (Exception)
                        {
                            if (backupPath != null)
                            {
                                // A partial file left by the failed retry is removed first,
                                // because File.Move without overwrite cannot put the backup back
                                // onto an existing path.
                                if (System.IO.File.Exists(filePath))
                                {
                                    filePath.DeleteFileSafe();
                                }
                                System.IO.File.Move(backupPath, filePath);
                            }
                            return false;
                        }

                        if (backupPath != null)
                        {
                            // The backup is removed only after the retry succeeded, so a failed
                            // retry keeps the original content.
                            backupPath.DeleteFileSafe();
                        }
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same recovery as for files, but the existing destination folder is moved aside and is
        /// deleted recursively after the retry succeeded.
        /// </summary>
        private static bool TryHandleUnauthorizedFolderOverwriteException(this Exception ex, string folderPath, Action actionToRetry)
        {
            try
            {
                if (ex is IOException)
                {
                    if (ex.HResult.Equals(InvalidFunctionWindowsHResult)
                        || ex.HResult.Equals(NotSupportedWindowsHResult)
                        || ex.HResult.Equals(AlreadyExistsWindowsHResult))
                    {
                        string backupPath = null;
                        if (System.IO.Directory.Exists(folderPath))
                        {
                            // Trailing separators are trimmed so that "C:\x\" yields the sibling
                            // "C:\x.<random>" rather than a name inside the folder being moved.
                            backupPath = folderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + "." + Path.GetRandomFileName();
                            System.IO.Directory.Move(folderPath, backupPath);
                        }

                        try
                        {
                            actionToRetry();
                        }
                        catch (Exception)
                        {
                            if (backupPath != null)
                            {
                                // Same reason as for files: Directory.Move needs the destination
                                // to be gone before the backup can return.
                                if (System.IO.Directory.Exists(folderPath))
                                {
                                    folderPath.DeleteFolderSafe(true);
                                }
                                System.IO.Directory.Move(backupPath, folderPath);
                            }
                            return false;
                        }

                        if (backupPath != null)
                        {
                            backupPath.DeleteFolderSafe(true);
                        }
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Handles access denied on a file flagged Hidden or ReadOnly by clearing the flags and
        /// running the action once more. A file with neither flag yields false. If the retry
        /// throws, the flags stay cleared and false is returned.
        /// </summary>
        private static bool TryHandleUnauthorizedOperationToFlaggedFileException(this Exception ex, string filePath, Action actionToRetry)
        {
            try
            {
                if ((ex is UnauthorizedAccessException) || (ex is IOException))
                {
                    if (ex.HResult.Equals(AccessDeniedWindowsHResult))
                    {
                        FileInfo fileInfo = new FileInfo(filePath);

                        bool isHidden = fileInfo.Attributes.HasFlag(FileAttributes.Hidden);
                        bool isReadOnly = fileInfo.Attributes.HasFlag(FileAttributes.ReadOnly);

                        if(isHidden || isReadOnly)
                        {
                            if (isHidden)
                            {
                                fileInfo.Attributes &= ~FileAttributes.Hidden;
                            }
                            if (isReadOnly)
                            {
                                fileInfo.Attributes &= ~FileAttributes.ReadOnly;
                            }

                            actionToRetry();

                            // Only Hidden is set again, and only if the file still exists after
                            // the action; ReadOnly stays cleared.
                            if (isHidden && System.IO.File.Exists(filePath))
                            {
                                fileInfo.Attributes |= FileAttributes.Hidden;
                            }

                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
