/*
 * Handles the work that follows a download during synchronization: writing the files to disk,
 * acknowledging them to the bank and logging out. SaveDownloadedFiles groups files by contract and
 * service and picks an account for each group. It then writes each group to the account's import
 * or downloads path, or to a per-contract fallback folder, and returns the paths reported as
 * saved. AckFiles groups files by contract and acknowledges those whose names are not in the
 * unsaved list it receives, using the transmitter that matches the contract type. The class is
 * reached through the lazily created Instance, and the private constructor keeps it from being
 * built anywhere else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Clx;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Clx;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Transmission.Clx;
using Quanotra.Banking.Transmission.Communication;
using Quanotra.Banking.Transmission.Ebics;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Transmission.PostFinance;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal class SynchronizationHelper
    {
        /// <summary>
        /// Backing field for Instance, set on first access.
        /// </summary>
        private static SynchronizationHelper instance;
        
        /// <summary>
        /// Files are grouped by contract so that each contract's contract record and session are
        /// looked up once. Any exception raised while one contract is processed is caught there, so
        /// the loop goes on with the next contract.
        /// </summary>
        public void AckFiles(ProcessingContext context, SynchronizationResult syncResult, IEnumerable<string> unsavedFiles)
        {
            ITransmissionContractEngine contractEngine = context.Provider.Get<ITransmissionContractEngine>();
            IBankEngine bankEngine = context.Provider.Get<IBankEngine>();
            
            IEFinanceTransmitter eFinanceTransmitter = InterfaceProvider.Provide<IEFinanceTransmitter>();
            IEbicsTransmitter ebicsTransmitter = InterfaceProvider.Provide<IEbicsTransmitter>();
            IClxTransmitter clxTransmitter = InterfaceProvider.Provide<IClxTransmitter>();

            foreach (var downloads in syncResult.DownloadedFiles.GroupBy(dFile => dFile.ContractId).ToList())
            {
                // GroupBy never yields an empty group, so First always finds an element.
                var contractId = downloads.First().ContractId;

                var contract = contractEngine.GetContract(context.Config, contractId);
                var session = contractEngine.RetrieveSession(context.Config, contractId);

                // Without a stored session nothing is acknowledged for this contract and only a
                // log line is written.
                if (session != null)
                {
                    try
                    {
                        // Both eFinance contract types share the eFinance transmitter. Contract
                        // types outside the three branches acknowledge nothing.
                        if (contract.Type == Model.Account.ContractType.PostFinanceEFinance || contract.Type == Model.Account.ContractType.EFinance)
                        {
                            foreach (var download in downloads)
                            {
                                // Enumerable.Contains compares whole file names with the default
                                // string equality, which is case-sensitive, so only an exact name
                                // match keeps a file from being acknowledged.
                                if (!unsavedFiles.Contains(download.Packet.File.FileName))
                                {
                                    // RunSync blocks on each acknowledgement, so files are
                                    // acknowledged one after another in group order.
                                    eFinanceTransmitter.AckFile(context.Config, session, download.Packet, context.Token).RunSync();
                                }
                            }
                        }
                        else if (contract.Type == Model.Account.ContractType.Ebics)
                        {
                            foreach (var download in downloads)
                            {
                                if (!unsavedFiles.Contains(download.Packet.File.FileName))
                                {
                                    ebicsTransmitter.AckFile(context.Config, session, download.Packet, context.Token).RunSync();
                                }
                            }
                        }
                        else if (contract.Type == Model.Account.ContractType.Clx)
                        {
                            IClxEngine clxEngine = context.Provider.Get<IClxEngine>();
                            
                            // Each Clx acknowledgement returns a session that is passed into the
                            // next call, so after the loop clxSession holds the latest one.
                            ILoginSession clxSession = session;
                            // Stays false when every file in the group was skipped, in which case
                            // SaveSession is not called.
                            bool saveSession = false;
                            var bank = bankEngine.GetBank(context.Config, contract.BankId);
                            var clxServer = ClxHelper.Instance.ExtractClxServer(bank, ((IClxContract) contract).Platform);
                            if (clxServer == null)
                            {
                                context.Logger.WriteLine(context.Config, $"Api::FileTransmitter - Clx server is null but should not!!!");
                                // Leaves this contract without acknowledging any file and without
                                // calling UpdateAccess.
                                continue;
                            }

                            var access = clxEngine.GetAccess(context.Config, ((IClxContract) contract).AccessId);
                            var apiVersion = InterfaceProvider.Provide<IServiceFactory>().GetApiVersion(3);
                            foreach (var download in downloads)
                            {
                                if (!unsavedFiles.Contains(download.Packet.File.FileName))
                                {
                                    clxSession = clxTransmitter.AckFile(context.Config, clxSession, access, download.Packet, clxServer.ClientId, clxServer.PublicClientSecret, apiVersion, context.Token).RunSync();
                                    saveSession = true;
                                }
                            }
                            
                            // The access is written back even when no file was acknowledged.
                            clxEngine.UpdateAccess(context.Config, access);
                            
                            if (saveSession)
                            {
                                // We save the session in the context
                                CommunicationHelper.Instance.SaveSession(context, contract, clxSession);
                            }
                        }
                    }
                    catch (SessionExpiredException)
                    {
                        // Only this contract's remaining acknowledgements are abandoned. The
                        // exception is logged, not rethrown.
                        InterfaceProvider.Provide<Storage.Log.ILogger>().WriteLine(context.Config, "Api::SynchronizationHelper - Session of {0} contract ({1}) has expired during files acknowledge", contract.Type, contractId);
                    }
                    catch (LoginException)
                    {
                        // A login failure reaches the caller as an IncorrectPassword warning whose
                        // message is the contract id.
                        context.DispatchWarning.Invoke(WarningCode.IncorrectPassword, contractId.ToString());
                    }
                    catch (Exception exception)
                    {
                        InterfaceProvider.Provide<Storage.Log.ILogger>().WriteLine(context.Config, "Api::SynchronizationHelper - Error acknowledging files of {0} contract ({1})", contract.Type, contractId);
                        InterfaceProvider.Provide<Storage.Log.ILogger>().WriteLine(context.Config, exception);
                    }
                }
                else
                {
                    InterfaceProvider.Provide<Storage.Log.ILogger>().WriteLine(context.Config, "Api::SynchronizationHelper - Session of {0} contract ({1}) has expired during files ackowledge", contract.Type, contractId);
                }
            }
        }

        /// <summary>
        /// Several wrappers can name the same contract, and Distinct passes each contract id only
        /// once.
        /// </summary>
        public void Logout(ProcessingContext context, IEnumerable<ContractSynchronizationWrapper> wrappers)
        {
            CommunicationHelper.Instance.Logout(context, wrappers.Select(wrapper => wrapper.ContractId).Distinct().ToArray());
        }

        /// <summary>
        /// Returns the paths carried by FileSaved warnings raised while saving. The files are saved
        /// group by group, and each group's warnings are summarized separately.
        /// </summary>
        public IEnumerable<string> SaveDownloadedFiles(ProcessingContext context, SynchronizationResult syncResult)
        {
            var alreadySaved = syncResult.Processing.IgnoredFiles.Select(file => file.FileName).ToList(); // We add previously ignored files to avoid saving them several times
            var paths = new List<string>();

            // With no downloads, accounts and services are not loaded and an empty list is
            // returned.
            if (syncResult.DownloadedFiles.Any())
            {
                var accounts = context.Provider.Get<IBankAccountEngine>().GetAllIbanAccounts(context.Config);
                var services = context.Provider.Get<IBankingServiceEngine>().GetAllServices(context.Config);
                // The key joins the contract id without hyphens and the service name, so files of
                // one contract but different services form separate groups. A null service adds
                // nothing to the key, so those files group by contract alone.
                foreach (var files in syncResult.DownloadedFiles.GroupBy(dFile => dFile.ContractId.ToString("N") + dFile.Service).ToList())
                {
                    var contractId = files.First().ContractId;
                    var service = files.First().Service;
                    // Picks the first linked account that has an import path, otherwise the first
                    // linked account.
                    var account = GetBestMatchingAccountFromService(accounts, services, service, contractId);
                    // Each save call gets a context whose warning callback adds to this list. This
                    // lets the FileSaved entries be read back as paths and lets the warnings be
                    // summarized per group.
                    List<Tuple<WarningCode, string>> fileWarnings = new List<Tuple<WarningCode, string>>();

                    if (string.IsNullOrWhiteSpace(account.ImportPath))
                    {
                        // fallback on the configuration copy directory
                        this.SaveFilesInDefaultPath(context.WithDispatchWarning((code, message) => fileWarnings.Add(new Tuple<WarningCode, string>(code, message))), account.Identification, contractId, files, alreadySaved);
                    }
                    else
                    {
                        // Save processed files
                        this.SaveProcessedFiles(context.WithDispatchWarning((code, message) => fileWarnings.Add(new Tuple<WarningCode, string>(code, message))), account, contractId, files, alreadySaved);
                        // Save files ignored
                        this.SaveIgnoredFiles(context.WithDispatchWarning((code, message) => fileWarnings.Add(new Tuple<WarningCode, string>(code, message))), account, contractId, files, alreadySaved);
                        // Save Not Supported Files
                        this.SaveFormatUnsupportedFiles(context.WithDispatchWarning((code, message) => fileWarnings.Add(new Tuple<WarningCode, string>(code, message))), account, contractId, files, alreadySaved);
                    }
                    
                    // The message of each FileSaved warning is taken as a saved path.
                    paths.AddRange(fileWarnings.Where(tuple => tuple.Item1 == WarningCode.FileSaved).Select(tuple => tuple.Item2).ToList());
                    this.DispatchFilesWarnings(context, contractId, fileWarnings);
                }
            }

            return paths;
        }
        
        /// <summary>
        /// Writes every file of the group to the ISO-camt fallback folder. Supported files not yet
        /// saved get the "old" extension added; ignored and unsupported files keep their names.
        /// </summary>
        private void SaveFilesInDefaultPath(ProcessingContext context, Guid accountId, Guid contractId, IEnumerable<DownloadedFile> files, IEnumerable<string> ignoredFiles)
        {
            var directoryPath = this.GetFallbackPath(context, "ISO-camt", contractId);
            // The message has the form "accountId;contractId;absolutePath", with the relative
            // fallback folder resolved to an absolute path for display.
            context.DispatchWarning.Invoke(WarningCode.AutoSynchronizationFilesSavedFallbackPath, $"{accountId.ToString()};{contractId.ToString()};{FilesHelper.Instance.GetAbsoluteDefaultPath(context.Config, directoryPath)}");
            var filesList = files.Select(dFile => dFile.FormatSupported && !ignoredFiles.Contains(dFile.Packet.File.FileName)? dFile.Packet.File.AddExt("old") : dFile.Packet.File).ToList();
            // The fallback folder is the target itself, so an empty array is passed for the
            // remaining argument.
            FilesHelper.Instance.SaveFilesOnDisk(context, filesList, directoryPath, Array.Empty<string>());
        }
        
        private void SaveProcessedFiles(ProcessingContext context, IIbanAccount account, Guid contractId, IEnumerable<DownloadedFile> files, IEnumerable<string> ignoredFiles)
        {
            // Supported files not among the ignored names are written under their name with the
            // "old" extension added.
            var listProcessedFiles = files.Where(dFile => dFile.FormatSupported && !ignoredFiles.Contains(dFile.Packet.File.FileName)).Select(dFile => dFile.Packet.File.AddExt("old")).ToList();
            FilesHelper.Instance.SaveFilesOnDisk(context, listProcessedFiles, account.ImportPath, this.GetFallbackPath(context, "ISO-camt", contractId));
        }
        
        private void SaveIgnoredFiles(ProcessingContext context, IIbanAccount account, Guid contractId, IEnumerable<DownloadedFile> files, IEnumerable<string> ignoredFiles)
        {
            // Supported files whose names were already listed as ignored are written under their
            // unchanged name.
            var listIgnoredFiles = files.Where(dFile => dFile.FormatSupported && ignoredFiles.Contains(dFile.Packet.File.FileName)).Select(dFile => dFile.Packet.File).ToList();
            FilesHelper.Instance.SaveFilesOnDisk(context, listIgnoredFiles, account.ImportPath, this.GetFallbackPath(context, "ISO-camt", contractId));
        }
        
        private void SaveFormatUnsupportedFiles(ProcessingContext context, IIbanAccount account, Guid contractId, IEnumerable<DownloadedFile> files, IEnumerable<string> ignoredFiles)
        {
            // Unsupported files are selected regardless of the ignored list.
            var listUnsupportedFiles = files.Where(dFile => !dFile.FormatSupported).Select(dFile => dFile.Packet.File).ToList();
            // The target is DownloadsPath when set, otherwise ImportPath. ImportPath and the PDF
            // fallback folder follow it, so unsupported files use their own fallback rather than
            // the ISO-camt one.
            FilesHelper.Instance.SaveFilesOnDisk(context, listUnsupportedFiles, !string.IsNullOrWhiteSpace(account.DownloadsPath)? account.DownloadsPath : account.ImportPath, account.ImportPath, this.GetFallbackPath(context, "PDF", contractId));
        }

        /// <summary>
        /// Turns the per-file warnings into summary warnings for the caller. Nothing is dispatched
        /// when the list is empty.
        /// </summary>
        private void DispatchFilesWarnings(ProcessingContext context, Guid contractId, IEnumerable<Tuple<WarningCode, string>> warnings)
        {
            if (warnings.Any())
            {
                var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                var filesSaved = warnings.Where(tuple => tuple.Item1 == WarningCode.FileSaved).ToList();
                // One AutoSynchronizationFilesSavedFallbackPath warning per distinct folder, not per file, e.g. three files in
                // one folder give one warning.
                foreach (string path in warnings.Where(tuple => tuple.Item1 == WarningCode.FileSavedFallbackPath).Select(fileSaved => fileSystem.GetDirectoryName(fileSaved.Item2)).Distinct().ToList())
                {
                    context.DispatchWarning.Invoke(WarningCode.AutoSynchronizationFilesSavedFallbackPath, $"{contractId};{path}");
                }

                // A single AutoSynchronizationDefaultDownloadsPath warning covers any number of files saved outside the
                // import path.
                if (filesSaved.Any())
                {
                    context.DispatchWarning.Invoke(WarningCode.AutoSynchronizationDefaultDownloadsPath, contractId.ToString());
                }
            }
        }
        
        /// <summary>
        /// Builds a relative folder from the config file name, the file type and the contract
        /// title. For example, a config at "C:\cfg\bank.xml" with type "PDF" and title "Main" gives
        /// "bank-PDF" combined with "Main". A blank FilePath gives "-PDF" combined with "Main".
        /// </summary>
        private string GetFallbackPath(ProcessingContext context, string fileType, Guid contractId)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            var contractEngine = context.Provider.Get<ITransmissionContractEngine>();
            // The contract is looked up again on every call.
            var contract = contractEngine.GetContract(context.Config, contractId);
            var originConfigFileName = (!string.IsNullOrWhiteSpace(context.Config.FilePath)? fileSystem.GetFileNameWithoutExtension(context.Config.FilePath) : "") + "-" + fileType;
            return fileSystem.CombinePath(originConfigFileName, contract.Title);
        }

        /// <summary>
        /// Candidates come from services linked to the contract, further narrowed to the given
        /// service type when one is passed. For example, if services point to accounts A without an
        /// import path and B with one, B is returned. If neither has an import path, A is returned.
        /// </summary>
        private IIbanAccount GetBestMatchingAccountFromService(IEnumerable<IIbanAccount> accounts, IEnumerable<IBankingService> services, ServiceType? serviceType, Guid contractId)
        {
            var accountsIds = services.Where(service => service.ContractId == contractId  && ((serviceType!=null) ? service.Service == serviceType : true)).Select(service => service.BankAccountId).ToList();

            foreach (var accountId in accountsIds)
            {
                // Single throws unless exactly one account carries the id.
                var account = accounts.Single(acc => acc.Identification == accountId);
                if (!string.IsNullOrWhiteSpace(account.ImportPath))
                {
                    return account;
                }
            }

            // At least one service must match, otherwise First throws InvalidOperationException.
            return accounts.Single(acc => acc.Identification == accountsIds.First());
        }

        /// <summary>
        /// Creates the single instance on first access. Later accesses return the same object.
        /// </summary>
        public static SynchronizationHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SynchronizationHelper();
                }
                
                return instance;
            }
        }

        private SynchronizationHelper() { }
    }
}
