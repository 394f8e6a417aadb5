/*
 * Keeps the exchange file that sits beside each data file up to date; the exchange file lists the
 * other files linked to that data file. Each public method takes a named system mutex, waiting at
 * most 4000 ms, and throws SyncException with ErrorCode.TimeOut if it cannot get it. Each one
 * reads the current entries through ReadExchange with enterMutex false, changes the list, and
 * passes it to WriteExchange. The data file's extension chooses the reader and the generator: .cre
 * and .nmc share one format, .fac and .salx each have their own, and .crb and .crx have no
 * exchange file, so they are skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quanotra.Synchro.EntriesAccountFile;
using Quanotra.Synchro.Exception;
using Quanotra.Synchro.Exchange;
using Quanotra.Synchro.Model;
using Quanotra.Synchro.Utility.IO.Model;
using Quanotra.Synchro.Utility.IO.Manager;
using Obretec.Synchro.Model;

namespace Quanotra.Synchro.ExchangeFile
{
    public class ExchangeFile_API
    {
        /// <summary>
        /// This file system is passed to every reader and generator, so all exchange-file I/O goes
        /// through it.
        /// </summary>
        readonly private Quanotra.Synchro.Utility.IO.Model.FileSystem.IFileSystem FileSystem;
        /// <summary>
        /// The mutex is named, so every process that opens a mutex with the same name shares it.
        /// Updates from other processes are serialized along with those from this process's
        /// threads.
        /// </summary>
        private readonly System.Threading.Mutex syncMutex;


        /// <summary>
        /// The field initializer runs before the constructor body, so this name is set before the
        /// mutex is created.
        /// </summary>
        string mutexName = "QuanotraCresusSynchroMutex";



        public ExchangeFile_API(
            Quanotra.Synchro.Utility.IO.Model.FileSystem.IFileSystem fileSystem)
        {
            this.FileSystem = fileSystem;
            // initiallyOwned is false, so the constructor does not take the lock; each method
            // takes it only for the length of its own work.
            this.syncMutex = new System.Threading.Mutex(false, this.mutexName);
        }


        /// <summary>
        /// Moves entries whose path contains .crsync to the folder with the same date range and
        /// keeps all other entries unchanged. A .crsync entry with no matching folder is dropped
        /// from the rewritten file.
        /// </summary>
        public void CreateOrUpdateExchangesForDetachedFolder(
            string cresusFilePath, 
            DateRange dateRange, 
            long cresusUnique,
            string cresusFileLine, 
            IEnumerable<FolderInfo> currentFolders)
        {
            var hasMutex = false;
            try
            {
                // A null path returns before the lock is taken or any file is touched.
                if (cresusFilePath == null)
                    return;

                var extension = Path.GetExtension(cresusFilePath);
                // Files of these types have no exchange file, so the method returns before
                // locking. This check ignores case, but the extension switches further down do
                // not.
                if (string.Equals(extension, ".crb", System.StringComparison.OrdinalIgnoreCase)
                    || string.Equals(extension, ".crx", System.StringComparison.OrdinalIgnoreCase))
                    return;

                // If the wait times out, hasMutex stays false, so the finally block does not
                // release a mutex this thread does not own.
                hasMutex = this.syncMutex.WaitOne(4000);
                if (!hasMutex)
                    throw new SyncException(string.Empty, ErrorCode.TimeOut, cresusFilePath);


                // false because the lock is already held here.
                var currentEcxInfos = this.ReadExchange(cresusFilePath, false);
                var folder = Path.GetDirectoryName(cresusFilePath);
                var newEcxInfos = new List<EcxInfo>();
                foreach (var ecx in currentEcxInfos)
                {
                    if (ecx.Path.Contains(".crsync"))
                    {
                        // If several folders share the entry's range, only the first one is used.
                        var folderInfo = currentFolders
                            .Where(c => c.DateRange.Equals(ecx.Range))
                            .FirstOrDefault();

                        if(folderInfo != null)
                        {
                            var relativePath = Path.GetRelativePath(folder, folderInfo.Path);
                            // GetRelativePath returns "." when the folder is the data file's own
                            // directory. Emptying it makes Combine return just FullName. For
                            // example, data in C:\d and a folder at C:\d\sub gives "sub\" +
                            // FullName.
                            if (relativePath == ".")
                                relativePath = string.Empty;

                            var newEcxPath = Path.Combine(relativePath, folderInfo.FullName);
                            var newEcxInfo = ecx.UpdatePath(newEcxPath);
                            newEcxInfos.Add(newEcxInfo);
                        }
                    }
                    else
                    {
                        newEcxInfos.Add(ecx);
                    }
                }

                // The file is rewritten even when no entry changed, using the range, unique and
                // line given by the caller.
                this.WriteExchange(newEcxInfos, cresusFilePath, dateRange, cresusUnique, cresusFileLine);

            }
            finally
            {
                if (hasMutex)
                    this.syncMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// For each active folder of the given machine, this rebuilds the linked entries, writes
        /// that folder's exchange file, and adds the entries to the list it returns for all
        /// folders.
        /// </summary>
        public IEnumerable<EcxInfo> CreateOrUpdateExchanges(
            SharedInfo shared,
            Guid machineId,
            bool removed,
            IEnumerable<FolderInfo> detachedOthersfolders,
            IEnumerable<FolderInfo> detachedCurrentFolders,
            EntriesAccountFile_API entriesAccount)
        {
            var hasMutex = false;
            try
            {
                // The null check runs before the lock is requested, so it throws without waiting.
                if (shared == null)
                    throw new ArgumentNullException(nameof(shared));

                hasMutex = this.syncMutex.WaitOne(4000);
                if (!hasMutex)
                    throw new SyncException(string.Empty, ErrorCode.TimeOut, string.Empty);


                var linkedInfos = new List<EcxInfo>();
                // An empty share returns an empty list and writes nothing; the finally block still
                // releases the lock.
                if (shared.Equals(SharedInfo.Empty))
                    return linkedInfos;

                // If the machine is not in the share, there are no folders to process and an empty
                // list comes back.
                var currentMachine = shared.Machines.Where(m => m.MachineId == machineId).FirstOrDefault();
                var currentFolders = new List<FolderInfo>();
                if (currentMachine != null)
                    currentFolders = currentMachine.Folders.ToList();


                foreach (var linkedFolder in currentFolders)
                {

                    // Obsolete, permanent and archived folders get no exchange file and add
                    // nothing to the result.
                    if (linkedFolder.ProcessorType == ProcessorType.Obsolete
                    || linkedFolder.ProcessorType == ProcessorType.Permanent
                    || linkedFolder.Archived)
                        continue;

                    var cresusFilePath = Path.Combine(linkedFolder.Path, linkedFolder.FullName);


                    // The empty list is replaced at once by the read; the braces around the read
                    // only open a block.
                    IEnumerable<EcxInfo> currentEcxInfos = new List<EcxInfo>();
                    {
                        currentEcxInfos = this.ReadExchange(cresusFilePath, false);
                    }
                    // For folder types outside the two branches below, this stays empty, so only
                    // the detached folders contribute entries.
                    IEnumerable<EcxInfo> otherInfos = new List<EcxInfo>();
                    // Compta and Nmc files link to every folder of another type, and SalaireXml and
                    // CreditXml files link to Compta and Nmc folders. When removed is set, the partners come from this machine's
                    // folders only, not the whole share.
                    if (linkedFolder.ProcessorType == ProcessorType.Compta
                        || linkedFolder.ProcessorType == ProcessorType.Nmc)
                    {
                        var vostroFolders = shared.Folders.Where(f => f.ProcessorType != ProcessorType.Compta && !(f.ProcessorType == ProcessorType.Nmc));
                        if(removed)
                            vostroFolders = currentFolders.Where(f => f.ProcessorType != ProcessorType.Compta && !(f.ProcessorType == ProcessorType.Nmc));
                        otherInfos = EcxManager.FoldersToEcxInfos(vostroFolders, linkedFolder, removed, currentEcxInfos);
                    }
                    else if (linkedFolder.ProcessorType == ProcessorType.SalaireXml
                        || linkedFolder.ProcessorType == ProcessorType.CreditXml)
                    {
                        var loroFolders = shared.Folders.Where(f => f.ProcessorType == ProcessorType.Compta || f.ProcessorType == ProcessorType.Nmc);
                        if (removed)
                            loroFolders = currentFolders.Where(f => f.ProcessorType == ProcessorType.Compta || f.ProcessorType == ProcessorType.Nmc);
                        otherInfos = EcxManager.FoldersToEcxInfos(loroFolders, linkedFolder, removed, currentEcxInfos);
                    }

                    // The detached folders are mapped for every processed folder type; the current
                    // entries are passed in as well.
                    var detachedOtherInfos = EcxManager.FoldersToEcxInfos(detachedOthersfolders, linkedFolder, removed, currentEcxInfos);
                    var detachedCurrentInfos = EcxManager.FoldersToEcxInfos(detachedCurrentFolders, linkedFolder, removed, currentEcxInfos);


                    // When removed is set, the existing entries are left out of the merge, so the
                    // result comes only from the newly mapped lists.
                    var mergedCurrentInfos = removed ? new List<EcxInfo>() : currentEcxInfos;
                    var newEcxInfos = EcxManager.MergeEcx(mergedCurrentInfos, otherInfos, detachedOtherInfos, detachedCurrentInfos);


                    linkedInfos.AddRange(newEcxInfos);

                    // The unique and line come from the last element of this result; with none,
                    // unique is 0 and fileLine is null.
                    var lastEntryEcx = entriesAccount.GetInfosForExchange(cresusFilePath);
                    var unique = 0L;
                    string? fileLine = null;
                    if(lastEntryEcx.Any())
                    {
                        unique = lastEntryEcx.Last().Value.Unique;
                        fileLine = lastEntryEcx.Last().Value.FileLine;
                    }
                    // The folder's own DateRange is written, not a range given by the caller.
                    this.WriteExchange(newEcxInfos, cresusFilePath, linkedFolder.DateRange, unique, fileLine);

                }



                return linkedInfos;
            }
            finally
            {
                if (hasMutex)
                    this.syncMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Drops every entry whose main file resolves to filePathToRemove. If none match, the file
        /// is rewritten with the same entries.
        /// </summary>
        public void RemovePathFromExchanges(
            string cresusPath,
            string filePathToRemove,
            DateRange dateRange, 
            long cresusUnique,
            string cresusFileLine)
        {
            var hasMutex = false;
            try
            {
                hasMutex = this.syncMutex.WaitOne(4000);
                if (!hasMutex)
                    throw new SyncException(string.Empty, ErrorCode.TimeOut, cresusPath);


                var ecxInfos = this.ReadExchange(cresusPath, false);
                var newInfos = new List<EcxInfo>();
                foreach (var info in ecxInfos)
                {
                    // The main file is combined with the data file's directory and made absolute,
                    // so relative entries can be compared with an absolute path; PathComparer
                    // decides whether they are equal.
                    var main = FileInfoManager.ExtractMainFile(info.Path);
                    if (!PathComparer.Equals(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(cresusPath), main)), filePathToRemove))
                    { 
                        newInfos.Add(info); 
                    }
                }
                this.WriteExchange(newInfos, cresusPath, dateRange, cresusUnique, cresusFileLine);
            }
            finally
            {
                if (hasMutex)
                    this.syncMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Entries whose main file resolves to oldFilePath get a path built from newFilePath, and
        /// all other entries are kept as they are.
        /// </summary>
        public void UpdatePathFromExchanges(
            string cresusPath,
            string oldFilePath,
            string newFilePath,
            DateRange dateRange, 
            long cresusUnique,
            string cresusFileLine)
        {
            var hasMutex = false;
            try
            {
                hasMutex = this.syncMutex.WaitOne(4000);
                if (!hasMutex)
                    throw new SyncException(string.Empty, ErrorCode.TimeOut, cresusPath);


                var ecxInfos = this.ReadExchange(cresusPath, false);
                var newInfos = new List<EcxInfo>();
                foreach (var info in ecxInfos)
                {
                    var main = FileInfoManager.ExtractMainFile(info.Path);
                    if (!PathComparer.Equals(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(cresusPath), main)), oldFilePath))
                    {
                        newInfos.Add(info);
                        continue;
                    }

                    // This throws for an unsupported extension; the exception leaves before
                    // anything is written, and the finally block releases the lock.
                    var updatedExchangePath = this.UpdateExchangePath(info.Path, newFilePath);

                    var updatedInfo = info.UpdatePath(updatedExchangePath);
                    newInfos.Add(updatedInfo);
                }
                this.WriteExchange(newInfos, cresusPath, dateRange, cresusUnique, cresusFileLine);
            }
            finally
            {
                if (hasMutex)
                    this.syncMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Builds a new entry path for a renamed main file; which form it takes depends on the new
        /// file's extension.
        /// </summary>
        private string UpdateExchangePath(string oldExchangePath, string newMainCresusPath)
        {
            var newExtension = Path.GetExtension(newMainCresusPath);

            switch (newExtension)
            {
                // For these types the entry path is simply the new main path.
                case ".cre":
                case ".nmc":

                    return newMainCresusPath;

                // These types fall through to the rename logic below, which keeps the range
                // suffix.
                case ".fac":
                case ".salx":
                case ".crb":
                case ".crx":
                    break;
                default:

                    // Any other extension ends up here, including uppercase forms, because the
                    // switch compares case-sensitively.
                    throw new System.Exception(string.Concat("Extension ",newExtension," can't have an updatedExchangePath"));
            }






            var exchangeFilename = Path.GetFileName(oldExchangePath);
            var newFilenameWithoutExtension = Path.GetFileNameWithoutExtension(newMainCresusPath);

            var folder = Path.GetDirectoryName(newMainCresusPath);

            // The greedy ".* " consumes up to the last space that is followed by "(dd-dd-dddd ~
            // dd-dd-dddd)". Group 1 is that range and everything after it. So "Old (range) x.ecs"
            // with new main "C:\n\New.salx" becomes "C:\n\New (range) x.ecs".
            var regex = new System.Text.RegularExpressions.Regex(@".* ([(]\d\d-\d\d-\d\d\d\d ~ \d\d-\d\d-\d\d\d\d[)].*)");

            var match = regex.Match(exchangeFilename);
            var extendedName = "";
            // With no match, extendedName stays empty and the result is the new name followed by a
            // single space.
            if (match.Success && match.Groups.Count >= 2)
            {
                extendedName = match.Groups[1].Value;
            }

            return Path.Combine(folder,newFilenameWithoutExtension + " " + extendedName);
        }

        /// <summary>
        /// Chooses a generator from the data file's extension and blocks until it has finished
        /// writing.
        /// </summary>
        private void WriteExchange(
            IEnumerable<EcxInfo> linkedInfos, 
            string cresusFilePath,
            DateRange cresusRange, 
            long cresusUnique,
            string cresusFileLine)
        {
            var extension = Path.GetExtension(cresusFilePath);


            IGenerator? generator;

            switch (extension)
            {
                case ".cre":
                case ".nmc":
                    // The .cre/.nmc generator takes the range but not unique or line, .fac takes
                    // unique and line but not the range, and .salx takes all three.
                    generator = new EccGenerator(linkedInfos, cresusFilePath, cresusRange, this.FileSystem);
                    break;
                case ".fac":
                    generator = new EcfGenerator(linkedInfos, cresusFilePath, cresusUnique, cresusFileLine, this.FileSystem);
                    break;
                case ".salx":
                    generator = new EcsGenerator(linkedInfos, cresusFilePath, cresusRange, cresusUnique, cresusFileLine, this.FileSystem);
                    break;
                // These types have no exchange file, so nothing is written.
                case ".crb":
                    return;
                case ".crx":
                    return;
                default:
                    throw new System.Exception(string.Concat("File extension ", extension, " not supported"));
            }


            // Wait blocks the calling thread, which still holds the mutex; any failure inside the
            // task comes out as an AggregateException.
            generator.Generate().Wait();

        }

        /// <summary>
        /// enterMutex defaults to true for outside callers; this class's own methods pass false
        /// because they already hold the lock.
        /// </summary>
        public IEnumerable<EcxInfo> ReadExchange(string cresusFilePath, bool enterMutex = true)
        {
            var hasMutex = false;
            try
            {
                var threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
                if (enterMutex)
                {
                    hasMutex = this.syncMutex.WaitOne(4000);
                    if (!hasMutex)
                        throw new SyncException(string.Empty, ErrorCode.TimeOut, cresusFilePath);
                }
                var extension = Path.GetExtension(cresusFilePath);
                IReader? reader;
                switch (extension)
                {
                    case ".fac":
                        reader = new EcfReader(cresusFilePath, this.FileSystem);
                        break;
                    case ".salx":
                        reader = new EcsReader(cresusFilePath, this.FileSystem);
                        break;
                    case ".cre":
                    case ".nmc":
                        reader = new EccReader(cresusFilePath, this.FileSystem);
                        break;
                    case ".crb":
                    case ".crx":
                        // These types have no exchange file, so they read as an empty list.
                        return new List<EcxInfo>();
                    default:
                        throw new System.Exception(string.Concat("File extension ", extension, " not supported"));
                }

                // Result blocks the calling thread; a failure inside the reader comes out as an
                // AggregateException.
                return reader.Read().Result;


            }
            finally
            {
                // hasMutex can only be true when enterMutex is true, so the lock is released only
                // if this call took it.
                if (enterMutex & hasMutex)
                    this.syncMutex.ReleaseMutex();
            }
        }

    }
}
