/*
 * Drives the sync client end to end as a separate dotnet process against one in-process server
 * that answers bucket and account routes on a loopback port. Each simulated machine is a HOME
 * folder under the test's own work directory, so its settings, catalog and sign-in stay apart from
 * the other machines. Machine must run before most commands: it selects Libcreact, points the
 * saved service address at the test server and signs in. Ledger and JoinSecondMachine build the
 * files and the second machine that the sync scenarios then compare through the shared bucket.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace Quanotra.Sync.Client.Cresus.Tests
{
    /// <summary>
    /// One bucket server with the account routes for all tests; the client runs as its own
    /// process, one HOME per machine.
    /// </summary>
    public sealed class ServerFixture : IAsyncLifetime
    {
        /// <summary>
        /// Shared by every test of the class through IClassFixture, so all tests talk to one server
        /// and its one account list.
        /// </summary>
        public Microsoft.AspNetCore.Builder.WebApplication Server;
        public string Root;

        public async Task InitializeAsync()
        {
            // Binding to port 0 lets the system choose a free port; the listener is stopped at
            // once and only its number is kept for the server.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var users = Path.GetTempFileName();
            File.WriteAllText(users, "[{\"Name\":\"ann@example.com\",\"Password\":\"pw\",\"FullName\":\"Ann\",\"ServerId\":\"" + Guid.NewGuid() + "\"}]");
            // The second argument is a new temporary directory, so each fixture starts from an
            // empty one.
            this.Server = BucketServer.Server.Build(port, Directory.CreateTempSubdirectory().FullName);
            // The account routes are added to the same application before StartAsync, so one port
            // answers both kinds of request.
            AccountServer.Server.Map(this.Server, users);
            await this.Server.StartAsync();
            // The trailing slash matters: Machine puts this string in place of the default address
            // in the settings file, which also ends with a slash.
            this.Root = $"http://127.0.0.1:{port}/";
        }

        public async Task DisposeAsync() => await this.Server.DisposeAsync();
    }

    public class SyncClientTests : IClassFixture<ServerFixture>
    {
        readonly string root;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own work folder and
        /// its machines never share a HOME with another test's.
        /// </summary>
        readonly string work = Directory.CreateTempSubdirectory().FullName;

        public SyncClientTests(ServerFixture fixture)
        {
            this.root = fixture.Root;
        }

        /// <summary>
        /// A machine with its own HOME (machine id, catalog, tokens), signed in with Libcreact.
        /// </summary>
        (int Code, string Out, string Err) Run(string machine, params string[] args)
        {
            // Each call starts a fresh process from the client dll in the test output folder, so a
            // machine keeps only what the client wrote under its HOME.
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Quanotra.Sync.Client.Cresus.dll"));
            foreach (var arg in args)
            {
                start.ArgumentList.Add(arg);
            }
            // Setting HOME per machine name gives each simulated machine its own settings tree;
            // TMPDIR inside it lets a test check that the client left no temporary file behind.
            start.Environment["HOME"] = Path.Combine(this.work, machine);
            start.Environment["TMPDIR"] = Directory.CreateDirectory(Path.Combine(this.work, machine, "tmp")).FullName;
            using var process = Process.Start(start);
            // Standard output is read asynchronously while standard error is read to the end, so
            // neither pipe can fill up and block the child while the other is being drained.
            var output = process.StandardOutput.ReadToEndAsync();
            var error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            // Both streams are trimmed, so tests can compare a printed id or email with
            // Assert.Equal directly.
            return (process.ExitCode, output.Result.Trim(), error.Trim());
        }

        string Machine(string machine, string password = "pw")
        {
            // set-auth must come first: it creates the settings file that the next step edits.
            Assert.Equal(0, Run(machine, "set-auth", "Libcreact").Code);
            var settings = Path.Combine(this.work, machine, ".local/share/Quanotra/Cresus Synchro/sync.settings");
            // Swaps the default service address for the fixture's root so the client reaches the
            // test server; the returned login output is the user email when sign-in succeeds.
            File.WriteAllText(settings, File.ReadAllText(settings).Replace("http://localhost:4321/", this.root));
            return Run(machine, "login", "ann@example.com", password).Out;
        }

        /// <summary>
        /// A ledger: the .cre with its id header, the .crp with the period and the .tcc rates.
        /// </summary>
        string Ledger(string folder, string name, int year, string rates)
        {
            var dir = Directory.CreateDirectory(Path.Combine(this.work, folder)).FullName;
            // Each call writes a new File id into the .cre header, so two ledgers built with the
            // same name in different folders still get different ids.
            File.WriteAllText(Path.Combine(dir, name + ".cre"), "BIN*E7BCA81D14CD457E818CDB8578E14C8D*<FileDescription><File id=\"" + Guid.NewGuid() + "\"/></FileDescription>\0rest");
            // The .crp names the .tcc through LOCALCHANGEFILE and sets the period to the whole
            // year, for 2024 from 01.01.2024 to 31.12.2024.
            File.WriteAllText(Path.Combine(dir, name + ".crp"), $"DATEBEG=01.01.{year}\r\nDATEEND=31.12.{year}\r\nLOCALCHANGEFILE={name}.tcc\r\nBEGIN=JOURNAUX\r\n");
            // One rate row whose first column is the rates argument, for example USD, written with
            // CRLF line ends like the .crp.
            File.WriteAllText(Path.Combine(dir, name + ".tcc"), $"YEAR={year}\r\n{rates}\t1\t1\t1\t1\t1\t1\t1\t1\t1\t1\t1\t1\t1\t\tXX\r\n");
            return Path.Combine(dir, name + ".cre");
        }

        /// <summary>
        /// A second machine registers the mandate from the first one's ticket and attaches a bank
        /// file in its own folder, second + "data".
        /// </summary>
        void JoinSecondMachine(string first, string second, string id)
        {
            // The first machine saves a ticket that the second registers, with that result left
            // unchecked here; attaching a bank file then gives the second machine a folder of its
            // own for the mandate.
            var ticket = Path.Combine(this.work, second + ".crsync");
            Assert.Equal(0, Run(first, "save", id, ticket).Code);
            Machine(second);
            Run(second, "register", ticket);
            var bank = Path.Combine(Directory.CreateDirectory(Path.Combine(this.work, second + "data")).FullName, "Bank.crb");
            File.WriteAllText(bank, "{\"DocumentId\":\"" + Guid.NewGuid() + "\"}");
            Assert.Equal(0, Run(second, "attach", id, bank).Code);
        }

        [Fact]
        public void Login_GetUser_Logout()
        {
            Assert.Contains("login <user> <password>", Run("a", "help").Out);
            Assert.Equal("ann@example.com", Machine("a"));
            Assert.Equal("ann@example.com", Run("a", "get-user").Out);
            Assert.Equal(0, Run("a", "logout").Code);
            Assert.NotEqual(0, Run("a", "get-user").Code);

            // Machine b is set up with the wrong password, so the explicit login that follows is
            // the refused one, checked for exit code 2 and an error starting with Login:.
            Machine("b", "wrong");
            var refused = Run("b", "login", "ann@example.com", "wrong");
            Assert.Equal(2, refused.Code);
            Assert.StartsWith("Login:", refused.Err);
        }

        [Fact]
        public void Sync_UploadsLedger_SecondMachineDownloads_AndRatesMerge()
        {
            Machine("m1");
            var cre = Ledger("m1data", "Compta2024", 2024, "USD");
            // create prints the new mandate id, which buckets then lists with its name after a
            // tab.
            var id = Run("m1", "create", "Demo", cre).Out;
            Assert.Equal(id + "\tDemo", Run("m1", "buckets").Out);
            Assert.Equal(0, Run("m1", "sync", id).Code);

            // Only the local rates file is left with CHF: the merge brings the server's USD back.
            var tcc = Path.ChangeExtension(cre, ".tcc");
            // The attributes are reset to Normal before rewriting, so a read-only flag on the
            // rates file cannot make the write fail.
            File.SetAttributes(tcc, FileAttributes.Normal);
            File.WriteAllText(tcc, "YEAR=2024\r\nCHF\t1\t1\t1\t1\t1\t1\t1\t1\t1\t1\t1\t1\t1\t\tCH\r\n");
            Assert.Equal(0, Run("m1", "sync", id).Code);
            var merged = File.ReadAllText(tcc);
            Assert.Contains("CHF\t", merged);
            Assert.Contains("USD\t", merged);

            var ticket = Path.Combine(this.work, "ticket.crsync");
            Assert.Equal(0, Run("m1", "save", id, ticket).Code);
            Machine("m2");
            Assert.Equal(id, Run("m2", "register", ticket).Out);
            // Registering the same ticket a second time is refused with exit code 2.
            Assert.Equal(2, Run("m2", "register", ticket).Code);
            var bank = Path.Combine(Directory.CreateDirectory(Path.Combine(this.work, "m2data")).FullName, "Bank.crb");
            File.WriteAllText(bank, "{\"DocumentId\":\"" + Guid.NewGuid() + "\"}");
            Assert.Equal(0, Run("m2", "attach", id, bank).Code);
            Assert.Equal(0, Run("m2", "sync", id).Code);

            // Files downloaded for the second machine land under a .crsync folder beside its bank
            // file; only the .crp and .tcc of the ledger come down, not the .cre.
            var downloaded = Directory.GetFiles(Path.Combine(this.work, "m2data", ".crsync"), "Compta2024.*", SearchOption.AllDirectories);
            Assert.Equal(new[] { ".crp", ".tcc" }, downloaded.Select(Path.GetExtension).OrderBy(e => e));
            // The downloaded rates still hold CHF, so the first machine's merged rates reached the
            // bucket.
            Assert.Contains("CHF\t", File.ReadAllText(downloaded.Single(f => f.EndsWith(".tcc"))));
        }

        [Fact]
        public void Sync_LeavesNoTempFileOfTheLedgerFilesItDownloads()
        {
            Machine("t1");
            var cre = Ledger("t1data", "Compta2024", 2024, "USD");
            // Deleting the .tcc before create gives a ledger without a rates file.
            File.Delete(Path.ChangeExtension(cre, ".tcc"));
            var id = Run("t1", "create", "Temp", cre).Out;
            JoinSecondMachine("t1", "t2", id);
            Assert.Equal(0, Run("t2", "sync", id).Code);
            Assert.Single(Directory.GetFiles(Path.Combine(this.work, "t2data"), "Compta2024.crp", SearchOption.AllDirectories));
            // The second machine's TMPDIR must be empty after its sync.
            Assert.Empty(Directory.GetFiles(Path.Combine(this.work, "t2", "tmp")));
        }

        [Fact]
        public void Sync_TakesAnExtendedPeriodOfTheSameLedger()
        {
            Machine("e");
            var cre = Ledger("edata", "Compta2024", 2024, "USD");
            var id = Run("e", "create", "Extended", cre).Out;
            Assert.Equal(0, Run("e", "sync", id).Code);
            var crp = Path.ChangeExtension(cre, ".crp");
            File.SetAttributes(crp, FileAttributes.Normal);
            // The period end moves from 31.12.2024 to 31.12.2025, so the second sync sees a longer
            // period for the same ledger and must still succeed.
            File.WriteAllText(crp, File.ReadAllText(crp).Replace("DATEEND=31.12.2024", "DATEEND=31.12.2025"));
            Assert.Equal(0, Run("e", "sync", id).Code);
        }

        [Fact]
        public void Sync_UploadsAChangedRatesFileOfTheOlderLedger_AtOnce()
        {
            Machine("y1");
            var older = Ledger("y1data", "Compta2024", 2024, "USD");
            // The mandate is created with two ledgers at once, 2024 and 2025; only the older one's
            // rates are changed below.
            var id = Run("y1", "create", "Years", older, Ledger("y1data", "Compta2025", 2025, "USD")).Out;
            Assert.Equal(0, Run("y1", "sync", id).Code);
            var tcc = Path.ChangeExtension(older, ".tcc");
            File.SetAttributes(tcc, FileAttributes.Normal);
            // A JPY row is appended, and the single sync that follows must upload the older
            // ledger's changed rates.
            File.AppendAllText(tcc, "JPY\t1\t2\t2\t2\t2\t2\t2\t2\t2\t2\t2\t2\t2\t\tJP\r\n");
            Assert.Equal(0, Run("y1", "sync", id).Code);

            // A second machine reads what that one sync put into the bucket.
            JoinSecondMachine("y1", "y2", id);
            Assert.Equal(0, Run("y2", "sync", id).Code);
            var received = Directory.GetFiles(Path.Combine(this.work, "y2data", ".crsync"), "Compta2024.tcc", SearchOption.AllDirectories);
            Assert.Contains("JPY\t", File.ReadAllText(received.Single()));
        }

        [Fact]
        public void Attach_Migrate_Detach_AndTheirErrors()
        {
            Machine("c");
            // create without a ledger makes an empty mandate; is-attached prints the mandate id
            // for an attached file and no otherwise.
            var id = Run("c", "create", "Files").Out;
            var cre = Ledger("c1", "Compta2023", 2023, "USD");
            Assert.Equal(0, Run("c", "attach", id, cre).Code);
            Assert.Equal(id, Run("c", "is-attached", cre).Out);

            // The same period twice, and a ledger without its .crp, are refused.
            var again = Ledger("c2", "Compta2023", 2023, "USD");
            Assert.Contains("same period", Run("c", "attach", id, again).Err);
            var lone = Ledger("c3", "Lone", 2030, "USD");
            File.Delete(Path.ChangeExtension(lone, ".crp"));
            // Error texts start with a keyword and a colon, here NoCrp for a ledger whose .crp was
            // deleted; a file with an unknown extension gives exit code 1 instead.
            Assert.StartsWith("NoCrp:", Run("c", "attach", id, lone).Err);
            Assert.Equal(1, Run("c", "attach", id, Path.ChangeExtension(lone, ".xyz")).Code);

            // migrate moves the attachment from the first ledger to the second, the one refused
            // above for its same period.
            Assert.Equal(0, Run("c", "migrate", id, cre, again).Code);
            Assert.Equal("no", Run("c", "is-attached", cre).Out);
            Assert.Equal(id, Run("c", "is-attached", again).Out);

            // A mandate whose folder is gone is not synchronised.
            Directory.Move(Path.GetDirectoryName(again), Path.Combine(this.work, "c2-moved"));
            Assert.StartsWith("InvalidFolder:", Run("c", "sync", id).Err);
            // The folder is moved back so detach still finds the ledger where it was attached.
            Directory.Move(Path.Combine(this.work, "c2-moved"), Path.GetDirectoryName(again));

            Assert.Equal(0, Run("c", "detach", id, again).Code);
            Assert.Equal("no", Run("c", "is-attached", again).Out);
            // An id with no mandate in the catalog fails with WrongTicket.
            Assert.StartsWith("WrongTicket:", Run("c", "sync", "no-such-mandate").Err);
        }

        [Fact]
        public void Catalog_ReadsAnOlderMandateFormat()
        {
            // The first run on a new machine creates its HOME, including the settings file whose
            // text after the machine: prefix is the machine id.
            Assert.Equal("no", Run("old", "is-attached", "/data/Compta.cre").Out);
            var home = Path.Combine(this.work, "old", ".local/share/Quanotra");
            var machineId = File.ReadAllText(Path.Combine(home, "CresusUpdater (global).settings")).Trim().Substring("machine:".Length);
            // The catalog entry is written by hand in the older layout, listing this machine with
            // folder /data and file Compta, so buckets and is-attached must read it.
            File.WriteAllText(Path.Combine(home, "Cresus Synchro/Catalog/m-old.json"),
                "{\"Connection\":{\"BucketId\":\"b\",\"CryptoKey\":\"k\",\"ServiceUri\":\"" + this.root + "\"},\"Status\":0,\"Shared\":{\"Machines\":[{\"MachineId\":\"" + machineId
                + "\",\"HostName\":\"h\",\"Folders\":[{\"ProcessorType\":0,\"Path\":\"/data\",\"FileName\":\"Compta\",\"Id\":\"f\",\"Files\":[{\"ItemName\":\"Compta.crp\",\"Crc32\":1,\"FileState\":1,\"NrAddAccountEntry\":[],\"NrRemoveAccountEntry\":[]}]}]}],\"UserEmails\":[]},\"Id\":\"m-old\",\"Name\":\"Old\"}");

            Assert.Equal("m-old\tOld", Run("old", "buckets").Out);
            Assert.Equal("m-old", Run("old", "is-attached", "/data/Compta.cre").Out);
        }

        [Fact]
        public void GestionPE_WritesTheExchangeIndex()
        {
            // There is no Machine call here: the @GestionPE sync succeeds on the ledger path
            // without signing in.
            var cre = Ledger("pe", "Compta2024", 2024, "USD");
            var ecs = Path.Combine(Path.GetDirectoryName(cre), "Salaires (01-01-2024 ~ 31-12-2024).ecs");
            File.WriteAllText(ecs, "#FSC\t9.6.2\tECS\r\n#END\r\n");

            Assert.Equal(0, Run("pe", "sync", "@GestionPE", cre).Code);
            // The .ecc is written next to the .cre; its first line carries the ECC header, and the
            // pay file appears as an #ECS line with index 0.
            var ecc = File.ReadAllLines(Path.ChangeExtension(cre, ".ecc"));
            Assert.Equal("#FSC\t9.6.2\tECC", ecc[0]);
            Assert.Contains(ecc, l => l.StartsWith("#ECS\t0;") && l.Contains("\"Salaires (01-01-2024 ~ 31-12-2024).ecs\"; 0; 0"));
            Assert.Contains("#BACKUP\t Salaires|%1.salx|%1.ecs/n", ecc);
        }
    }
}
