// Stand-in for the local synchro service: SYNC_ATTACH, SYNC_DETACH and SYNC_SYNC_MANDATE on 127.0.0.1, over the local mandate catalog and the exchange side-files.
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;
using Obretec.Synchro.Model;
using Quanotra.Amandine.Mandate.Editor;
using Quanotra.Synchro.EntriesAccountFile;
using Quanotra.Synchro.ExchangeFile;
using Quanotra.Synchro.Mandatheque.Store.Storage;
using Quanotra.Synchro.Utility.IO.Platform.Win32;
using Stubs;

namespace SynchroService
{
	/// <summary>
	/// Keeps the folders attached to each mandate in the catalog that 017's MandateStorage reads
	/// (&lt;local app data&gt;/Quanotra/Cresus Synchro/Catalog/&lt;id&gt;.json), under this machine's id.
	/// </summary>
	public sealed class SynchroServer
	{
		// FullName and FileExt are computed (and throw for kinds without a file extension): not stored.
		private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
		{
			WriteIndented = true,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver
			{
				Modifiers = { info => { if (info.Type == typeof(FolderInfo)) { info.Properties.Remove(info.Properties.First(p => p.Name == "FullName")); info.Properties.Remove(info.Properties.First(p => p.Name == "FileExt")); } } }
			}
		};

		private readonly LoopbackHttpServer http;
		private readonly FileSystem fileSystem = new FileSystem();

		public SynchroServer(int port)
		{
			this.http = new LoopbackHttpServer(port, context => this.Handle(context));
		}

		public static void Main(string[] args)
		{
			var setting = args.FirstOrDefault(a => a.StartsWith("--port="))?.Substring(7) ?? Environment.GetEnvironmentVariable("SYNCHRO_PORT") ?? "8099";
			var server = new SynchroServer(int.Parse(setting));
			server.Start();
			Console.WriteLine($"Synchro service on http://127.0.0.1:{setting}/");
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start() => this.http.Start();

		private async Task Handle(HttpListenerContext context)
		{
			var status = HttpStatusCode.OK;
			var answer = "";
			try
			{
				var request = JsonNode.Parse(await new StreamReader(context.Request.InputStream).ReadToEndAsync());
				var storage = new MandateStorage(this.fileSystem);
				var entries = new EntriesAccountFile_API(this.fileSystem);
				var mandate = await storage.Load((string)request["id"]) ?? throw new KeyNotFoundException("Unknown mandate " + request["id"]);
				var machineId = await new MachineReader(this.fileSystem).GetMachineId();
				var machine = mandate.Shared.Machines.FirstOrDefault(m => m.MachineId == machineId) ?? new MachineInfo(machineId, new List<FolderInfo>());
				switch (context.Request.Url.AbsolutePath.Trim('/'))
				{
					case "SYNC_ATTACH":
						foreach (var file in request["files"].AsArray().Select(f => (string)f))
						{
							machine = machine.AddFolder(new FolderInfo(GetProcessorType(Path.GetExtension(file)), Path.GetDirectoryName(file), null, Path.GetFileNameWithoutExtension(file), (await GetDocumentId(file)).ToString(), null, default, AttachState.None, false));
						}
						break;
					case "SYNC_DETACH":
						var detached = request["file"];
						var processor = (string)detached["processor"] == "Crb" ? ProcessorType.BvrXml : Enum.Parse<ProcessorType>((string)detached["processor"]);
						machine = machine.With(machine.Folders.Where(f => !(f.ProcessorType == processor && f.Path == (string)detached["folder"] && f.FileName == (string)detached["files"])));
						break;
					case "SYNC_SYNC_MANDATE":
						// As CresusPEProcessor does for a GestionPE folder: the database's exchange files become its folder's files.
						var database = (string)request["database"]["path"];
						machine = machine.With(machine.Folders.Select(f => Path.Combine(f.Path, f.FullName) != database ? f : f.UpdateFiles(entries.GetInfosForExchange(database).Select(e => new Obretec.Synchro.Model.FileInfo(e.Value.LongFile, 0, machineId, mandate.SequenceId + 1, null, null, e.Value.Code, e.Value.Index, FileStatus.None)))));
						break;
					default:
						throw new NotSupportedException(context.Request.Url.AbsolutePath);
				}

				mandate = new MandateInfo(mandate.Connection, mandate.Shared.UpdateMachine(machine), mandate.Id, mandate.Name, mandate.Description, mandate.Type, mandate.FileSignature, mandate.Status, DateTime.UtcNow, mandate.SequenceId + 1);
				File.WriteAllText(Path.Combine(storage.CatalogFolder, mandate.Id + ".json"), JsonSerializer.Serialize(mandate, Options));
				// Each attached file's side-file then links its partners' exchange files.
				new ExchangeFile_API(this.fileSystem).CreateOrUpdateExchanges(mandate.Shared, machineId, true, null, null, entries);
			}
			catch (Exception e)
			{
				status = HttpStatusCode.InternalServerError;
				answer = e.Message;
			}

			context.Response.StatusCode = (int)status;
			using (var writer = new StreamWriter(context.Response.OutputStream))
			{
				await writer.WriteAsync(answer);
			}
		}

		/// <summary>
		/// A .crb holds its document id as JSON (DocumentId); other accounting files are read by AmandineClient.
		/// </summary>
		private static async Task<Guid> GetDocumentId(string file)
		{
			if (Path.GetExtension(file) == ".crb")
			{
				return Guid.Parse((string)JsonNode.Parse(File.ReadAllText(file))["DocumentId"]);
			}

			return await AmandineClient.GetFileGuid(file);
		}

		private static ProcessorType GetProcessorType(string extension)
		{
			switch (extension)
			{
				case ".crb": return ProcessorType.BvrXml;
				case ".nmc": return ProcessorType.Nmc;
				case ".salx": return ProcessorType.SalaireXml;
				case ".fac": return ProcessorType.CreditXml;
				case ".crx": return ProcessorType.ListeFactureXml;
				default: return ProcessorType.Compta;
			}
		}
	}
}
