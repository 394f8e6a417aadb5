/*
 * Builds a sharing mandate that describes the PE files found in one folder and passes it to the
 * exchange API. GenerateMandate lists the folder's .cre, .fac, .salx, .crb and .crx files and
 * keeps only the expected PE names. It turns each kept file into a FolderInfo whose processor type
 * follows the extension and whose date range is read from the file, except for pe.fac. All folders
 * go under one machine carrying the constructor's machine id, and Synchro sends the resulting
 * shared info to CreateOrUpdateExchanges.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Quanotra.Synchro.EntriesAccountFile;
using Quanotra.Synchro.ExchangeFile;
using Quanotra.Synchro.Model;
using Quanotra.Synchro.Processors.Common;
using Quanotra.Synchro.Utility.IO.Model;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;
using Obretec.Synchro.Model;
using FileInfo = Obretec.Synchro.Model.FileInfo;

namespace Quanotra.Synchro.Processor.PE;

public class CresusPEProcessor
{
	private readonly string PeFolderPath;
	private readonly IFileSystem FileSystem;
	private readonly Guid MachineId;
	private readonly ExchangeFile_API ExchangeApi;
	private readonly EntriesAccountFile_API EntriesAccount;

	public CresusPEProcessor(string peFolderPath, Guid machineId, IFileSystem fileSystem, ExchangeFile_API exchangeApi, EntriesAccountFile_API entriesAccount)
	{
		this.PeFolderPath = peFolderPath;
		this.FileSystem = fileSystem;
		this.MachineId = machineId;
		this.ExchangeApi = exchangeApi;
		this.EntriesAccount = entriesAccount;
	}

	public async Task Synchro()
	{
		MandateInfo mandate = await this.GenerateMandate()
			.ConfigureAwait(false);
		// Only the shared part of the mandate is sent; the connection and mandate id built by
		// GenerateMandate are not passed on.
		this.ExchangeApi.CreateOrUpdateExchanges(mandate.Shared, this.MachineId, true, null, null, this.EntriesAccount);
	}

	// Create the mandate with infos about files
	public async Task<MandateInfo> GenerateMandate()
	{
		// Get files
		string[] creFiles = await this.FileSystem.GetDirectoryFiles(this.PeFolderPath, "*.cre")
			.ConfigureAwait(false);
		string[] facFiles = await this.FileSystem.GetDirectoryFiles(this.PeFolderPath, "*.fac")
			.ConfigureAwait(false);
		string[] salxFiles = await this.FileSystem.GetDirectoryFiles(this.PeFolderPath, "*.salx")
			.ConfigureAwait(false);
		string[] crbFiles = await this.FileSystem.GetDirectoryFiles(this.PeFolderPath, "*.crb")
			.ConfigureAwait(false);
		string[] crxFiles = await this.FileSystem.GetDirectoryFiles(this.PeFolderPath, "*.crx")
			.ConfigureAwait(false);

		// Filter valid files
		Regex creRegex = new Regex(@"pe-\d{4}\.cre");
		Regex salxRegex = new Regex(@"pe-\d{4}\.salx");

		// The regexes are unanchored and tested against the full path, so pe-1234.cre matches
		// while pe-12.cre does not; the other types must be named exactly pe.fac, pe.crb or
		// pe.crx, ignoring case.
		var creFilteredFiles = creFiles.Where(f => creRegex.IsMatch(f));
		var facFilteredFiles = facFiles.Where(f => string.Equals(System.IO.Path.GetFileName(f), "pe.fac", StringComparison.OrdinalIgnoreCase));
		var salxFilteredFiles = salxFiles.Where(f => salxRegex.IsMatch(f));
		var crbFilteredFiles = crbFiles.Where(f => string.Equals(System.IO.Path.GetFileName(f), "pe.crb", StringComparison.OrdinalIgnoreCase));
		var crxFilteredFiles = crxFiles.Where(f => string.Equals(System.IO.Path.GetFileName(f), "pe.crx", StringComparison.OrdinalIgnoreCase));
		// Every non-accounting file goes into one list so that the second loop can pick a
		// processor from its extension.
		List<string> notCreFiles = facFilteredFiles.ToList();
		notCreFiles.AddRange(salxFilteredFiles.ToList());
		notCreFiles.AddRange(crbFilteredFiles.ToList());
		notCreFiles.AddRange(crxFilteredFiles.ToList());

		var folders = new List<FolderInfo>();

		// Accounting files
		foreach (string compta in creFilteredFiles)
		{
			var range = await CresusFileReader.GetRange(compta, this.FileSystem)
				.ConfigureAwait(false);
			string name = Path.GetFileNameWithoutExtension(compta);
			// Create a folder containing all the files of the compta
			var folder = new FolderInfo(ProcessorType.Compta, this.PeFolderPath, new List<FileInfo>(), name, "", null, range, AttachState.None, false);
			// Accounting folders get an empty file list, and an exception from GetRange here
			// propagates out of GenerateMandate, unlike in the loop below.
			folders.Add(folder);
		}

		// Accounting & Salary files, currencies & tauxusuel			
		foreach (string acus1File in notCreFiles)
		{
			string notComptaName = Path.GetFileNameWithoutExtension(acus1File);
			string ext = Path.GetExtension(acus1File);
			// pe.fac keeps CreditXml and a default range, because its extension matches no case of
			// the switch and no range is read for it.
			ProcessorType processor = ProcessorType.CreditXml;
			DateRange range = default(DateRange);
			try
			{
				switch (ext)
				{
					case ".salx":
						processor = ProcessorType.SalaireXml;
						range = await CresusFileReader.GetRange(acus1File, this.FileSystem).ConfigureAwait(false);
						break;
					case ".crb":
						processor = ProcessorType.BvrXml;
						range = await CresusFileReader.GetRange(acus1File, this.FileSystem).ConfigureAwait(false);
						break;
					case ".crx":
						processor = ProcessorType.ListeFactureXml;
						range = await CresusFileReader.GetRange(acus1File, this.FileSystem).ConfigureAwait(false);
						break;
				}
			}
			catch (System.Exception)
			{
				Trace.WriteLine("---- SyncClient : GestionPE catch ");
				// A file whose range cannot be read is skipped, so no folder is created for it.
				continue;
			}

			var files = new List<FileInfo>();
			// Get the files for exchange
			foreach (var file in this.EntriesAccount.GetInfosForExchange(acus1File))
			{
				string path = file.Value.LongFile;
				// Size stays zero; only the path, code and index come from the exchange infos.
				uint size = 0;
				long code = file.Value.Code;
				int index = file.Value.Index;
				FileInfo info = new FileInfo(path, size, null, 0, null, null, code, index, FileStatus.None, 0);
				files.Add(info);
			}
			// Create a folder for the file
			var folder = new FolderInfo(processor, this.PeFolderPath, files, notComptaName, "", null, range, AttachState.None, false);
			folders.Add(folder);
		}
		// Connection
		ConnectionInfo connexion = new ConnectionInfo("", "", null);

		// Create a new machine
		MachineInfo machine = new MachineInfo(this.MachineId, folders);

		// Create a space
		List<MachineInfo> machines = new List<MachineInfo>();
		machines.Add(machine);
		SharedInfo shared = new SharedInfo(machines, new List<string>());

		// Create a mandate
		string id = Guid.NewGuid().ToString();
		// The mandate id is a fresh random Guid, so it differs on each call.
		return new MandateInfo(connexion, shared, id, "", "", MandateType.Sharing, "crsync-7", BucketStatus.NotUpdated, new DateTime(), -1);
	}
}
