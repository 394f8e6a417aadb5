using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Quanotra.Banking.Shell.Backend;
using Quanotra.Synchro.ExchangeFile;
using Quanotra.Synchro.Utility.IO.Platform.Win32;
using SynchroService;
using Xunit;

namespace Quanotra.Banking.Shell.Accounting.Tests
{
	/// <summary>
	/// Starts the shell as the program does, the synchro stand-in on a free port, and loads an
	/// issuer whose accounting file belongs to a mandate of the local catalog.
	/// </summary>
	public sealed class ShellFixture
	{
		/// <summary>
		/// A 2024 ledger's plan (.crp): bank 1020, sales 3200, balance 9100.
		/// </summary>
		public static readonly string Plan2024 = string.Join("\r\n", "FLAGS=536870912", "DATEBEG=01.01.2024", "DATEEND=31.12.2024", "REFCURRENCY=CHF",
			"BEGIN=LANGUAGES", "ENTRY", "NUM=1", "ISOCODE=fr", "END=LANGUAGES",
			"BEGIN=COMPTES", "ENTRY", "NUM=1020", "NAME=Banque", "STATUS=0", "CAT=2", "BOUCLE=9100", "ENTRY", "NUM=3200", "NAME=Ventes", "STATUS=0", "CAT=16", "ENTRY", "NUM=9100", "NAME=Bilan", "STATUS=0", "CAT=32", "END=COMPTES");

		public readonly HttpClient Client = new HttpClient();
		public const string Iban = "CH9300762011623852957";
		public readonly BlockingCollection<string> Callbacks = new BlockingCollection<string>();
		public readonly Guid InstanceId = Guid.NewGuid();
		public readonly string Issuer = Guid.NewGuid().ToString("N");
		public readonly string DataPath = Directory.CreateTempSubdirectory().FullName;
		public readonly string CatalogFile;
		public readonly string CatalogText;
		public readonly string SynchroUrl;
		public readonly string CallbackUrl;

