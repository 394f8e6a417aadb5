/*
 * Pulls exchange files into this machine's Cre and Mch folders and records the result in the
 * shared state. ExecuteDownload starts one DownloadIfDifferent task per such folder and merges the
 * returned file entries by file code as each task completes. It then applies the merged set to the
 * target folder and writes that folder into the local machine and every remote machine.
 * DownloadIfDifferent picks the files whose date range overlaps the folder's and downloads only
 * those that are missing, differ by CRC32 or are forced.
 */
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;

using Quanotra.Sync.Client.ExchangeFiles;

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using static Quanotra.Utility.Trace;

using FileInfo = Quanotra.Mandate.Model.Structure.FileInfo;

namespace Quanotra.Sync.Client.Cresus.Processors
{
	public class TargetProcessor
	{
		public static async Task<SharedInfo> ExecuteDownload(SharedInfo shared, MachineInfo machine, FolderInfo info, SyncEngine engine, string mandateId, MandateType mandateType, bool force, CancellationToken ct)
		{
			// Seeded with the folder's current files, so files that are not downloaded keep their
			// existing entry; downloaded entries replace them by code.
			ConcurrentDictionary<long, FileInfo> folderFilesByName = new(); //associate file code and FileInformation
			foreach (FileInfo file in info.Files)
			{
				folderFilesByName[file.Code] = file;
			}

			IEnumerable<FolderInfo> foldersToProcess = machine.Folders.Where(f => f.ProcessorType == ProcessorType.Cre || f.ProcessorType == ProcessorType.Mch);
			List<Task<Dictionary<long, FileInfo>>> allTasks = new();
			foreach (FolderInfo folder in foldersToProcess) 
			{
				IDictionary<string, string> exchangeFiles = Storage.InternalFolder.GetExchangeFiles(folder.Path, mandateId, info.Id, engine.FileSystem);
				allTasks.Add(DownloadIfDifferent(folder, info.Files, exchangeFiles, info.Id, engine, mandateId, mandateType, force, ct));
			}

			// Awaiting WhenAny and removing the finished task merges results in completion order;
			// when two folders return the same code, the later-finishing one wins.
			while (allTasks.Any())
			{
				Task<Dictionary<long, FileInfo>> finished = await Task.WhenAny(allTasks);
				var task = await finished;
				foreach (var t in task)
				{
					folderFilesByName[t.Key] = t.Value;
				}

				allTasks.Remove(finished);
			}
			info = info.Apply(folderFilesByName.Values);
			MachineInfo result = machine.Update(info);
			// Remote machines receive the same folder info, and the local machine is written last.
			foreach (MachineInfo remote in shared.GetRemote(engine.Host.MachineId))
			{
				MachineInfo updated = remote.Update(info);
				shared = shared.Update(updated);
			}
			shared = shared.Update(result);

			WriteLine("-> Sync.TargetProcessor(downloads for " + info.Path + ")");
			return shared;
		}

		private static async Task<Dictionary<long, FileInfo>> DownloadIfDifferent(FolderInfo compta, IEnumerable<FileInfo> files, IDictionary<string, string> exchangeFiles, string folderId, SyncEngine engine, string mandateId, MandateType mandateType, bool force, CancellationToken ct)
		{
			List<FileInfo> filesInRange = new();
			foreach (FileInfo file in files)
			{
				Mandate.Model.Date.DateRange range = Sync.Client.ExchangeFiles.CresusFileIO.LongShortUtils.ExtractDate(file.ItemName);
				if (Mandate.Model.Date.DateRange.Overlap(compta.DateRange, range))
				{
					filesInRange.Add(file);
				}
			}

			Dictionary<long, FileInfo> folderFilesByName = new();
			foreach (FileInfo file in filesInRange)
			{
				uint checksum = 0;
				bool exist = exchangeFiles.Keys.Contains(file.ItemName.ToLowerInvariant());
				string filePath = "";
				if (exist)
				{
					filePath = exchangeFiles[file.ItemName.ToLowerInvariant()];
				}

				// A locked file leaves checksum at 0, but the download condition below also
				// requires the file to be unlocked, so it is not downloaded on this pass.
				if (exist && !ExchangeFileCheck.IsFileLocked(filePath))
				{
					using (FileStream stream = new(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					{
						checksum = await Utility.Crc32.Crc32.ComputeChecksum(stream);
					}
				}

				if ((!exist || file.Crc32 != checksum || force) && !ExchangeFileCheck.IsFileLocked(filePath))
				{
					folderFilesByName = await UploadDownload.Download(file, compta.Path, engine, folderFilesByName, folderId, mandateId, mandateType, ct);
				}
			}
			return folderFilesByName;
		}
	}
}
