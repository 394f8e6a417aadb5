/*
 * Drives the banking shell's reconciliation commands against real files. A fixture shared by the
 * class lays out an issuer's ledger, plan and synchro catalog in temporary folders, starts a local
 * synchro server and a pay server, and loads the issuer. Tests send commands through the fixture's
 * Exec, which blocks until each command completes. They then check the effects on disk: the
 * catalog's processor entries, the .ecb exchange file and the ledger's link to it. The GestionPE
 * tests call LoadGestionPE first; it sets up a second issuer in its own folders and stores its id
 * and data path in fields that the views then read.
 */
using System.Text;
using Newtonsoft.Json.Linq;
using Quanotra.Banking.Shell.Tests;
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

		public readonly ShellHost Host;
		/// <summary>
		/// A fresh issuer id, written into both the ledger file and the catalog's folder entry so
		/// that both name the same issuer.
		/// </summary>
		public readonly string Issuer = Guid.NewGuid().ToString("N");
		public readonly string DataPath = Directory.CreateTempSubdirectory().FullName;
		public readonly string CatalogFile;
		public readonly string CatalogText;
		public readonly string SynchroUrl;

		public ShellFixture()
		{
			var appData = Directory.CreateTempSubdirectory().FullName;
			// Points the per-user data location at a temporary folder, so the catalog and updater
			// settings written below sit in that folder rather than in any real user data.
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", appData);
			var catalog = Directory.CreateDirectory(Path.Combine(appData, "Quanotra", "Cresus Synchro", "Catalog")).FullName;
			this.CatalogFile = Path.Combine(catalog, "M1.json");
			var machineId = Guid.NewGuid();
			// Records the machine id that the catalog's machine entry names, which ties the
			// mandate's folder to this machine.
			File.WriteAllText(Path.Combine(appData, "Quanotra", "CresusUpdater (global).settings"), "machine:" + machineId);
			// The .cre ledger is reduced to the fixed marker followed by the FileDescription that
			// carries the issuer id.
			File.WriteAllText(Path.Combine(this.DataPath, "acme.cre"), $"*E7BCA81D14CD457E818CDB8578E14C8D*<FileDescription><File id=\"{this.Issuer}\" /></FileDescription>");
			File.WriteAllText(Path.Combine(this.DataPath, "acme.crp"), Plan2024);
			// Mandate M1 holds one folder entry of processor type 0 at DataPath for file acme.
			// CatalogText is kept so a test can write this state back.
			this.CatalogText = "{\"Id\":\"M1\",\"Name\":\"Acme\",\"Type\":0,\"Shared\":{\"UserEmails\":[],\"Machines\":[{\"MachineId\":\"" + machineId
				+ "\",\"Folders\":[{\"ProcessorType\":0,\"Path\":\"" + this.DataPath + "\",\"FileName\":\"acme\",\"Id\":\"" + this.Issuer + "\"}]}]}}";
			File.WriteAllText(this.CatalogFile, this.CatalogText);

			// The synchro server listens on a port found free at start; its address reaches the
			// commands as SynchroUrl.
			var port = ShellHost.FreePort();
			new SynchroServer(port).Start();
			this.SynchroUrl = $"http://127.0.0.1:{port}/";

			// Port 0 lets the pay server choose its port, and its Url is registered with ShellHost
			// before the host is created.
			var pay = new PayServer.Server(0, Path.Combine(AppContext.BaseDirectory, "banks.json"));
			pay.Start();
			ShellHost.UsePayServer(pay.Url);
			this.Host = new ShellHost();
			// Loads the issuer once for all the tests of the class.
			this.Exec("LoadIssuer", "");
		}

		/// <summary>
		/// Sends a command and checks that it completes.
		/// </summary>
		public void Exec(string type, string fields, string issuer = null, string dataPath = null, string filePath = null)
			=> this.Host.Exec(type, fields, issuer ?? this.Issuer, dataPath ?? this.DataPath, filePath ?? $"{this.DataPath}/acme.cre").GetAwaiter().GetResult();

		/// <summary>
		/// Answers the rows of a Views table (the Reconciliation tables among them).
		/// </summary>
		public List<JObject> View(string table, string issuer, string dataPath) => this.Host.View(table, issuer, dataPath).GetAwaiter().GetResult();
	}

	/// <summary>
	/// xUnit builds the fixture once and hands the same instance to every test here, so the fixture
	/// issuer's settings and files carry over between tests. The GestionPE tests each make their
	/// own issuer.
	/// </summary>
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
			// The synchro address is passed as a JSON field fragment with a trailing comma, the
			// form the fields take in these commands.
			var synchroUrl = $"\"SynchroUrl\":\"{this.shell.SynchroUrl}\",";
			this.shell.Exec("SetReconciliationActivation", "\"Enabled\":true," + synchroUrl);
			Assert.True(File.Exists(Path.Combine(this.shell.DataPath, "acme.crb")));
			// The attachment shows in the catalog as a folder entry of processor type 4. The
			// catalog is rewritten with a space after each colon, which the matched text relies
			// on.
			Assert.Contains("\"ProcessorType\": 4", File.ReadAllText(this.shell.CatalogFile));

			// Writing the original catalog back removes the type 4 entry, as if the .crb had been
			// detached elsewhere.
			File.WriteAllText(this.shell.CatalogFile, this.shell.CatalogText);
			this.shell.Exec("CheckSynchro", synchroUrl);
			Assert.Contains("\"ProcessorType\": 4", File.ReadAllText(this.shell.CatalogFile));

			this.shell.Exec("ModifyReconciliationStartingDate", "\"StartingDate\":\"2024-01-01\",");
			this.shell.Exec("CheckAccountingPlanTemplates", "");
			this.shell.Exec("ReaccountAllTransactions", synchroUrl);
			// The ledger holds exactly one exchange link, named after the file with the 2024
			// ledger period as day-month-year: "acme (01-01-2024 ~ 31-12-2024).ecb".
			var link = Assert.Single(new ExchangeFile_API(new FileSystem()).ReadExchange(Path.Combine(this.shell.DataPath, "acme.cre"), true));
			Assert.Equal("acme (01-01-2024 ~ 31-12-2024).ecb", link.Path);

			this.shell.Exec("SetReconciliationActivation", "\"Enabled\":false," + synchroUrl);
			// After deactivation, no type 4 entry is left in the catalog.
			Assert.DoesNotContain("\"ProcessorType\": 4", File.ReadAllText(this.shell.CatalogFile));
		}

		/// <summary>
		/// The starting date reaches the issuer's settings.
		/// </summary>
		[Fact]
		public void ReconciliationStartingDateIsStored()
		{
			var synchroUrl = $"\"SynchroUrl\":\"{this.shell.SynchroUrl}\",";
			this.shell.Exec("SetReconciliationActivation", "\"Enabled\":true," + synchroUrl);
			this.shell.Exec("ModifyReconciliationStartingDate", "\"StartingDate\":\"2024-03-01\",");
			// Settings are read through a query tagged with a new Guid that ends with
			// QueryCompleted. Result blocks until the responses arrive, and the value is looked
			// for in the Data responses.
			var results = this.shell.Host.Query("Settings", "\"Field\":\"Reconciliation.StartingDate\"", this.shell.Issuer, this.shell.DataPath, Guid.NewGuid(), "QueryCompleted").Result;
			Assert.Contains(results, result => (string)result["Type"] == "Data" && result.ToString().Contains("2024-03-01"));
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
			// The link is read from the year's ledger pe-2024.cre, not from pe.crb, the file the
			// commands name.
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
			// LoadGestionPE has just set these fields to the new issuer's id and data path.
			var (issuer, dataPath) = (this.peIssuer, this.peDataPath);
			exec("SetIbanAccount", "\"Account\":{\"Type\":\"Iban\",\"Identification\":\"" + Guid.NewGuid() + "\",\"Title\":\"Main\",\"Iban\":\"CH9300762011623852957\",\"Currency\":\"CHF\",\"OwnerName\":\"Acme SA\"},");
			// Imports the statement offline as a base64-encoded file; it holds two booked entries.
			exec("Synchronize", $"\"Online\":false,\"Files\":[{{\"FileName\":\"stmt.xml\",\"Content\":\"{Convert.ToBase64String(Encoding.UTF8.GetBytes(Camt053))}\"}}],");
			var pending = this.shell.View("PendingTransactions", issuer, dataPath);
			Assert.Equal(2, pending.Count);
			// Entries are told apart by amount: 250.50 is the credit and 20.00 the fee debit.
			var credit = (string)pending.Single(t => (decimal)t["Amount"] == 250.50m)["Identification"];
			var fee = (string)pending.Single(t => (decimal)t["Amount"] == 20.00m)["Identification"];

			// The fee is kept pending, so unreconciling the credit later brings the pending count
			// back to two.
			exec("ModifyReconciliationTransactionsCustomManagement", $"\"TransactionsIds\":[{{\"Item1\":\"{fee}\"}}],\"CustomManagement\":\"KeepedPending\",");
			// Transit account 3200 (sales) and assets account 1020 (bank) exist in the plan; piece
			// P-480 and the label show up in the exchange lines.
			exec("ModifyReconciliationTransaction", $"\"Id\":\"{credit}\",\"TransactionType\":\"UnknownCredit\",\"CustomManagement\":\"Automatic\",\"CustomTransitAccount\":\"3200\",\"CustomAssetsAccount\":\"1020\",\"CustomPieceNumber\":\"P-480\",\"CustomAccountingLabel\":\"Rent March\",\"AccountingTextType\":\"Communication\",");
			exec("Reconciliate", $"\"All\":false,\"TransactionsIds\":[{{\"Item1\":\"{credit}\"}}],");
			Assert.Single(this.shell.View("ReconciliatedTransactions", issuer, dataPath));
			var exchange = Path.Combine(folder, "pe (01-01-2024 ~ 31-12-2024).ecb");
			// One reconciled credit of 250.50 gives two tab-separated lines with the same piece:
			// 3200 on the credit side C and 1020 on the debit side D. Each line is labelled with
			// "[B] " before the custom label.
			Assert.Contains("\tP-480\t3200\tC\t250.50\t[B] Rent March\t", File.ReadAllText(exchange));
			Assert.Contains("\tP-480\t1020\tD\t250.50\t[B] Rent March\t", File.ReadAllText(exchange));
			// Deaccounting takes the amount out of the exchange file, and reaccounting writes the
			// credit line back.
			exec("DeaccountAllTransactions", "");
			Assert.DoesNotContain("250.50", File.ReadAllText(exchange));
			exec("ReaccountAllTransactions", "");
			Assert.Contains("\tC\t250.50\t", File.ReadAllText(exchange));

			exec("UnreconciliateTransactions", $"\"TransactionsIds\":[{{\"Item1\":\"{credit}\"}}],");
			Assert.Equal(2, this.shell.View("PendingTransactions", issuer, dataPath).Count);
			var both = $"\"TransactionsIds\":[{{\"Item1\":\"{credit}\"}},{{\"Item1\":\"{fee}\"}}],";
			// Removing both moves them to the removed view. Restoring the fee brings it back to
			// pending on its own, and deleting the credit empties the removed view.
			exec("RemoveReconciliationTransactions", both);
			Assert.Equal(2, this.shell.View("RemovedTransactions", issuer, dataPath).Count);
			exec("RestoreReconciliationTransactions", $"\"TransactionsIds\":[{{\"Item1\":\"{fee}\"}}],");
			Assert.Single(this.shell.View("PendingTransactions", issuer, dataPath));
			exec("DeleteReconciliationTransactions", $"\"TransactionsIds\":[{{\"Item1\":\"{credit}\"}}],");
			Assert.Empty(this.shell.View("RemovedTransactions", issuer, dataPath));
		}

		/// <summary>
		/// Set by LoadGestionPE and read by the test that called it; each call replaces them with a
		/// new issuer.
		/// </summary>
		private string peIssuer;
		private string peDataPath;

		/// <summary>
		/// Loads an issuer whose file lies in a GestionPE folder with a 2024 ledger and its plan,
		/// with reconciliation enabled from 2024; answers a command sender that expects Completed.
		/// </summary>
		private (Action<string, string> Exec, string Folder) LoadGestionPE()
		{
			// The same marker that the fixture's ledger puts before the FileDescription.
			const string Marker = "*E7BCA81D14CD457E818CDB8578E14C8D*";
			var issuer = this.peIssuer = Guid.NewGuid().ToString("N");
			var folder = Directory.CreateTempSubdirectory().FullName;
			var dataPath = this.peDataPath = Directory.CreateTempSubdirectory().FullName;
			// Commands name pe.crb in the folder as their file, though it is not written here.
			var filePath = Path.Combine(folder, "pe.crb");
			File.WriteAllText(Path.Combine(folder, "pe.ini"), "// Generated automatically by GestionPE\n");
			// The year's ledger holds the issuer id between filler text around the marker and the
			// description, and its plan is the shared 2024 plan.
			File.WriteAllText(Path.Combine(folder, "pe-2024.cre"), "bin" + Marker + $"<FileDescription><File id=\"{issuer}\"/></FileDescription>rest");
			File.WriteAllText(Path.Combine(folder, "pe-2024.crp"), ShellFixture.Plan2024);
			// Binds every command to the new issuer, its data path and pe.crb, which leaves the
			// fixture's issuer untouched.
			Action<string, string> exec = (type, fields) => this.shell.Exec(type, fields, issuer, dataPath, filePath);
			// Runs in this order: load the issuer, enable reconciliation, set the starting date to
			// 2024-01-01, then check the plan templates.
			exec("LoadIssuer", "");
			exec("SetReconciliationActivation", "\"Enabled\":true,");
			exec("ModifyReconciliationStartingDate", "\"StartingDate\":\"2024-01-01\",");
			exec("CheckAccountingPlanTemplates", "");
			return (exec, folder);
		}

		/// <summary>
		/// The balances add up: the opening 1000.00 plus the 250.50 credit minus the 20.00 fee
		/// gives the closing 1230.50. The entries are referenced S1-1 and S1-2.
		/// </summary>
		private const string Camt053 = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Document xmlns=\"urn:iso:std:iso:20022:tech:xsd:camt.053.001.04\"><BkToCstmrStmt>"
			+ "<GrpHdr><MsgId>S1</MsgId><CreDtTm>2024-03-01T06:00:00</CreDtTm></GrpHdr><Stmt><Id>S1</Id><ElctrncSeqNb>7</ElctrncSeqNb><CreDtTm>2024-03-01T06:00:00</CreDtTm>"
			+ "<Acct><Id><IBAN>CH9300762011623852957</IBAN></Id><Ccy>CHF</Ccy></Acct>"
			+ "<Bal><Tp><CdOrPrtry><Cd>OPBD</Cd></CdOrPrtry></Tp><Amt Ccy=\"CHF\">1000.00</Amt><CdtDbtInd>CRDT</CdtDbtInd><Dt><Dt>2024-02-01</Dt></Dt></Bal>"
			+ "<Bal><Tp><CdOrPrtry><Cd>CLBD</Cd></CdOrPrtry></Tp><Amt Ccy=\"CHF\">1230.50</Amt><CdtDbtInd>CRDT</CdtDbtInd><Dt><Dt>2024-02-29</Dt></Dt></Bal>"
			+ "<Ntry><Amt Ccy=\"CHF\">250.50</Amt><CdtDbtInd>CRDT</CdtDbtInd><Sts>BOOK</Sts><BookgDt><Dt>2024-02-10</Dt></BookgDt><AcctSvcrRef>S1-1</AcctSvcrRef>"
			+ "<BkTxCd><Domn><Cd>PMNT</Cd><Fmly><Cd>RCDT</Cd><SubFmlyCd>DMCT</SubFmlyCd></Fmly></Domn></BkTxCd><AddtlNtryInf>Invoice 42</AddtlNtryInf></Ntry>"
			+ "<Ntry><Amt Ccy=\"CHF\">20.00</Amt><CdtDbtInd>DBIT</CdtDbtInd><Sts>BOOK</Sts><BookgDt><Dt>2024-02-29</Dt></BookgDt><AcctSvcrRef>S1-2</AcctSvcrRef>"
			+ "<BkTxCd><Domn><Cd>ACMT</Cd><Fmly><Cd>MDOP</Cd><SubFmlyCd>CHRG</SubFmlyCd></Fmly></Domn></BkTxCd></Ntry></Stmt></BkToCstmrStmt></Document>";

		/// <summary>
		/// Each detail line of a split entry is given its accounts and piece, then both are
		/// reconciled into the exchange file with the detail's own label.
		/// </summary>
		[Fact]
		public void DetailLinesOfASplitEntryAreModifiedAndReconciled()
		{
			var (exec, folder) = this.LoadGestionPE();
			exec("SetIbanAccount", "\"Account\":{\"Type\":\"Iban\",\"Identification\":\"" + Guid.NewGuid() + "\",\"Title\":\"Main\",\"Iban\":\"CH9300762011623852957\",\"Currency\":\"CHF\",\"OwnerName\":\"Acme SA\"},");
			// Builds one credit detail with its amount and an unstructured remittance label.
			string Detail(string amount, string label) => $"<TxDtls><Amt Ccy=\"CHF\">{amount}</Amt><CdtDbtInd>CRDT</CdtDbtInd><RmtInf><Ustrd>{label}</Ustrd></RmtInf></TxDtls>";
			// Keeps the statement up to its first entry, balances included, and replaces both
			// entries with one 900.00 credit split into details of 600.00 and 300.00.
			var camt = Camt053.Substring(0, Camt053.IndexOf("<Ntry>")) + "<Ntry><Amt Ccy=\"CHF\">900.00</Amt><CdtDbtInd>CRDT</CdtDbtInd><Sts>BOOK</Sts><BookgDt><Dt>2024-02-12</Dt></BookgDt>"
				+ "<NtryDtls>" + Detail("600.00", "Facture 1003") + Detail("300.00", "Facture 1004") + "</NtryDtls></Ntry></Stmt></BkToCstmrStmt></Document>";
			exec("Synchronize", $"\"Online\":false,\"Files\":[{{\"FileName\":\"stmt.xml\",\"Content\":\"{Convert.ToBase64String(Encoding.UTF8.GetBytes(camt))}\"}}],");
			// Each detail appears as its own pending row, with the entry's Identification and its
			// own TransactionIdentification.
			var details = this.shell.View("PendingTransactions", this.peIssuer, this.peDataPath);
			foreach (var detail in details)
			{
				// The piece is the last four characters of the communication, so "Facture 1003"
				// gives "P-1003".
				exec("ModifyReconciliationTransaction", $"\"Id\":\"{detail["Identification"]}\",\"TransactionIdentification\":\"{detail["TransactionIdentification"]}\",\"TransactionType\":\"UnknownCredit\",\"CustomManagement\":\"Automatic\","
					+ $"\"CustomTransitAccount\":\"3200\",\"CustomAssetsAccount\":\"1020\",\"CustomPieceNumber\":\"P-{((string)detail["Communication"])[^4..]}\",\"AccountingTextType\":\"Communication\",");
			}
			// Each id pair names the entry as Item1 and the detail as Item2, so one command
			// reconciles both details.
			exec("Reconciliate", $"\"All\":false,\"TransactionsIds\":[{string.Join(",", details.Select(d => $"{{\"Item1\":\"{d["Identification"]}\",\"Item2\":\"{d["TransactionIdentification"]}\"}}"))}],");
			var exchange = File.ReadAllText(Path.Combine(folder, "pe (01-01-2024 ~ 31-12-2024).ecb"));
			foreach (var (invoice, amount) in new[] { ("1003", "600.00"), ("1004", "300.00") })
			{
				// Each detail gets its own pair of lines with its own piece, amount and label, not
				// the entry's 900.00.
				Assert.Contains($"\tP-{invoice}\t3200\tC\t{amount}\t[B] Facture {invoice}\t", exchange);
				Assert.Contains($"\tP-{invoice}\t1020\tD\t{amount}\t[B] Facture {invoice}\t", exchange);
			}
		}
	}
}
