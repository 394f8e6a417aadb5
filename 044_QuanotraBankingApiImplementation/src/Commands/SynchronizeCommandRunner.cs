/*
 * Runs a synchronization command. It reads local input files, taken both from files supplied with
 * the command and from paths on disk, and passes them through the BVR, status-report, notification
 * and statement processors. When the command is online, it then downloads new files for each
 * eligible transmission contract and processes those as well. Progress is reported as one 0–1
 * value; in online runs the offline processing fills the first half and contract synchronization
 * the second. A single ProcessingContext carrying a shared piece-number counter flows through
 * every step, and the counter is saved at the end of Run, after the last-synchronization date is
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Quanotra.Amandine.Mandate.Editor;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Core;
using Quanotra.Banking.Base.Exceptions;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Engine;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Transmission.Exceptions;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	internal class SynchronizeCommandRunner : CommandRunner<SynchronizeCommand>
	{
		public override void Run()
		{
			// The counter is attached to the context, so every processor and synchronizer draws
			// piece numbers from the same sequence; it is persisted only by Save at the end of
			// Run.
			var numerationCounter = new PieceNumberCounter(this.Command.UserConfig, this.Settings);
			var context = this.NewProcessingContext().WithPieceCounter(numerationCounter);

			// Only paths that exist as files survive, possibly after casing correction on macOS;
			// these same paths are later renamed to ".old".
			var filePaths = this.GetFilePathsWithAdjustedCasing(context);

			// Item1 merges the processor results with the import errors, and Item2 is the list of
			// files actually handed to the processors, which is reused for the summary.
			var procResult = this.ProcessOfflineAndSynchroFiles(context, filePaths, value => this.DispatchProgression(value));

			var processingResult = procResult.Item1;

			var files = procResult.Item2;

			FilesHelper.Instance.DispatchIgnoredFiles(this.DispatchWarning, processingResult.IgnoredFiles);

			this.DispatchAlreadyProcessedFiles(processingResult.AlreadyProcessedFiles);

			if (this.Command.Online)
			{
				// Only contracts that have at least one Download service, are operational and
				// activated, and match FromContractId when it is set are kept.
				var synchronizationWrappers = this.RetrieveContractSynchronizationWrappers(context);

				var syncResult = this.SynchronizeContracts(context, synchronizationWrappers, value => this.DispatchProgression(value, onlineStep: true));

				this.DispatchManualSynchronizationWarnings(context);

				// Downloaded files are added to the mandate before they are saved to disk and
				// acknowledged.
				MandateHelper.Instance.AddFilesToMandate(this.Command.UserConfig, syncResult.DownloadedFiles.Select(dFile => dFile.Packet.File).ToList(), this.DispatchWarning, this.Settings);

				var downloadedFilePaths = SynchronizationHelper.Instance.SaveDownloadedFiles(context, syncResult);

				// Local files are marked old only after the downloads are saved; in both branches,
				// files listed as ignored keep their names.
				this.MarkFilesAsOld(context, filePaths, processingResult.IgnoredFiles);

				// The same NoFileAcknowledgement flag is also passed to the EBICS synchronizer in
				// SynchronizeContract.
				if (!this.Command.NoFileAcknowledgement.ToValue())
				{
					SynchronizationHelper.Instance.AckFiles(context, syncResult, downloadedFilePaths);
				}

				if (this.Command.Logout.ToValue())
				{
					SynchronizationHelper.Instance.Logout(context, synchronizationWrappers);
				}

				FilesHelper.Instance.DispatchIgnoredFiles(this.DispatchWarning, syncResult.Processing.IgnoredFiles);

				this.DispatchAlreadyProcessedFiles(syncResult.Processing.AlreadyProcessedFiles);

				// processingResult holds only the offline results; the online results travel
				// inside syncResult and are merged in DispatchImportSummary.
				this.DispatchImportSummary(processingResult, files, syncResult);
			}
			else
			{
				this.MarkFilesAsOld(context, filePaths, processingResult.IgnoredFiles);

				// A null syncResult makes the summary use ProcessingResult.Empty and no downloaded
				// file names.
				this.DispatchImportSummary(processingResult, files, null);
			}

			// The date is recorded in both offline and online runs.
			this.Settings.Set(this.Command.UserConfig, "LastSynchronizationDate", DateTime.Now.Print());
			numerationCounter.Save();
		}

		/// <summary>
		/// For each IBAN account, this warns when its bank has active contracts (filtered by
		/// FromContractId) but none of the account's Download services is linked to a contract. For
		/// each linked contract, it then warns when the contract is not operational. For EBICS
		/// contracts whose server lacks the all-payment-results order type, it also warns for each
		/// download service that the server cannot serve.
		/// </summary>
		private void DispatchManualSynchronizationWarnings(ProcessingContext context)
		{
			var accountEngine = EngineProvider.Get<IBankAccountEngine>();
			var bankEngine = EngineProvider.Get<IBankEngine>();
			var contractEngine = EngineProvider.Get<ITransmissionContractEngine>();
			var serviceEngine = EngineProvider.Get<IBankingServiceEngine>();
			var accounts = accountEngine.GetAllIbanAccounts(this.Command.UserConfig).ToList();
			var banks = bankEngine.GetAllBanks(this.Command.UserConfig).ToList();
			var contracts = contractEngine.GetAllContracts(this.Command.UserConfig).ToList();

			foreach (var account in accounts)
			{
				// Accounts without a BankId get an empty list, so they can never raise the "no
				// download attached" warning.
				var accountContracts = account.BankId.HasValue
									   ? contracts.Where(contract => contract.BankId == account.BankId.Value && !contract.Desactivated.ToValue() && (!this.Command.FromContractId.HasValue || contract.Identification == this.Command.FromContractId.Value)).ToList()
									   : new List<ITransmissionContract>();
				var accountServices = serviceEngine.GetServicesFromBankAccount(this.Command.UserConfig, account.Identification).ToList();
				// Download services are recognized by the "Download" prefix of the enum name.
				// Guid.Empty contract ids can appear here and are skipped below.
				var accountContractIDs = accountServices.Where(service => service.Service.ToString().StartsWith("Download")).Select(service => service.ContractId).Distinct().ToList();

				// Example: an account whose bank has one active contract, but whose services
				// include no Download service, yields ManualSynchronizationNoDownloadAttached.
				if (accountContracts.Any() && !accountContractIDs.Any())
				{
					this.DispatchWarning(WarningCode.ManualSynchronizationNoDownloadAttached, account.Identification.ToString());
				}

				foreach (var contractId in accountContractIDs)
				{
					if (contractId == Guid.Empty || (this.Command.FromContractId.HasValue && contractId != this.Command.FromContractId.Value))
					{
						continue;
					}

					var candidateContracts = contracts.Where(_contract => _contract.Identification == contractId).ToList();

					// An id that matches zero contracts, or more than one, is skipped without a
					// warning.
					if (candidateContracts.Count() != 1)
					{
						continue;
					}

					var contract = candidateContracts.Single();

					if (contract.Desactivated.ToValue())
					{
						continue;
					}

					// This check comes before the type test, so it applies to every contract type,
					// and EBICS contracts continue on to the server checks afterwards.
					if (!BankingHelper.Instance.IsContractOperational(context, contract))
					{
						this.DispatchWarning(WarningCode.ManualSynchronizationContractNotOperational, account.Identification.ToString() + ";" + contractId.ToString());
					}

					if (contract.Type != ContractType.Ebics)
					{
						continue;
					}

					var candidateBanks = banks.Where(_bank => _bank.Identification == contract.BankId).ToList();

					if (candidateBanks.Count() != 1)
					{
						continue;
					}

					var bank = candidateBanks.Single();

					if (bank.EbicsServers == null)
					{
						continue;
					}

					// The server is chosen among the bank's EBICS servers by the contract's
					// platform.
					var server = EbicsHelper.Instance.ExtractEbicsServer(bank, ((IEbicsContract)contract).Platform);

					// If the server supports the all-results download, no per-service warnings are sent for that
					// contract. A server that cannot be resolved is skipped as well.
					if (server == null || server.SupportedOrderTypes.ContainsKey(EbicsOrderType.Archive_AllPaymentResults))
					{
						continue;
					}

					// BVR and notification downloads share the same warning code.
					this.DispatchManualSynchronizationWarning(account.Identification, contract.Identification, accountServices, server, WarningCode.ManualSynchronizationServerNoStatement, ServiceType.DownloadStatements);
					this.DispatchManualSynchronizationWarning(account.Identification, contract.Identification, accountServices, server, WarningCode.ManualSynchronizationServerNoNotification, ServiceType.DownloadBvrs);
					this.DispatchManualSynchronizationWarning(account.Identification, contract.Identification, accountServices, server, WarningCode.ManualSynchronizationServerNoNotification, ServiceType.DownloadNotifications);
					this.DispatchManualSynchronizationWarning(account.Identification, contract.Identification, accountServices, server, WarningCode.ManualSynchronizationServerNoStatusReport, ServiceType.DownloadStatusReports);
				}
			}
		}

		/// <summary>
		/// Warns only when the account has this exact service type on this contract and none of the
		/// order types mapped from that service is in the server's full supported set. An empty
		/// mapping therefore always warns whenever the service exists.
		/// </summary>
		private void DispatchManualSynchronizationWarning(Guid accountId, Guid contractId, IEnumerable<IBankingService> services, IEbicsServer server,
														  WarningCode warningCode, ServiceType serviceType)
		{
			var orderTypesFromService = EbicsHelper.Instance.GetOrderTypesFromService(serviceType);

			if (services.Any(service => service.BankAccountId == accountId && service.ContractId == contractId && service.Service == serviceType) &&
				!orderTypesFromService.Any(orderType => server.GetAllSupportedOrderTypes().ContainsKey(orderType)))
			{
				this.DispatchWarning(warningCode, accountId.ToString() + ";" + contractId.ToString());
			}
		}

		/// <summary>
		/// Groups all services by contract id and keeps the distinct Download service types for
		/// each contract. Example: a contract with DownloadStatements twice plus one non-download
		/// service becomes a wrapper with a single service. Contracts left with no download service
		/// are dropped.
		/// </summary>
		private IEnumerable<ContractSynchronizationWrapper> RetrieveContractSynchronizationWrappers(ProcessingContext context)
		{
			return EngineProvider.Get<IBankingServiceEngine>().GetAllServices(this.Command.UserConfig).ToList()
								 .GroupBy(service => service.ContractId)
								 .Select(group => new ContractSynchronizationWrapper(group.Key, group.Where(gService => gService.Service.ToString().StartsWith("Download")).Select(gService => gService.Service).Distinct().ToList()))
								 .Where(
									 wrapper =>
										 wrapper.ContractId != Guid.Empty && (!this.Command.FromContractId.HasValue || wrapper.ContractId == this.Command.FromContractId.Value) &&
										 BankingHelper.Instance.IsContractOperationalAndActivated(context, wrapper.ContractId) && wrapper.Services.Count() > 0)
								 .ToList();
		}

		/// <summary>
		/// Runs each wrapper through its synchronizer, and a failure on one contract does not stop
		/// the others. Expired or missing sessions are gathered into one ExpiredSessionsEvent, and
		/// login failures raise IncorrectPassword at once. EBICS, e-finance and CLX errors, plus
		/// exceptions the synchronizer returns without throwing, become deduplicated
		/// ManualSynchronizationContractError warnings. Other exception types propagate out of the
		/// loop.
		/// </summary>
		private SynchronizationResult SynchronizeContracts(ProcessingContext context, IEnumerable<ContractSynchronizationWrapper> wrappers, Action<double> onProgression)
		{
			var contractEngine = EngineProvider.Get<ITransmissionContractEngine>();
			var expiredSessions = new List<Guid>();
			var ignoredFiles = new List<IParsingFileError>();
			var alreadyProcessedFiles = new List<string>();
			var downloadedFiles = new List<DownloadedFile>();
			var processedElements = new List<Dictionary<string, int>>();
			var contractErrorWarnings = new List<Tuple<Guid, string, string>>();

			wrappers.Progress((wrapper, offset, range) =>
			{
				var session = contractEngine.RetrieveSession(this.Command.UserConfig, wrapper.ContractId);

				if (session != null)
				{
					try
					{
						// Example: with offset 0.5 and range 0.25, a synchronizer value of 0.4
						// reports 0.6, which DispatchProgression with onlineStep then maps to 0.8.
						var result = this.SynchronizeContract(context, wrapper, session, value => onProgression?.Invoke(offset + value * range));
						var synchronizationResult = result.Item1;

						// A renewed session is stored so the next run can reuse it.
						if (synchronizationResult.RenewedSession != null)
						{
							CommunicationHelper.Instance.SaveSession(context, wrapper.ContractId, synchronizationResult.RenewedSession);
						}

						ignoredFiles.AddRange(synchronizationResult.Processing.IgnoredFiles);
						alreadyProcessedFiles.AddRange(synchronizationResult.Processing.AlreadyProcessedFiles);
						processedElements.Add(synchronizationResult.Processing.ProcessedElements);
						downloadedFiles.AddRange(synchronizationResult.DownloadedFiles);

						// Item2 holds exceptions the synchronizer reported without throwing; they
						// are formatted the same way as the caught ones.
						contractErrorWarnings.AddRange(result.Item2.Select(exception => new Tuple<Guid, string, string>(wrapper.ContractId, exception.ErrorCode, exception.Message)).ToList());
					}
					catch (SessionExpiredException)
					{
						expiredSessions.Add(wrapper.ContractId);
					}
					catch (LoginException)
					{
						this.DispatchWarning(WarningCode.IncorrectPassword, wrapper.ContractId.ToString());
					}
					catch (EbicsOperationException exception)
					{
						contractErrorWarnings.Add(new Tuple<Guid, string, string>(wrapper.ContractId, exception.ErrorCode, exception.Message));
					}
					catch (EFinanceException exception)
					{
						contractErrorWarnings.Add(new Tuple<Guid, string, string>(wrapper.ContractId, exception.ErrorCode, exception.Message));
					}
					catch (ClxException exception)
					{
						contractErrorWarnings.Add(new Tuple<Guid, string, string>(wrapper.ContractId, exception.ErrorCode, exception.Message));
					}
				}
				else
				{
					expiredSessions.Add(wrapper.ContractId);
				}
			});

			if (expiredSessions.Count > 0)
			{
				this.DispatchEvent(new ExpiredSessionsEvent(expiredSessions));
			}

			// Distinct compares the tuples by contract id, code and message, so identical errors
			// from repeated failures are reported only once.
			foreach (var warning in contractErrorWarnings.Distinct())
			{
				this.DispatchWarning(WarningCode.ManualSynchronizationContractError, warning.Item1.ToString() + ";" + warning.Item2 + ";" + warning.Item3);
			}

			// The ProcessedElements counts are summed per key: {Statements:2} and {Statements:3,
			// Bvrs:1} give {Statements:5, Bvrs:1}.
			return new SynchronizationResult(downloadedFiles, new ProcessingResult(ignoredFiles, alreadyProcessedFiles, processedElements.SelectMany(pElem => pElem).GroupBy(pair => pair.Key).Select(group => new Tuple<string, int>(group.Key, group.Sum(pair => pair.Value))).ToDictionary(pair => pair.Item1, pair => pair.Item2)));
		}

		/// <summary>
		/// Chooses a synchronizer by session type: EBICS receives the acknowledgement flag, while
		/// e-finance, PostFinance Mobile ID and CLX receive the archived-files flag. Unknown types
		/// throw an ArgumentException, which SynchronizeContracts does not catch.
		/// </summary>
		private Tuple<SynchronizationResult, IEnumerable<BankingException>> SynchronizeContract(ProcessingContext context, ContractSynchronizationWrapper wrapper, Transmission.Login.ILoginSession session, Action<double> onProgression)
		{
			switch (session.Type)
			{
				case ContractType.Ebics:
					return EbicsSynchronizer.Instance.Synchronize(context, session, wrapper, !this.Command.NoFileAcknowledgement.ToValue(), onProgression);
				case ContractType.EFinance:
				case ContractType.PostFinanceMobileId:
					return EFinanceSynchronizer.Instance.Synchronize(context, session, wrapper, this.Command.DownloadArchivedFiles.ToValue(), onProgression);
				case ContractType.Clx:
					return ClxSynchronizer.Instance.Synchronize(context, session, wrapper, this.Command.DownloadArchivedFiles.ToValue(), onProgression);
				default:
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Contract type {0} not supported", session.Type));
			}
		}

		/// <summary>
		/// Combines command-supplied files with files read from the paths and runs the four
		/// processors over the same list. Arguments are evaluated left to right, so they run in the
		/// order BVRs, status reports, notifications, statements, each filling a quarter of
		/// progress. With no files, the processors are skipped and only the import errors are
		/// returned.
		/// </summary>
		private Tuple<ProcessingResult, IEnumerable<IFile>> ProcessOfflineAndSynchroFiles(ProcessingContext context, IEnumerable<string> importedFilePaths,
																						  Action<double> onProgression)
		{
			var fileFactory = InterfaceProvider.Provide<IFileFactory>();

			var processingResult = ProcessingResult.Empty;

			var inputFiles = this.GetInputFiles();

			var importedFilesResult = ImportFilesFromFilePaths(context, importedFilePaths);

			var importedFiles = importedFilesResult.Item1;

			var procResult = importedFilesResult.Item2;

			var files = inputFiles.Concat(importedFiles).ToList();

			if (files.Any())
			{
				// Example: the statements processor at 0.5 reports 0.875, which in an online run
				// DispatchProgression turns into 0.4375.
				processingResult = ProcessingResult.Merge(
				BvrsProcessor.Instance.Process(context, files, value => onProgression?.Invoke(value * 0.25)),
				StatusReportsProcessor.Instance.Process(context, files, value => onProgression?.Invoke(0.25 + value * 0.25)),
				NotificationsProcessor.Instance.Process(context, files, value => onProgression?.Invoke(0.50 + value * 0.25)),
				StatementsProcessor.Instance.Process(context, files, value => onProgression?.Invoke(0.75 + value * 0.25))
				);
			}
			return new Tuple<ProcessingResult, IEnumerable<IFile>>(ProcessingResult.Merge(processingResult, procResult), files);
		}

		/// <summary>
		/// Duplicates are removed so each file name is warned about once per call; offline and
		/// online results are passed separately, so a name can still be warned about twice.
		/// </summary>
		private void DispatchAlreadyProcessedFiles(IEnumerable<string> files)
		{
			foreach (var file in files.Distinct().ToList())
			{
				this.DispatchWarning(WarningCode.FileAlreadyProcessed, file);
			}
		}

		/// <summary>
		/// Progress passes through unchanged in an offline-only run. In an online run, the offline
		/// part is scaled into 0–0.5 and the online step into 0.5–1; for example, an online value
		/// of 0.4 becomes 0.7.
		/// </summary>
		private void DispatchProgression(double progression, bool onlineStep = false)
		{
			var prog = progression;

			if (onlineStep)
			{
				prog = 0.50 + progression * 0.50;
			}
			else if (this.Command.Online)
			{
				prog = progression * 0.50;
			}

			Completion.DispatchProgressionEvent(prog, OperationType.Command);
		}

		/// <summary>
		/// Sums the processed counts from the offline and online results, then reads them by the
		/// keys Bvrs, Statements, AcceptedPayments, RejectedPayments and ExecutedPayments.
		/// </summary>
		private void DispatchImportSummary(ProcessingResult offlineProc, IEnumerable<IFile> offlineFiles, SynchronizationResult syncResult)
		{
			var synchroProc = syncResult?.Processing ?? ProcessingResult.Empty;

			var procElements = new List<Dictionary<string, int>>
			{
			offlineProc.ProcessedElements,
			synchroProc.ProcessedElements
			}.SelectMany(pElem => pElem);

			var allProcElements = procElements.GroupBy(pair => pair.Key)
												.Select(group => new Tuple<string, int>(group.Key, group.Sum(pair => pair.Value)))
												.ToDictionary(pair => pair.Item1, pair => pair.Item2);

			var acquiredFileNames = offlineFiles.Select(oFile => oFile.FileName);
			// A null syncResult gives an empty list, so the concatenation below works for offline
			// runs.
			var downloadedFileNames = syncResult?.DownloadedFiles.Select(dFile => dFile.Packet.File.FileName) ?? new List<string>();

			// Example: acquired {a, b}, downloaded {c}, with b ignored, gives the successful list
			// {a, c}.
			var acquiredFiles = acquiredFileNames.Concat(downloadedFileNames).Distinct().ToList();

			var problematicFiles = offlineProc.AlreadyProcessedFiles.Concat(offlineProc.IgnoredFiles.Select(iFile => iFile.FileName))
											  .Concat(synchroProc.AlreadyProcessedFiles)
											  .Concat(synchroProc.IgnoredFiles.Select(iFile => iFile.FileName))
											  .Distinct()
											  .ToList();

			// The downloaded-names argument stays null in offline runs, because the
			// null-conditional chain yields null.
			this.DispatchEvent(new ImportSummaryEvent(offlineFiles.Select(file => file.FileName).Distinct().ToList(),
													  syncResult?.DownloadedFiles.Ensure().Select(dFile => dFile.Packet.File.FileName).ToList(),
													  acquiredFiles.Except(problematicFiles).ToList(),
													  importedBvrsNo: allProcElements.Extract("Bvrs"),
													  importedStatementsNo: allProcElements.Extract("Statements"),
													  acceptedPaymentsNo: allProcElements.Extract("AcceptedPayments"),
													  rejectedPaymentsNo: allProcElements.Extract("RejectedPayments"),
													  executedPaymentsNo: allProcElements.Extract("ExecutedPayments")));
		}

		/// <summary>
		/// Unsupported command-supplied files are reported as warnings and removed.
		/// </summary>
		private IEnumerable<IFile> GetInputFiles()
		{
			return FilesHelper.Instance.FilterFilesAndDispatchUnsupported(this.Command.Files.Ensure(), this.DispatchWarning).ToList();
		}

		/// <summary>
		/// Keeps paths that exist as files, while folders are logged and dropped. On macOS with a
		/// case-sensitive file system, a path that does not match is replaced by the first path
		/// with the actual casing.
		/// </summary>
		private IEnumerable<string> GetFilePathsWithAdjustedCasing(ProcessingContext context)
		{
			var platform = InterfaceProvider.Provide<IPlatform>();
			var fileSystem = InterfaceProvider.Provide<IFileSystem>();
			var filePaths = new List<string>();

			foreach (var filePath in this.Command.FilePaths.Ensure())
			{
				if (fileSystem.FileExists(context.Config, filePath))
				{
					filePaths.Add(filePath);
					continue;
				}

				if (fileSystem.FolderExists(context.Config, filePath))
				{
					context.Logger.WriteLine(context.Config, "Input file {0} is actually a folder and is ignored", filePath);
					continue;
				}

				if (platform.IsRunningOnMacOS() && fileSystem.IsFileSystemCaseSensitive(filePath))
				{
					var properPaths = fileSystem.GetActualFileCasingPaths(filePath);

					// A path that matches no casing is dropped without a log message.
					if (!properPaths.Any())
					{
						continue;
					}

					context.Logger.WriteLine(context.Config, "Input file {0} has an incorrect casing, use {1} instead", filePath, properPaths.First());

					filePaths.Add(properPaths.First());
				}

				context.Logger.WriteLine(context.Config, "Input file {0} does not exist", filePath);
			}

			return filePaths;
		}

		/// <summary>
		/// Reads each path into an IFile. Files over 10,000,000 bytes, and files that throw while
		/// being read, become high-priority ignored-file errors keyed by file name. Readable files
		/// are then filtered for supported types. The returned ProcessingResult carries only these
		/// errors, with no already-processed names and no counts.
		/// </summary>
		private Tuple<IEnumerable<IFile>, ProcessingResult> ImportFilesFromFilePaths(ProcessingContext context, IEnumerable<string> importedFilePaths)
		{
			var ignoredFilesErros = new List<IParsingFileError>();

			var errFactory = InterfaceProvider.Provide<IParsingFileErrorFactory>();
			var fileFactory = InterfaceProvider.Provide<IFileFactory>();
			var fileSystem = InterfaceProvider.Provide<IFileSystem>();
			var fileReader = InterfaceProvider.Provide<IFileReader>();

			var files = new List<IFile>();

			foreach (var filePath in importedFilePaths)
			{
				try
				{
					// FileInfo.Length throws when the file is missing, which the catch below
					// reports as CannotImport.
					var fileLength = new FileInfo(filePath).Length;

					if (fileLength > 10000000)
					{
						ignoredFilesErros.Add(errFactory.Create(fileSystem.GetFileName(filePath), ParsingError.MaximumSizeExceeded.ToString(), highPriority: true));
					}
					else
					{
						files.Add(fileFactory.Create(fileSystem.GetFileName(filePath), fileReader.ReadBytes(context.Config, filePath)));
					}
				}
				catch (Exception exception)
				{
					ignoredFilesErros.Add(errFactory.Create(fileSystem.GetFileName(filePath), ParsingError.CannotImport.ToString(), highPriority: true));
					context.Logger.WriteLine(context.Config, "Input file {0} cannot be imported", filePath);
					context.Logger.WriteLine(context.Config, exception);
				}
			}

			return new Tuple<IEnumerable<IFile>, ProcessingResult>(FilesHelper.Instance.FilterFilesAndDispatchUnsupported(files, this.DispatchWarning).ToList(),
																   new ProcessingResult(ignoredFilesErros, new List<string>(), new Dictionary<string, int>()));
		}

		/// <summary>
		/// Renames each input path to path + ".old", skipping files whose name appears among the
		/// ignored errors or that no longer exist. Matching is by file name only, so two folders
		/// holding the same name are treated alike. A failed rename is logged and warned as
		/// FileNotRenamed, and the loop moves on to the next path.
		/// </summary>
		private void MarkFilesAsOld(ProcessingContext context, IEnumerable<string> importedFilePaths, IEnumerable<IParsingFileError> ignoredFiles)
		{
			var fileSystem = InterfaceProvider.Provide<IFileSystem>();
			var ignoredFilesName = ignoredFiles.DistinctifyBy(file => file.FileName).Select(file => file.FileName).ToList();

			foreach (var filePath in importedFilePaths)
			{
				if (!ignoredFilesName.Contains(fileSystem.GetFileName(filePath)) && fileSystem.FileExists(context.Config, filePath))
				{
					try
					{
						var oldFile = filePath + ".old";
						// Any existing ".old" file is deleted first so the move has a free target.
						fileSystem.DeleteFile(context.Config, oldFile);
						fileSystem.MoveFile(context.Config, filePath, oldFile);
					}
					catch (Exception exception)
					{
						context.Logger.WriteLine(context.Config, "Cannot mark file {0} as old", filePath);
						context.Logger.WriteLine(context.Config, exception);
						this.DispatchWarning(WarningCode.FileNotRenamed, fileSystem.GetFileName(filePath));
					}
				}
			}
		}
	}
}
