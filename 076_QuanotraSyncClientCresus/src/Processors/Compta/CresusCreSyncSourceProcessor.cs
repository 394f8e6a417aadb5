/*
 * Synchronizes one attached Cresus accounting folder from the local disk. SyncFolder copies the
 * folder's recorded files into creFiles, then checks the .crp file and the currency files it
 * names. A file whose checksum changed, or that was not recorded before, is added to an upload
 * batch, and its entry in creFiles is updated or added. The method then re-reads the accounting
 * period and checks it against the other Cre and Mch folders. It returns the updated shared info
 * together with the batch, and uploads nothing itself.
 */
using Alririo.Localization;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Date;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus.Processors.Model;
using Quanotra.Sync.Client.ExchangeFiles;
using Quanotra.Sync.Client.ExchangeFiles.CresusFileIO;
using Quanotra.Sync.Client.Exception;
using Quanotra.Utility;
using Quanotra.Utility.Crc32;
using NGettext;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Sync.Common;
using FileInfo = Quanotra.Mandate.Model.Structure.FileInfo;

namespace Quanotra.Sync.Client.Cresus.Processors.Compta
{
	public class CresusCreSyncSourceProcessor : ISyncProcessor
	{
		private static readonly ICatalog Catalog = CatalogRepository.Default.GetCatalog<CresusCreSyncSourceProcessor>(
			SyncConfiguration.Current.Culture);

		private readonly SyncEngine engine;

		/// <summary>
		/// The file list being built during one SyncFolder call; the helper methods below read and
		/// change it.
		/// </summary>
		private List<FileInfo> creFiles;

		public CresusCreSyncSourceProcessor(SyncEngine engine)
		{
			this.engine = engine;
		}