		public ShellFixture()
		{
			var appData = Directory.CreateTempSubdirectory().FullName;
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", appData);
			var catalog = Directory.CreateDirectory(Path.Combine(appData, "Quanotra", "Cresus Synchro", "Catalog")).FullName;
			this.CatalogFile = Path.Combine(catalog, "M1.json");
			var machineId = Guid.NewGuid();
			File.WriteAllText(Path.Combine(appData, "Quanotra", "CresusUpdater (global).settings"), "machine:" + machineId);
			File.WriteAllText(Path.Combine(this.DataPath, "acme.cre"), $"*E7BCA81D14CD457E818CDB8578E14C8D*<FileDescription><File id=\"{this.Issuer}\" /></FileDescription>");
			File.WriteAllText(Path.Combine(this.DataPath, "acme.crp"), Plan2024);
			this.CatalogText = "{\"Id\":\"M1\",\"Name\":\"Acme\",\"Type\":0,\"Shared\":{\"UserEmails\":[],\"Machines\":[{\"MachineId\":\"" + machineId
				+ "\",\"Folders\":[{\"ProcessorType\":0,\"Path\":\"" + this.DataPath + "\",\"FileName\":\"acme\",\"Id\":\"" + this.Issuer + "\"}]}]}}";
			File.WriteAllText(this.CatalogFile, this.CatalogText);

			var port = FreePort();
			new SynchroServer(port).Start();
			this.SynchroUrl = $"http://127.0.0.1:{port}/";

			// The pay server's bank lookup (setting BankHelperIbanUrl) is answered by this test's listener.
			var root = $"http://127.0.0.1:{FreePort()}/";
			var config = Directory.CreateTempSubdirectory().FullName;
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
			File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(config, "Quanotra", "Banking")).FullName, "Banking.config"), $"{{\"BankHelperIbanUrl\":\"{root}pay/iban/\",\"BankHelperUpdatesUrl\":\"{root}pay/updates/\"}}");
			const string Bank = "{\"Bic\":\"UBSWCHZH80A\",\"Iid\":\"762\",\"PC\":\"\",\"Name\":\"Test Bank\",\"ShortName\":\"TB\",\"Address\":{\"Street\":\"Bahnhofstrasse 1\",\"Zip\":\"8001\",\"Town\":\"Zurich\",\"CountryCode\":\"CH\"}}";

			AppInitializer.Instance.Initialize();
			ProgramOptions.Instance.CommunicationProtocol = CommunicationProtocol.Http;
			HttpBackendModule.Instance.Start(this.InstanceId, null, null);
			this.CallbackUrl = root + "callback/";
			var listener = new HttpListener();
			listener.Prefixes.Add(root);
			listener.Start();
			Task.Run(() =>
			{
				while (listener.IsListening)
				{
					var context = listener.GetContext();
					if (context.Request.Url.AbsolutePath.StartsWith("/pay/iban/"))
					{
						context.Response.OutputStream.Write(Encoding.UTF8.GetBytes($"{{\"Status\":\"OK\",\"StatusCode\":100,\"Iban\":\"{Iban}\",\"MainBank\":{Bank},\"BankBranch\":{Bank}}}"));
					}
					else if (context.Request.Url.AbsolutePath.StartsWith("/pay/updates/"))
					{
						context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("{\"Status\":\"OK\",\"StatusCode\":100,\"FormatVersion\":\"5\",\"Revision\":1,\"AvailableChannels\":[]}"));
					}
					else
					{
						this.Callbacks.Add(new StreamReader(context.Request.InputStream).ReadToEnd());
					}
					context.Response.Close();
				}
			});
			Assert.Contains("\"Type\": \"Completed\"", this.Exec("LoadIssuer", ""));
		}

		/// <summary>
		/// Sends a command and answers its last response (Completed or Error).
		/// </summary>
		public string Exec(string type, string fields, string issuer = null, string dataPath = null, string filePath = null)
		{
			issuer = issuer ?? this.Issuer;
			dataPath = dataPath ?? this.DataPath;
			filePath = filePath ?? $"{this.DataPath}/acme.cre";
			var command = $"{{\"Type\":\"{type}\",\"Identification\":\"{Guid.NewGuid()}\",\"Context\":{{\"InstanceId\":\"{this.InstanceId}\"}},{fields}"
				+ $"\"UserConfig\":{{\"Issuer\":\"{issuer}\",\"Url\":\"{this.CallbackUrl}\",\"DataPath\":\"{dataPath}\",\"FilePath\":\"{filePath}\",\"Locale\":\"fr-CH\"}}}}";
			var sent = this.Client.PostAsync(HttpServerConfigManager.Instance.GetFullRoute("exec"), new StringContent(command, Encoding.UTF8)).Result;
			Assert.Equal(HttpStatusCode.OK, sent.StatusCode);
			string callback;
			do
			{
				Assert.True(this.Callbacks.TryTake(out callback, TimeSpan.FromSeconds(60)));
			}
			while (!callback.Contains("\"Type\": \"Completed\"") && !callback.Contains("\"Type\": \"Error\""));
			return callback;
		}

		/// <summary>
		/// Answers the rows of a Views table (the Reconciliation tables among them).
		/// </summary>
		public Newtonsoft.Json.Linq.JArray View(string table, string issuer, string dataPath)
		{
			var query = $"{{\"Type\":\"Views\",\"QueryId\":\"{Guid.NewGuid()}\",\"Issuer\":\"{issuer}\",\"Context\":{{\"InstanceId\":\"{this.InstanceId}\"}},\"ResultUrl\":\"{this.CallbackUrl}\",\"DataPath\":\"{dataPath}\",\"Table\":\"{table}\",\"Count\":false,\"Page\":0,\"ItemsPerPage\":50}}";
			this.Client.PostAsync(HttpServerConfigManager.Instance.GetFullRoute("query"), new StringContent(query, Encoding.UTF8)).Wait();
			// Each row comes as one Data message, then QueryCompleted.
			var rows = new Newtonsoft.Json.Linq.JArray();
			while (true)
			{
				Assert.True(this.Callbacks.TryTake(out var result, TimeSpan.FromSeconds(60)));
				var message = Newtonsoft.Json.Linq.JObject.Parse(result);
				if ((string)message["Type"] == "QueryCompleted")
				{
					return rows;
				}
				if ((string)message["Type"] == "Data")
				{
					rows.Add(Newtonsoft.Json.Linq.JObject.Parse((string)message["Data"]));
				}
			}
		}

		private static int FreePort()
		{
			var socket = new TcpListener(IPAddress.Loopback, 0);
			socket.Start();
			var port = ((IPEndPoint)socket.LocalEndpoint).Port;
			socket.Stop();
			return port;
		}
	}

	public sealed class ShellAccountingTests : IClassFixture<ShellFixture>
	{
		private readonly ShellFixture shell;

		public ShellAccountingTests(ShellFixture shell)
		{
			this.shell = shell;
		}

		/// <summary>
		/// Activation writes the .crb and attaches it to the mandate through the synchro service;
		/// CheckSynchro attaches it again once it is detached elsewhere; reaccounting writes the
		/// exchange file, which the synchro service links to the ledger; deactivation detaches the .crb.
		/// </summary>
		[Fact]
		public void ReconciliationActivationAttachesSynchronisesAndDetachesTheCrb()
		{
			var synchroUrl = $"\"SynchroUrl\":\"{this.shell.SynchroUrl}\",";
			Assert.Contains("\"Type\": \"Completed\"", this.shell.Exec("SetReconciliationActivation", "\"Enabled\":true," + synchroUrl));
			Assert.True(File.Exists(Path.Combine(this.shell.DataPath, "acme.crb")));
			Assert.Contains("\"ProcessorType\": 4", File.ReadAllText(this.shell.CatalogFile));

			File.WriteAllText(this.shell.CatalogFile, this.shell.CatalogText);
			Assert.Contains("\"Type\": \"Completed\"", this.shell.Exec("CheckSynchro", synchroUrl));
			Assert.Contains("\"ProcessorType\": 4", File.ReadAllText(this.shell.CatalogFile));

			Assert.Contains("\"Type\": \"Completed\"", this.shell.Exec("ModifyReconciliationStartingDate", "\"StartingDate\":\"2024-01-01\","));
			Assert.Contains("\"Type\": \"Completed\"", this.shell.Exec("CheckAccountingPlanTemplates", ""));
			Assert.Contains("\"Type\": \"Completed\"", this.shell.Exec("ReaccountAllTransactions", synchroUrl));
			var link = Assert.Single(new ExchangeFile_API(new FileSystem()).ReadExchange(Path.Combine(this.shell.DataPath, "acme.cre"), true));
			Assert.Equal("acme (01-01-2024 ~ 31-12-2024).ecb", link.Path);

			Assert.Contains("\"Type\": \"Completed\"", this.shell.Exec("SetReconciliationActivation", "\"Enabled\":false," + synchroUrl));
			Assert.DoesNotContain("\"ProcessorType\": 4", File.ReadAllText(this.shell.CatalogFile));
		}

		/// <summary>
		/// The starting date reaches the issuer's settings.
		/// </summary>
		[Fact]
		public void ReconciliationStartingDateIsStored()
		{
			var synchroUrl = $"\"SynchroUrl\":\"{this.shell.SynchroUrl}\",";
			Assert.Contains("\"Type\": \"Completed\"", this.shell.Exec("SetReconciliationActivation", "\"Enabled\":true," + synchroUrl));
			Assert.Contains("\"Type\": \"Completed\"", this.shell.Exec("ModifyReconciliationStartingDate", "\"StartingDate\":\"2024-03-01\","));
			var query = $"{{\"Type\":\"Settings\",\"QueryId\":\"{Guid.NewGuid()}\",\"Issuer\":\"{this.shell.Issuer}\",\"Context\":{{\"InstanceId\":\"{this.shell.InstanceId}\"}},\"ResultUrl\":\"{this.shell.CallbackUrl}\",\"DataPath\":\"{this.shell.DataPath}\",\"Field\":\"Reconciliation.StartingDate\"}}";
			this.shell.Client.PostAsync(HttpServerConfigManager.Instance.GetFullRoute("query"), new StringContent(query, Encoding.UTF8)).Wait();
			string result;
			do
			{
				Assert.True(this.shell.Callbacks.TryTake(out result, TimeSpan.FromSeconds(60)));
			}
			while (!result.Contains("\"Type\": \"Data\""));
			Assert.Contains("2024-03-01", result);
		}

		/// <summary>
		/// A GestionPE folder is its own mandate: its accounting plan becomes a template, and
		/// reaccounting writes the exchange file that CresusPEProcessor links to the ledger in-process.
		/// </summary>
		[Fact]
		public void GestionPEMandateIsReaccountedAndSynchronised()
		{
			var (exec, folder) = this.LoadGestionPE();
			exec("ReaccountAllTransactions", "");
			var exchange = Path.Combine(folder, "pe (01-01-2024 ~ 31-12-2024).ecb");
			Assert.True(File.Exists(exchange));
			var link = Assert.Single(new ExchangeFile_API(new FileSystem()).ReadExchange(Path.Combine(folder, "pe-2024.cre"), true));
			Assert.Equal("pe (01-01-2024 ~ 31-12-2024).ecb", link.Path);
		}

		/// <summary>
		/// Statement transactions are set up for accounting, reconciled into the exchange file,
		/// unreconciled, removed, restored and deleted.
		/// </summary>
		[Fact]
		public void TransactionsAreReconciledRemovedRestoredAndDeleted()
		{
			var (exec, folder) = this.LoadGestionPE();
			var (issuer, dataPath) = (this.peIssuer, this.peDataPath);
			exec("SetIbanAccount", "\"Account\":{\"Type\":\"Iban\",\"Identification\":\"" + Guid.NewGuid() + "\",\"Title\":\"Main\",\"Iban\":\"CH9300762011623852957\",\"Currency\":\"CHF\",\"OwnerName\":\"Acme SA\"},");
			exec("Synchronize", $"\"Online\":false,\"Files\":[{{\"FileName\":\"stmt.xml\",\"Content\":\"{Convert.ToBase64String(Encoding.UTF8.GetBytes(Camt053))}\"}}],");
			var pending = this.shell.View("PendingTransactions", issuer, dataPath);
			Assert.Equal(2, pending.Count);
			var credit = (string)pending.Single(t => (decimal)t["Amount"] == 250.50m)["Identification"];
			var fee = (string)pending.Single(t => (decimal)t["Amount"] == 20.00m)["Identification"];

			exec("ModifyReconciliationTransactionsCustomManagement", $"\"TransactionsIds\":[{{\"Item1\":\"{fee}\"}}],\"CustomManagement\":\"KeepedPending\",");
			exec("ModifyReconciliationTransaction", $"\"Id\":\"{credit}\",\"TransactionType\":\"UnknownCredit\",\"CustomManagement\":\"Automatic\",\"CustomTransitAccount\":\"3200\",\"CustomAssetsAccount\":\"1020\",\"AccountingTextType\":\"Communication\",");
			exec("Reconciliate", $"\"All\":false,\"TransactionsIds\":[{{\"Item1\":\"{credit}\"}}],");
			Assert.Single(this.shell.View("ReconciliatedTransactions", issuer, dataPath));
			var exchange = Path.Combine(folder, "pe (01-01-2024 ~ 31-12-2024).ecb");
			Assert.Contains("\tC\t250.50\t", File.ReadAllText(exchange));
			exec("DeaccountAllTransactions", "");
			Assert.DoesNotContain("250.50", File.ReadAllText(exchange));
			exec("ReaccountAllTransactions", "");
			Assert.Contains("\tC\t250.50\t", File.ReadAllText(exchange));

			exec("UnreconciliateTransactions", $"\"TransactionsIds\":[{{\"Item1\":\"{credit}\"}}],");
			Assert.Equal(2, this.shell.View("PendingTransactions", issuer, dataPath).Count);
			var both = $"\"TransactionsIds\":[{{\"Item1\":\"{credit}\"}},{{\"Item1\":\"{fee}\"}}],";
			exec("RemoveReconciliationTransactions", both);
			Assert.Equal(2, this.shell.View("RemovedTransactions", issuer, dataPath).Count);
			exec("RestoreReconciliationTransactions", $"\"TransactionsIds\":[{{\"Item1\":\"{fee}\"}}],");
			Assert.Single(this.shell.View("PendingTransactions", issuer, dataPath));
			exec("DeleteReconciliationTransactions", $"\"TransactionsIds\":[{{\"Item1\":\"{credit}\"}}],");
			Assert.Empty(this.shell.View("RemovedTransactions", issuer, dataPath));
		}

		private string peIssuer;
		private string peDataPath;

		/// <summary>
		/// Loads an issuer whose file lies in a GestionPE folder with a 2024 ledger and its plan,
		/// with reconciliation enabled from 2024; answers a command sender that expects Completed.
		/// </summary>
		private (Action<string, string> Exec, string Folder) LoadGestionPE()
		{
			const string Marker = "*E7BCA81D14CD457E818CDB8578E14C8D*";
			var issuer = this.peIssuer = Guid.NewGuid().ToString("N");
			var folder = Directory.CreateTempSubdirectory().FullName;
			var dataPath = this.peDataPath = Directory.CreateTempSubdirectory().FullName;
			var filePath = Path.Combine(folder, "pe.crb");
			File.WriteAllText(Path.Combine(folder, "pe.ini"), "// Generated automatically by GestionPE\n");
			File.WriteAllText(Path.Combine(folder, "pe-2024.cre"), "bin" + Marker + $"<FileDescription><File id=\"{issuer}\"/></FileDescription>rest");
			File.WriteAllText(Path.Combine(folder, "pe-2024.crp"), ShellFixture.Plan2024);
			Action<string, string> exec = (type, fields) => Assert.Contains("\"Type\": \"Completed\"", this.shell.Exec(type, fields, issuer, dataPath, filePath));
			exec("LoadIssuer", "");
			exec("SetReconciliationActivation", "\"Enabled\":true,");
			exec("ModifyReconciliationStartingDate", "\"StartingDate\":\"2024-01-01\",");
			exec("CheckAccountingPlanTemplates", "");
			return (exec, folder);
		}

		private const string Camt053 = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Document xmlns=\"urn:iso:std:iso:20022:tech:xsd:camt.053.001.04\"><BkToCstmrStmt>"
			+ "<GrpHdr><MsgId>S1</MsgId><CreDtTm>2024-03-01T06:00:00</CreDtTm></GrpHdr><Stmt><Id>S1</Id><ElctrncSeqNb>7</ElctrncSeqNb><CreDtTm>2024-03-01T06:00:00</CreDtTm>"
			+ "<Acct><Id><IBAN>CH9300762011623852957</IBAN></Id><Ccy>CHF</Ccy></Acct>"
			+ "<Bal><Tp><CdOrPrtry><Cd>OPBD</Cd></CdOrPrtry></Tp><Amt Ccy=\"CHF\">1000.00</Amt><CdtDbtInd>CRDT</CdtDbtInd><Dt><Dt>2024-02-01</Dt></Dt></Bal>"
			+ "<Bal><Tp><CdOrPrtry><Cd>CLBD</Cd></CdOrPrtry></Tp><Amt Ccy=\"CHF\">1230.50</Amt><CdtDbtInd>CRDT</CdtDbtInd><Dt><Dt>2024-02-29</Dt></Dt></Bal>"
			+ "<Ntry><Amt Ccy=\"CHF\">250.50</Amt><CdtDbtInd>CRDT</CdtDbtInd><Sts>BOOK</Sts><BookgDt><Dt>2024-02-10</Dt></BookgDt><AcctSvcrRef>S1-1</AcctSvcrRef>"
			+ "<BkTxCd><Domn><Cd>PMNT</Cd><Fmly><Cd>RCDT</Cd><SubFmlyCd>DMCT</SubFmlyCd></Fmly></Domn></BkTxCd><AddtlNtryInf>Invoice 42</AddtlNtryInf></Ntry>"
			+ "<Ntry><Amt Ccy=\"CHF\">20.00</Amt><CdtDbtInd>DBIT</CdtDbtInd><Sts>BOOK</Sts><BookgDt><Dt>2024-02-29</Dt></BookgDt><AcctSvcrRef>S1-2</AcctSvcrRef>"
			+ "<BkTxCd><Domn><Cd>ACMT</Cd><Fmly><Cd>MDOP</Cd><SubFmlyCd>CHRG</SubFmlyCd></Fmly></Domn></BkTxCd></Ntry></Stmt></BkToCstmrStmt></Document>";
	}
}
