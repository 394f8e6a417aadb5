/*
 * Tests the shell's HTTP routes against one server shared by the class through the ShellHost
 * fixture, with one data folder and issuer Acme for all tests. DeclarationOrderer runs the tests
 * top to bottom, and later tests read state earlier ones left: LoadIssuer runs first, and the
 * Color setting is read back after RepareData. Exec and Query post commands and queries and
 * collect the answers, and Eventually polls for effects that come after completion. The last test
 * sends a foreign instance id, which cancels the program's lifetime token, so nothing may run
 * after it.
 */
using System.Net;
using Newtonsoft.Json.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Shell.Backend;
using Quanotra.Banking.Storage;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Quanotra.Banking.Shell.Tests
{
    /// <summary>Runs the tests of a class in the order they are written.</summary>
    public sealed class DeclarationOrderer : ITestCaseOrderer
    {
        /// <summary>
        /// Sorts by each method's metadata token; the cast holds for test cases found by reflection
        /// and throws for any other kind.
        /// </summary>
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
            => testCases.OrderBy(testCase => ((IReflectionMethodInfo)testCase.TestMethod.Method).MethodInfo.MetadataToken);
    }

    /// <summary>
    /// Each job of the shell through its HTTP routes, in order: the issuer is loaded first, and a
    /// command carrying another shell's instance id stops the server, so that job comes last.
    /// </summary>
    [TestCaseOrderer("Quanotra.Banking.Shell.Tests.DeclarationOrderer", "Quanotra.Banking.Shell.Tests")]
    public sealed class ShellServerTests : IClassFixture<ShellHost>
    {
        /// <summary>
        /// Static, so every test instance uses the same folder and the state earlier tests stored
        /// there.
        /// </summary>
        private static readonly string DataPath = Directory.CreateTempSubdirectory().FullName;
        private readonly ShellHost Shell;

        public ShellServerTests(ShellHost shell)
        {
            this.Shell = shell;
        }

        [Fact]
        public async Task ServerAnswersEchoAndLoadsAnIssuerOnANewDataFolder()
        {
            // The echo page must name this fixture's instance id, the id the direct posts in this
            // class send as Context.InstanceId.
            var echo = await ShellHost.Client.GetStringAsync(HttpServerConfigManager.Instance.GetFullRoute("echo"));
            Assert.Contains($"Instance Id: {this.Shell.InstanceId}", echo);

            // Loads Acme on the empty folder; the tests below expect it loaded.
            await this.Exec("LoadIssuer");
        }

        [Fact]
        public async Task SetSettingIsReadByGetSettingAndTheSettingsQuery()
        {
            await this.Exec("SetSetting", "\"Name\":\"Color\",\"Value\":\"blue\"");

            var got = await this.Exec("GetSetting", "\"Name\":\"Color\"");
            Assert.Contains(got, message => (string)message["Type"] == "Event" && message.ToString().Contains("blue"));

            // Read until QueryCompleted; the stored value must come back as Data.
            var results = await this.Query("Settings", "\"Field\":\"Color\"", "QueryCompleted");
            Assert.Contains(results, result => (string)result["Type"] == "Data" && result["Data"].ToString().Contains("blue"));
        }

        [Fact]
        public async Task ViewsPingAndDiffsQueriesAnswerAndAbortQueryStopsOne()
        {
            // No IBAN account is set in this class, so only the absence of an Error and the
            // presence of Data are checked, not rows.
            var views = await this.Query("Views", "\"Table\":\"IbanAccounts\",\"Count\":true,\"Page\":1,\"ItemsPerPage\":10,\"SortKey\":\"Title\",\"SortDir\":\"Desc\","
                + "\"Filtering\":{\"Aggregate\":\"And\",\"Filters\":[{\"Field\":\"Title\",\"Value\":\"x\",\"Predicate\":\"Contains\"}]}", "QueryCompleted");
            Assert.DoesNotContain(views, result => (string)result["Type"] == "Error");
            Assert.Contains(views, result => (string)result["Type"] == "Data");

            var pings = await this.Query("Ping", "", "Data");
            // With Data as the last type the call returns at the first Data result, the one
            // checked here.
            Assert.Equal("5000", (string)pings.Last()["Data"]);

            // Diffs streams the event store's changes (here the setting set above) until aborted.
            var queryId = Guid.NewGuid();
            // A known query id lets the abort name it; the call returns at the first Data result
            // while the query keeps running.
            var diffs = await this.Shell.Query("Diffs", "\"Middleware\":\"test\"", "Acme", DataPath, queryId, "Data");
            Assert.Contains("SettingSet", (string)diffs.Last()["Data"]);
            // The abort carries this shell's instance id; a command with another id is refused and
            // stops the server, as the last test shows.
            var abort = $"{{\"QueryId\":\"{queryId}\",\"Issuer\":\"Acme\",\"Context\":{{\"InstanceId\":\"{this.Shell.InstanceId}\"}}}}";
            Assert.Equal(HttpStatusCode.OK, await ShellHost.Post("abortQuery", abort));
            await this.Shell.Until("QueryId", queryId, "QueryAborted");
        }

        [Fact]
        public async Task CreateBackupSaveDataAndRestoreDataComplete()
        {
            await this.Exec("CreateBackup");

            var archive = Path.Combine(DataPath, "saved.zip");
            await this.Exec("SaveData", $"\"ArchivePath\":\"{archive}\"");
            Assert.True(File.Exists(archive));

            await this.Exec("RestoreData", $"\"ArchivePath\":\"{archive}\",\"Force\":true");
        }

        [Fact]
        public async Task RepareDataRebuildsTheDatabasesFromTheEvents()
        {
            var responses = await this.Exec("RepareData", "\"RemoveDatabases\":true");
            Assert.Contains(responses, message => message.ToString().Contains("\"Repare\""));

            // Color was set to blue two tests earlier, so reading it here shows the rebuild
            // restored it from the events.
            var got = await this.Exec("GetSetting", "\"Name\":\"Color\"");
            Assert.Contains(got, message => (string)message["Type"] == "Event" && message.ToString().Contains("blue"));
        }

        [Fact]
        public async Task DeleteApplicationDataWipesTheIssuerAndRestoreDataBringsBackItsStatelessSave()
        {
            await this.Exec("Initialize");
            await this.Exec("SetSetting", "\"Name\":\"Kept\",\"Value\":\"green\"");
            var archive = Path.Combine(DataPath, "stateless.zip");
            // Kept is saved here, then wiped with the application data, then restored from this
            // archive.
            await this.Exec("SaveDataStateless", $"\"ArchivePath\":\"{archive}\"");

            await this.Exec("DeleteApplicationData");
            // string.Join uses each JObject's ToString, so the check covers the whole text of
            // every answer.
            Assert.DoesNotContain("green", string.Join("", await this.Exec("GetSetting", "\"Name\":\"Kept\"")));

            await this.Exec("RestoreData", $"\"ArchivePath\":\"{archive}\",\"Force\":true");
            Assert.Contains("green", string.Join("", await this.Exec("GetSetting", "\"Name\":\"Kept\"")));
        }

        /// <summary>A second client gets the progression events of the first one's commands until it removes its broadcast endpoint.</summary>
        [Fact]
        public async Task ProgressionEventsReachAnotherClientUntilItRemovesItsBroadcastEndpoint()
        {
            var url = $"http://127.0.0.1:{ShellHost.FreePort()}/";
            var received = new List<string>();
            // The handler locks received because it runs apart from the test.
            using var listener = ShellHost.Listen(url, body => { lock (received) received.Add(body); });
            // Posts straight to exec with the listener's URL in UserConfig, waits for a Completed
            // body naming the id, then clears everything received so far.
            async Task Send(string type)
            {
                var id = Guid.NewGuid();
                await ShellHost.Post("exec", $"{{\"Type\":\"{type}\",\"Identification\":\"{id}\",\"Context\":{{\"InstanceId\":\"{this.Shell.InstanceId}\"}},\"UserConfig\":{{\"Issuer\":\"Acme\",\"Url\":\"{url}\",\"DataPath\":\"{DataPath}\"}}}}");
                await Eventually(() => received.ToList().Any(body => body.Contains(id.ToString()) && body.Contains("Completed")));
                received.Clear();
            }

            await Send("Initialize");
            await this.Exec("CreateBackup");
            // This CreateBackup is not sent with the listener's URL, yet its progression, marked
            // by CompletionPercentage, must reach the listener.
            await Eventually(() => received.ToList().Any(body => body.Contains("CompletionPercentage") && body.Contains(Guid.Empty.ToString())));

            await Send("RemoveBroadcastEndpoint");
            // After RemoveBroadcastEndpoint completes and the list is cleared, a second backup and
            // a one-second wait must leave received empty.
            await this.Exec("CreateBackup");
            await Task.Delay(1000);
            Assert.Empty(received);
        }

        /// <summary>The issuer lets go of its data (its lock) once its last client has left, by either command.</summary>
        [Fact]
        public async Task RemoveEndpointAndRemoveBroadcastEndpointReleaseTheIssuerOfItsLastClient()
        {
            // While the lock is held, opening it with FileShare.None throws IOException.
            var issuerLock = Path.Combine(DataPath, "Share", "issuer.lock");
            foreach (var type in new[] { "RemoveBroadcastEndpoint", "RemoveEndpoint" })
            {
                // The lock must be held after PingIssuer in each round, so each command starts
                // from a held lock.
                await this.Exec("PingIssuer");
                Assert.Throws<IOException>(() => File.Open(issuerLock, FileMode.Open, FileAccess.ReadWrite, FileShare.None));
                await this.Exec(type);
                // The release can follow completion, so the open is retried until it succeeds or
                // Eventually gives up.
                await Eventually(() => { try { File.Open(issuerLock, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose(); return true; } catch (IOException) { return false; } });
            }
        }

        /// <summary>The licence check stays in force: the validation server's stand-in refuses.</summary>
        [Fact]
        public async Task CheckUpdatesSubscriptionIsAnsweredNotValid()
        {
            var port = ShellHost.FreePort();
            // A local validation server on a free port answers the check; the configuration points
            // the shell at it and names an installed product.
            using var server = UpdatesValidationServer.Program.Start(port);
            var configuration = InterfaceProvider.Provide<IConfiguration>();
            configuration.SetString("UpdatesValidationUrl", $"http://127.0.0.1:{port}/validate/");
            configuration.SetString("InstalledProducts", "CresusComptabilite=12345-678901-2345-678901");

            var responses = await this.Exec("CheckUpdatesSubscription");
            // Single fails unless exactly one Event arrives; JObject.ToString indents, giving the
            // quoted name, a colon and a space, as in "Activated": false.
            var state = responses.Single(message => (string)message["Type"] == "Event").ToString();
            Assert.Contains("\"Activated\": false", state);
            Assert.Contains("\"ErrorCode\": \"None\"", state);
        }

        [Fact]
        public async Task ACommandWithAMissingOrWrongFieldIsAnsweredWithAnError()
        {
            // The first command lacks Name; the second names an archive never written. Both must
            // end in Error.
            await this.Exec("SetSetting", "\"Value\":\"blue\"", error: true);
            await this.Exec("RestoreData", $"\"ArchivePath\":\"{Path.Combine(DataPath, "none.zip")}\"", error: true);
        }

        [Fact]
        public async Task UnloadIssuerClosesTheIssuerAndDisposeIssuerDisposesIt()
        {
            await this.Exec("UnloadIssuer");
            var refused = await this.Exec("PingIssuer", error: null);
            // After unloading, PingIssuer's last answer must say the issuer has not been opened.
            Assert.Contains("not been opened", (string)refused.Last()["Message"]);

            await this.Exec("LoadIssuer");
            await this.Exec("DisposeIssuer");
        }

        /// <summary>A Diffs query sends each stored event once, then a new command's event once.</summary>
        [Fact]
        public async Task ADiffsQuerySendsEachStoredEventOnceThenANewOne()
        {
            await this.Exec("LoadIssuer");
            await this.Exec("SetSetting", "\"Name\":\"Tone\",\"Value\":\"ochre\"");
            var queryId = Guid.NewGuid();
            // Returns at the first Data result; teal is set after that, so it can only arrive
            // while the query runs on.
            await this.Shell.Query("Diffs", "\"Middleware\":\"test\"", "Acme", DataPath, queryId, "Data");
            await this.Exec("SetSetting", "\"Name\":\"Tone\",\"Value\":\"teal\"");
            await Task.Delay(1000);
            Assert.Equal(HttpStatusCode.OK, await ShellHost.Post("abortQuery", $"{{\"QueryId\":\"{queryId}\",\"Issuer\":\"Acme\",\"Context\":{{\"InstanceId\":\"{this.Shell.InstanceId}\"}}}}"));

            // Keeps only this query's Data results up to QueryAborted and parses each Data text as
            // JSON.
            var diffs = (await this.Shell.Until("QueryId", queryId, "QueryAborted")).Where(r => (string)r["Type"] == "Data").Select(r => JObject.Parse((string)r["Data"])).ToList();
            var ids = diffs.Select(diff => (string)diff["language"]).ToList();
            // Equal to its distinct list only if no language value repeats, so no event was sent
            // twice.
            Assert.Equal(ids.Distinct(), ids);
            Assert.Contains(diffs, diff => diff.ToString().Contains("ochre"));
            Assert.Contains("teal", diffs.Last().ToString());
        }

        [Fact]
        public async Task ACommandForAnotherShellInstanceStopsTheServer()
        {
            var command = $"{{\"Type\":\"PingIssuer\",\"Identification\":\"{Guid.NewGuid()}\",\"Context\":{{\"InstanceId\":\"{Guid.NewGuid()}\"}}}}";
            // A random instance id is refused with Unauthorized and cancels the program's lifetime
            // token, which is why this test must run last.
            Assert.Equal(HttpStatusCode.Unauthorized, await ShellHost.Post("exec", command));
            Assert.True(ProgramLifetimeManager.Instance.GetToken().IsCancellationRequested);
        }

        /// <summary>Waits up to 10 s for a condition that the shell reaches after a command's completion.</summary>
        private static async Task Eventually(Func<bool> condition)
        {
            // Checks every 50 ms and fails after 200 failed checks, about 10 s.
            for (var waited = 0; !condition(); waited++)
            {
                Assert.True(waited < 200);
                await Task.Delay(50);
            }
        }

        /// <summary>Posts a command for issuer Acme and returns its responses up to Completed or Error.</summary>
        private Task<List<JObject>> Exec(string type, string fields = "", bool? error = false)
            => this.Shell.Exec(type, fields, "Acme", DataPath, $"{DataPath}/acme.cre", error, locale: null);

        /// <summary>Posts a query on issuer Acme and returns its results up to the given type.</summary>
        private Task<List<JObject>> Query(string type, string fields, string lastType)
            => this.Shell.Query(type, fields, "Acme", DataPath, Guid.NewGuid(), lastType);
    }
}