		public async Task<IProcessorResponse> SyncFolder(SharedInfo shared, FolderInfo folder, string mandateId, MandateType mandateType, CancellationToken ct, bool force = false)
		{
			// set creFiles
			this.creFiles = new List<FileInfo>();
			foreach (var item in folder.Files)
			{
				this.creFiles.Add(item);
			}

			// The extension is lowercased, so "Ledger.CRP" also matches; the result is null when
			// no .crp is recorded.
			var crpInfo = folder.Files.Where(item => this.GetItemExtension(folder.Path, item.ItemName).Equals(".crp")).FirstOrDefault();

			var bucketUploadBatch = new Dictionary<string, string>();

			string crpPath = null;

			if (crpInfo != null)
			{
				crpPath = Path.Combine(folder.Path, crpInfo.ItemName);
				// A locked .crp is skipped on this pass, and its recorded entry stays unchanged.
				if (!ExchangeFileCheck.IsFileLocked(crpPath))
				{
					var crpNewInfo = await FileInfoBuilder.Create(crpPath, this.engine.Host.MachineId);
					// Only a changed checksum causes an upload; the batch key is the folder id, a
					// dash and the item name, e.g. "abc-ledger.crp".
					if (crpInfo.Crc32 != crpNewInfo.Crc32)
					{
						bucketUploadBatch[folder.Id + "-" + crpInfo.ItemName] = crpPath;
						this.creFiles = UploadDownload.UpdateFolderFileWithChangeSet(this.creFiles, crpPath, crpNewInfo.ItemName, folder.Id, mandateId, mandateType, crpInfo, crpNewInfo.Crc32, this.engine).ToList();
					}
				}
			}

			if (crpInfo == null)
			{
				// With no recorded .crp, the name comes from the folder's file name: "ledger.cre"
				// or "ledger" both give "ledger.crp". It is added only if that file exists.
				var crp = Path.ChangeExtension(folder.FileName, ".crp");
				crpPath = Path.Combine(folder.Path, crp);
				if (File.Exists(crpPath))
				{
					bucketUploadBatch[folder.Id + "-" + crp] = crpPath;
					await this.AddCreFileInfo(crpPath);
				}
			}

			// While the .crp is locked, the recorded currency entries are neither updated nor
			// removed.
			if (!ExchangeFileCheck.IsFileLocked(crpPath))
			{
				var tccFile = ComptaFileReader.GetTcc(crpPath);

				if (!string.IsNullOrEmpty(tccFile))
				{
					// Candidates are the folder's top-level files only, filtered by the currency
					// file name read from the .crp.
					var tccFiles = CurrencyFileResolver.FilterAll(Directory.GetFiles(folder.Path), tccFile);

					var folderTccFiles = folder.Files.Where(f => f.IsTcc());

					// 	Check each tcc 
					foreach (var tmptccFileConverted in tccFiles)
					{
						// Matching is by bare file name. A recorded currency entry with no file on
						// disk stays in the list.
						var folderTcc = folderTccFiles.FirstOrDefault(t => t.ItemName.Equals(Path.GetFileName(tmptccFileConverted)));
						if (folderTcc != null)
						{
							uint remoteCrcTcc;
							// FileShare.ReadWrite lets the checksum be read while another program
							// has the file open for writing.
							using (var stream = new FileStream(tmptccFileConverted, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
							{
								remoteCrcTcc = await Quanotra.Utility.Crc32.Crc32.ComputeChecksum(stream).ConfigureAwait(false);
							}
							if (remoteCrcTcc != folderTcc.Crc32)
							{
								// A changed currency file is recorded with its new checksum and
								// uploaded, like a new one.
								bucketUploadBatch[folder.Id + "-" + folderTcc.ItemName] = tmptccFileConverted;
								this.creFiles = UploadDownload.UpdateFolderFile(this.creFiles, folderTcc.ItemName, mandateType, folderTcc, remoteCrcTcc, this.engine).ToList();
							}
						}
						else
						{
							await this.AddCreFileInfo(tmptccFileConverted);
							bucketUploadBatch[folder.Id + "-" + Path.GetFileName(tmptccFileConverted)] = tmptccFileConverted;
						}
						Trace.WriteLine("-> Sync.CreSourceProcessor(update " + folder.Id + "-" + Path.GetFileName(tmptccFileConverted) + ")");
					}
				}
				else
				{
					// Special case. if the crp doesn't content tcc file, we remove currency files.
					this.RemoveTccFromCreFileInfo(folder);
				}
			}

			// update setup information
			ComptaFileReader.ExtractSetupInformation(Path.Combine(folder.Path, folder.FileName + ".crp"), out var range, out var fileReary);
			// The period is read again on every sync. When it changed, the new range is checked,
			// and an overlap throws before any response is built.
			if (!folder.DateRange.Equals(range))
			{
				folder = folder.With(null, null, null, null, null, range);
				this.VerifyComptaPeriod(shared, range, folder.Id);
			}

			// The new file list replaces the folder's files, and the folder is written into the
			// local machine's entry of the shared info.
			var machine = shared.GetLocal(this.engine.Host.MachineId);
			folder = folder.Apply(this.creFiles);
			machine = machine.Update(folder);
			shared = shared.Update(machine);
			var response = new SourceResponse(shared, bucketUploadBatch);

			return response;
		}

		/// <summary>
		/// Throws on the first Cre or Mch folder whose period overlaps range; a null shared skips
		/// the check.
		/// </summary>
		public void VerifyComptaPeriod(SharedInfo shared, DateRange range, string folderId)
		{
			if (shared != null)
			{
				foreach (var folder in shared.Folders.Where(x => x.ProcessorType == ProcessorType.Cre || x.ProcessorType == ProcessorType.Mch))
				{
					// The folder itself (folderId, on any machine) is not compared with its new period.
					if (folder.Id != folderId && DateRange.Overlap(range, folder.DateRange))
					{
						throw new SyncException(CresusCreSyncSourceProcessor.Catalog.GetString("You can't have multiple .cre for the same period ({0})", range.ToString()));
					}
				}
			}
		}

		/// <summary>
		/// Appends without checking for an existing entry of the same name.
		/// </summary>
		private async Task AddCreFileInfo(string newFilePath)
		{
			var newFile = await FileInfoBuilder.Create(newFilePath, this.engine.Host.MachineId);
			this.creFiles.Add(newFile);
		}

		/// <summary>
		/// Used when the .crp names no currency file, so no currency entries should remain in the
		/// list.
		/// </summary>
		private void RemoveTccFromCreFileInfo(FolderInfo folder)
		{
			foreach (var item in folder.Files.Where(f => f.IsTcc()))
			{
				this.creFiles.Remove(item);
			}
		}

		/// <summary>
		/// The result includes the dot and is lowercase, or empty when the name has no extension.
		/// </summary>
		private string GetItemExtension(string folderPath, string itemName)
		{
			return Path.GetExtension(Path.Combine(folderPath, itemName)).ToLowerInvariant();
		}
	}
}
