/*
 * Manages flag files, each one a file named after the flag inside a given folder, through one
 * lazily created shared instance. Creating and checking a flag are single file-system calls.
 * Deletion retries with growing pauses when a wrapped locked-file error occurs on a data path
 * containing a specific name, and otherwise logs or throws as the caller chooses.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using System;
using System.IO;
using System.Threading;

namespace Quanotra.Banking.Infrastructure.Implementation
{
    internal class ServiceUtils
    {
        static ServiceUtils instance;
        /// <summary>
        /// MigrationService deletes this flag, and V3Migrator checks for it, in the Recovery
        /// folder.
        /// </summary>
        public const string WorkingFlag = "working";
        /// <summary>
        /// Upper bound, in seconds, for the retry pause. Retries stop once the doubled pause
        /// exceeds it.
        /// </summary>
        private const int MaxRetryTimeout = 8;

        public static ServiceUtils Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ServiceUtils();
                }
                return instance;
            }
        }

        private ServiceUtils()
        {
        }

        public void CreateFlag(IUserConfig config, string folder, string flag)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();

            var filePath = fileSystem.CombinePath(folder, flag);
            fileSystem.CreateFile(config, filePath);
        }

        public bool FlagExists(IUserConfig config, string folder, string flag)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();

            var filePath = fileSystem.CombinePath(folder, flag);
            return fileSystem.FileExists(config, filePath);
        }

        /// <summary>
        /// Deletes the flag file and, if it still exists afterwards, only logs. Retries apply when
        /// the error is a FileOperationException wrapping an IOException whose message contains "is
        /// being used by another process", on a data path whose lowercase form contains the checked
        /// name. Each retry sleeps retryTimeout seconds and then doubles it: 1, 2, 4 and 8 seconds,
        /// so at most five attempts and 15 seconds of blocking. The final failure is logged when
        /// throwError is false, or wrapped and thrown when it is true.
        /// </summary>
        public void DeleteFlag(IUserConfig config, string folder, string flag, bool throwError = false, int retryTimeout = 1)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();

            var filePath = fileSystem.CombinePath(folder, flag);
            try
            {
                fileSystem.DeleteFile(config, filePath);
                if (fileSystem.FileExists(config, filePath))
                {
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Flag {0} still not being deleted", flag);
                }
            }
            catch (Exception ex)
            {
                if (retryTimeout <= MaxRetryTimeout && ex is Storage.Exceptions.FileOperationException fileOpEx)
                {
                    var innerEx = fileOpEx.InnerException;
                    if (innerEx != null && innerEx is IOException && config.DataPath.ToLowerInvariant().Contains("dropbox"))
                    {
                        if (innerEx.Message.Contains("is being used by another process"))
                        {
                            Thread.Sleep(retryTimeout * 1000);
                            // Returning here stops this level from also logging or throwing. The
                            // recursive call handles the outcome, including the final failure.
                            Instance.DeleteFlag(config, folder, flag, throwError, retryTimeout * 2);
                            return;
                        }
                    }
                }

                if (throwError == false)
                {
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Cannot delete flag {0}", flag);
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, ex, 0);
                }
                else
                {
                    throw new Exception($"Cannot delete flag {flag}", ex);
                }
            }
        }
    }
}
