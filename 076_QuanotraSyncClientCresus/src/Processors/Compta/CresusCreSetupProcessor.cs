using Alririo.Localization;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Date;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus.Extractor;
using Quanotra.Sync.Client.Cresus.Processors.Model;
using Quanotra.Sync.Client.ExchangeFiles;
using Quanotra.Sync.Client.ExchangeFiles.CresusFileIO;
using Quanotra.Sync.Client.Exception;
using Quanotra.Utility;
using NGettext;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Sync.Common;
using FileInfo = Quanotra.Mandate.Model.Structure.FileInfo;

#pragma warning disable RECS0165

namespace Quanotra.Sync.Client.Cresus.Processors.Compta
{
	/// <summary>
	/// Attaches a .cre accounting file: requires a .crp beside it, refuses an accounting period
	/// that overlaps another Cre or Mch folder, then uploads the .crp and its currency files.
	/// </summary>
	public class CresusCreSetupProcessor : ISetupProcessor
	{
		private static readonly ICatalog Catalog = CatalogRepository.Default.GetCatalog<CresusCreSetupProcessor>(
			SyncConfiguration.Current.Culture);

		private readonly SyncEngine engine;
		private readonly ProcessorType type;

		public CresusCreSetupProcessor(SyncEngine engine, ProcessorType processorType)
		{
			this.engine = engine;
			this.type = processorType;
		}

		/// <summary>
		/// Method to add but not apply a file. we don't need to do a synchronization locally
		/// </summary>
		public async Task<SharedInfo> AttachFile(SharedInfo shared, string toAttachFile, bool fromCre, bool force,
			CancellationToken ct)
		{
			// A path that no longer exists is not an error; the shared state is returned
			// unchanged.
			if (File.Exists(toAttachFile))
			{
				var cresusFolder = Path.GetDirectoryName(toAttachFile);
				var cresusFileName = Path.GetFileNameWithoutExtension(toAttachFile);

				// we use the cre path instead of select a crp file by fearing spaces in
				// the file name. we know that we have a crp in the same folder.
				var crpFile = VerfiyCrpPresence(cresusFolder, cresusFileName);
				ComptaFileReader.ExtractSetupInformation(crpFile, out var range, out var tccFile);

				// Checked before any file is read or uploaded, so an overlapping period leaves the
				// store untouched.
				VerifyComptaPeriod(shared, range);

				var newFiles = await this.GenerateFileList(crpFile, tccFile, cresusFolder);

				var softwareId = CresusExtractor.GetSoftwareId(toAttachFile, false);
				var bucketUploadBatch = new Dictionary<string, string>();
				foreach (var newFile in newFiles)
				{
					var itemFile = Path.Combine(cresusFolder, newFile.ItemName);
					// Bucket keys are the software id and the item name joined by "-"; a repeated
					// item name overwrites the earlier entry rather than adding a second upload.
					bucketUploadBatch[softwareId + "-" + newFile.ItemName] = itemFile;
				}

				// The upload is started before the folder is added to the shared state and awaited
				// only afterwards, so both run together; if the upload fails, the new shared state
				// is not returned.
				var uploadingTask = this.engine.BucketAgent.UploadMultipleFiles(bucketUploadBatch, PrivateKeys.Prefix, ct);

				var folder = new FolderInfo(this.type, cresusFolder, newFiles, cresusFileName, softwareId, null, range);
				Trace.WriteLine("-> Sync.CreSetupProcessor(file " + toAttachFile + " attached)");
				var newShared = SetupProcessor.AddFolderToShared(shared, folder, this.engine.Host.MachineId);

				await uploadingTask;

				return newShared;
			}

			return shared;
		}

		public void VerifyComptaPeriod(SharedInfo shared, DateRange range)
		{
			// A null shared state has no folders to compare, so any period is accepted.
			if (shared != null)
			{
				foreach (var item in shared.Folders.Where(x => x.ProcessorType == ProcessorType.Cre || x.ProcessorType == ProcessorType.Mch))
				{
					if (DateRange.Overlap(range, item.DateRange))
					{
						throw new SyncException(CresusCreSetupProcessor.Catalog.GetString("You can't add multiple .cre for the same period ({0})", item.DateRange.ToString()));
					}
				}
			}
		}

		private string VerfiyCrpPresence(string cresusFolder, string cresusFileName)
		{
			var crpFileName = cresusFileName + ".crp";
			var crpFile = Path.Combine(cresusFolder, crpFileName);
			if (File.Exists(crpFile))
			{
				return crpFile;
			}
			else
			{
				// ThrowException throws itself, so this throw is never reached; it only lets the
				// compiler accept the branch.
				throw ThrowException(cresusFileName);
			}
		}

		private async Task<IEnumerable<FileInfo>> GenerateFileList(string crpFile, string tccFile, string path)
		{
			var newFiles = new List<FileInfo>();
			// The .crp is always the first entry; currency files follow only when the .crp names
			// one.
			var newCrpFile = await FileInfoBuilder.Create(crpFile, this.engine.Host.MachineId);
			newFiles.Add(newCrpFile);

			// Scan directory, files and sub directory
			// Read all the file and check if tccName is in the file path.
			if (!string.IsNullOrEmpty(tccFile))
			{
				// Only file names matched by the resolver against the name read from the .crp are
				// added.
				var addFiles = CurrencyFileResolver.FilterAll(Directory.GetFiles(path), tccFile);
				foreach (var file in addFiles)
				{
					var tmpFile = Path.Combine(path, file);
					var tmpNewFile = await FileInfoBuilder.Create(tmpFile, this.engine.Host.MachineId);
					newFiles.Add(tmpNewFile);
				}
			}

			return newFiles;
		}

		private ArgumentException ThrowException(string cresusFileName)
		{
			throw new SyncException(CresusCreSetupProcessor.Catalog.GetString("Compta {0} missing .crp file", cresusFileName),
				ErrorCode.NoCrp);
		}
	}
}
