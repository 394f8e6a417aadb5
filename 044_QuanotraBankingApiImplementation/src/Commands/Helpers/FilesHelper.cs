/*
 * Filters and reports downloaded files, and writes files to disk with fallback folders, sending
 * each outcome as a warning code to the caller. A relative target folder is resolved against the
 * directory of the configured file path, or the data path when no file path is set. When writing
 * to the target fails, the caller's fallback folders are tried in order and then a fixed folder
 * under the user profile. GetAbsoluteDefaultPath uses the same base-folder rule for a relative
 * path.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Base.Extensions;
using System.Linq;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Storage.File;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal class FilesHelper
    {
        private static FilesHelper instance;

        public static FilesHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FilesHelper();
                }
                return instance;
            }
        }

        private FilesHelper()
        {
        }
        
        /// <summary>
        /// Sends one FileIgnored warning per distinct file name as grouped by DistinctifyBy, with
        /// the text "&lt;ErrorCode&gt;-&lt;FileName&gt;"; the list is built before any warning is
        /// sent.
        /// </summary>
        public void DispatchIgnoredFiles(Action<WarningCode, string> dispatchWarning, IEnumerable<IParsingFileError> ignoredFiles)
        {
            foreach (var file in ignoredFiles.DistinctifyBy(file => file.FileName).ToList())
            {
                dispatchWarning.Invoke(WarningCode.FileIgnored, file.ErrorCode + "-" + file.FileName);
            }
        }
        
        /// <summary>
        /// Lazy: unsupported-file warnings are sent only as the result is enumerated, and again on
        /// each enumeration, so callers should enumerate it once.
        /// </summary>
        public IEnumerable<IFile> FilterFilesAndDispatchUnsupported(IEnumerable<IFile> files, Action<WarningCode, string> dispatchWarning)
        {
            foreach (var file in files)
            {
                if (file.IsSupported())
                {
                    yield return file;
                }
                else
                {
                    dispatchWarning.Invoke(WarningCode.FileIgnored, ParsingError.Unsupported + "-" + file.FileName);
                }
            }
        }
        
        public void SaveFilesOnDisk(ProcessingContext context, IEnumerable<IFile> files, string parentFolder, params string[] fallbackFolders)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            var fileWriter = InterfaceProvider.Provide<IFileWriter>();
            
            var normSaveFolder = NormalizeSeparators(parentFolder);
            
            var defaultSaveFolder = !string.IsNullOrWhiteSpace(context.Config.FilePath)
                ? fileSystem.GetDirectoryName(context.Config.FilePath)
                : context.Config.DataPath;
            
            // Example: a relative "Exports" with a configured file path is combined with that
            // file's directory; an absolute folder is used as given.
            var absoluteSaveFolder = fileSystem.IsAbsolute(normSaveFolder)
                ? normSaveFolder
                : fileSystem.CombinePath(defaultSaveFolder, normSaveFolder); 
            
            // Each file is handled on its own, so one failed write does not stop the others.
            foreach (var file in files)
            {
                try
                {
                    // Folder creation sits inside the try, so a failure to create the folder also
                    // leads to the fallbacks.
                    fileSystem.CreateFolder(context.Config, absoluteSaveFolder);
                    var path = fileSystem.CombinePath(absoluteSaveFolder, file.FileName);
                    fileWriter.Write(context.Config, path, file.Content);
                    context.DispatchWarning(WarningCode.FileSaved, path);
                }
                catch (Exception ex)
                {
                    context.Logger.WriteLine(context.Config, "Could not save file {0} at {1}", file.FileName, absoluteSaveFolder);
                    context.Logger.WriteLine(context.Config, ex);
                    var isFallbackSaveSuccess = false;
                    // The fallback list is resolved the same way as the target folder and ends
                    // with the user-profile folder, so that folder is always the last one tried.
                    // The list is rebuilt for each file that fails.
                    var fallbackAbsoluteSaveFolders = fallbackFolders.Select(fallbackFolder =>
                    {
                        var normalizedFallback = NormalizeSeparators(fallbackFolder);
                        return fileSystem.IsAbsolute(normalizedFallback)
                            ? normalizedFallback
                            : fileSystem.CombinePath(defaultSaveFolder, normalizedFallback);
                    }).Concat(new [] { GetFallbackSavePath() }).ToList();
                    
                    // The first fallback that works wins and sends FileSavedFallbackPath with its
                    // full path; failures are logged and the next folder is tried.
                    foreach (var fallbackAbsoluteSaveFolder in fallbackAbsoluteSaveFolders)
                    {
                        try
                        {
                            fileSystem.CreateFolder(context.Config, fallbackAbsoluteSaveFolder);
                            var path = fileSystem.CombinePath(fallbackAbsoluteSaveFolder, file.FileName);
                            fileWriter.Write(context.Config, path, file.Content);
                            context.DispatchWarning(WarningCode.FileSavedFallbackPath, path);
                            isFallbackSaveSuccess = true;
                            break;
                        }
                        catch (Exception fallbackEx)
                        {
                            context.Logger.WriteLine(context.Config, "Could not save file {0} at {1}", file.FileName, fallbackAbsoluteSaveFolder);
                            context.Logger.WriteLine(context.Config, fallbackEx);
                        }
                    }
                    if (!isFallbackSaveSuccess)
                    {
                        // When every folder fails, only the file name is reported, since no path
                        // was written.
                        context.DispatchWarning(WarningCode.FileUnsaved, file.FileName);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike SaveFilesOnDisk, the path is neither normalized nor checked for being absolute
        /// before it is combined with the base folder.
        /// </summary>
        public string GetAbsoluteDefaultPath(IUserConfig config, string relativeDefaultPath)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            var defaultSaveFolder = !string.IsNullOrWhiteSpace(config.FilePath)
                ? fileSystem.GetDirectoryName(config.FilePath)
                : config.DataPath;
            return fileSystem.CombinePath(defaultSaveFolder, relativeDefaultPath);
        }

        /// <summary>
        /// The last-resort folder: a fixed subfolder of the user profile path.
        /// </summary>
        private string GetFallbackSavePath()
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            return fileSystem.CombinePath(fileSystem.GetUserProfilePath(), "Cresus Banking");
        }
        
        private string NormalizeSeparators(string path)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            // A null path passes through as null rather than going to the file system.
            return path == null ? null : fileSystem.NormalizePathSeparators(path);
        }
    }
}
