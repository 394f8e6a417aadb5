/*
 * Decides whether an accounting file can be attached to a mandate's shared state, returning the
 * answer with an error code, the file's id and range and, in one case, the names of linked files.
 * VerifyAdd runs its checks in a fixed order and stops at the first failure, so later outputs stay
 * at their defaults: folderId stays empty until the id is read, and folderRange stays default
 * unless verifyRange is set.
 */
using Quanotra.Synchro.Exception;
using Quanotra.Synchro.Model;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;
using Obretec.Synchro.Model;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Quanotra.Synchro.Processors.Common
{
    public static class CommonVerify
    {
        public async static Task<(bool canAttach, string folderId, DateRange folderRange, ErrorCode error, IEnumerable<string> accountingFiles)> VerifyAdd
        (
            ProcessorType type,
            IEnumerable<MandateInfo> mandates,
            SharedInfo shared,
            MandateType mandateType,
            string cresusFilePath,
            IFileSystem fileSystem,
            bool verifyRange,
            bool verifyLinked,
            IEnumerable<EcxInfo> linkedCresus,
            bool mustBeUnique
        )
        {
            if (shared is null) throw new ArgumentNullException(nameof(shared));

            ErrorCode error = ErrorCode.None;
            bool canAttach = true;
            string folderId = "";
            var folderRange = new DateRange();
            var accountingFiles = new List<string>();

            // A missing file fails before anything else, with an empty folderId and a default
            // range.
            if (!File.Exists(cresusFilePath))
            {
                canAttach = false;
                error = ErrorCode.ComptaFileNotFound;
                return (canAttach, folderId, folderRange, error, accountingFiles);
            }

            // Gaia needs a companion file with the same name and a .crp extension, e.g. a path
            // ending in "book.dat" requires "book.crp" beside it.
            if (type == ProcessorType.Gaia && !File.Exists(Path.ChangeExtension(cresusFilePath, ".crp")))
            {
                canAttach = false;
                error = ErrorCode.Gaia1NotFound;
                return (canAttach, folderId, folderRange, error, accountingFiles);
            }

            var isNetwork = Quanotra.Utility.PathEx.IsRemotePath(cresusFilePath);
            // SME mandates reject files on a remote path; other mandate types accept them.
            if (mandateType == MandateType.SME && isNetwork)
            {
                canAttach = false;
                error = ErrorCode.ErrorOnNetworkVcf;
                return (canAttach, folderId, folderRange, error, accountingFiles);
            }

            folderId = await CresusFileReader.GetId(cresusFilePath, fileSystem).ConfigureAwait(false);

            // The id is compared ignoring case against the folders of every given mandate, not
            // only the shared state passed in.
            if (mandates.Select(m => m.Shared).SelectMany(s => s.Folders).Any(f => string.Equals(f.Id, folderId, StringComparison.OrdinalIgnoreCase)))
            {
                canAttach = false;
                error = ErrorCode.FolderAlreadyConnected;
                return (canAttach, folderId, folderRange, error, accountingFiles);
            }

            if (verifyRange)
            {
                folderRange = await CresusFileReader.GetRange(cresusFilePath, fileSystem).ConfigureAwait(false);

                bool overlap = false;
                // A Gaia file conflicts with overlapping Compta or Nmc folders; any other type
                // conflicts only with overlapping folders of its own type.
                if (type == ProcessorType.Gaia)
                {
                    overlap = shared.Folders.Where(f => DateRange.Overlap(f.DateRange, folderRange) && (f.ProcessorType == ProcessorType.Compta || f.ProcessorType == ProcessorType.Nmc)).Any();
                }
                else
                {
                    overlap = shared.Folders.Where(f => DateRange.Overlap(f.DateRange, folderRange) && f.ProcessorType == type).Any();
                }
                if (overlap)
                {
                    canAttach = false;
                    error = ErrorCode.AnotherFolderOverlap;
                    return (canAttach, folderId, folderRange, error, accountingFiles);
                }
            }

            // linkedCresus is enumerated only when verifyLinked is set; on failure the returned
            // list holds file names without directories.
            if (verifyLinked && linkedCresus.Any())
            {
                canAttach = false;
                error = ErrorCode.FilesAlreadyConnected;

                accountingFiles = linkedCresus
                                    .Select(lc => Path.GetFileName(lc.Path))
                                    .ToList();

                return (canAttach, folderId, folderRange, error, accountingFiles);
            }

            // With mustBeUnique, any existing folder of the same processor type blocks attaching,
            // whatever its range.
            if (mustBeUnique && shared.Folders.Where(f => f.ProcessorType == type).Any())
            {
                canAttach = false;
                error = ErrorCode.OnlyOneError;
                return (canAttach, folderId, folderRange, error, accountingFiles);
            }

            return (canAttach, folderId, folderRange, error, accountingFiles);
        }
    }
}
