using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Quanotra.Banking.Base;
using Quanotra.Banking.Shell.Backend;
using Quanotra.Banking.Storage;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Quanotra.Banking.Shell.Tests
{
    /// <summary>
    /// Starts the server once as the program starts it (a process-wide singleton), with a callback
    /// listener for the responses (PUT to UserConfig.Url) and the query results (PUT to ResultUrl).
    /// </summary>
    public sealed class ShellFixture
    {
        public readonly Guid InstanceId = Guid.NewGuid();
        public readonly string DataPath = Directory.CreateTempSubdirectory().FullName;
        public readonly string CallbackUrl = $"http://127.0.0.1:{ShellServerTests.FreePort()}/";
        public readonly List<JsonElement> Messages = new List<JsonElement>();

        public ShellFixture()
        {
            AppInitializer.Instance.Initialize();
            ProgramOptions.Instance.CommunicationProtocol = CommunicationProtocol.Http;
            HttpBackendModule.Instance.Start(this.InstanceId, null, null);

            var listener = new HttpListener();
            listener.Prefixes.Add(this.CallbackUrl);
            listener.Start();
            _ = Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    var message = JsonDocument.Parse(new StreamReader(context.Request.InputStream).ReadToEnd()).RootElement;
                    lock (this.Messages)
                    {
                        this.Messages.Add(message);
                    }
                    context.Response.Close();
                }
            });
        }
    }

    /// <summary>Runs the tests of a class in the order they are written.</summary>
    public sealed class DeclarationOrderer : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
            => testCases.OrderBy(testCase => ((IReflectionMethodInfo)testCase.TestMethod.Method).MethodInfo.MetadataToken);
    }

    /// <summary>
    /// Each job of the shell through its HTTP routes, in order: the issuer is loaded first, and a
    /// command carrying another shell's instance id stops the server, so that job comes last.
    /// </summary>
    [TestCaseOrderer("Quanotra.Banking.Shell.Tests.DeclarationOrderer", "Quanotra.Banking.Shell.Tests")]
    public sealed class ShellServerTests : IClassFixture<ShellFixture>
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly ShellFixture Shell;

        public ShellServerTests(ShellFixture shell)
        {
            this.Shell = shell;
        }

        [Fact]
        public async Task ServerAnswersEchoAndLoadsAnIssuerOnANewDataFolder()
        {
            var echo = await Client.GetStringAsync(HttpServerConfigManager.Instance.GetFullRoute("echo"));
            Assert.Contains($"Instance Id: {this.Shell.InstanceId}", echo);

            Completed(await this.Exec("LoadIssuer"));
        }

        [Fact]
        public async Task PingIssuerCompletes()
        {
            Completed(await this.Exec("PingIssuer"));
        }

        [Fact]
        public async Task SetSettingIsReadByGetSettingAndTheSettingsQuery()
        {
            Completed(await this.Exec("SetSetting", "\"Name\":\"Color\",\"Value\":\"blue\""));

            var got = await this.Exec("GetSetting", "\"Name\":\"Color\"");
            Assert.Contains(got, message => message.GetProperty("Type").GetString() == "Event" && message.ToString().Contains("blue"));

            var results = await this.Query("Settings", "\"Field\":\"Color\"", "QueryCompleted");
            Assert.Contains(results, result => result.GetProperty("Type").GetString() == "Data" && result.GetProperty("Data").ToString().Contains("blue"));
        }

        [Fact]
        public async Task ViewsPingAndDiffsQueriesAnswerAndAbortQueryStopsOne()
        {
            var views = await this.Query("Views", "\"Table\":\"IbanAccounts\",\"Count\":true,\"Page\":0,\"ItemsPerPage\":10,\"SortKey\":\"Title\",\"SortDir\":\"Desc\","
                + "\"Filtering\":{\"Aggregate\":\"And\",\"Filters\":[{\"Field\":\"Title\",\"Value\":\"x\",\"Predicate\":\"Contains\"}]}", "QueryCompleted");
            Assert.DoesNotContain(views, result => result.GetProperty("Type").GetString() == "Error");
            Assert.Contains(views, result => result.GetProperty("Type").GetString() == "Data");

            var pings = await this.Query("Ping", "", "Data");
            Assert.Equal("5000", pings.Last().GetProperty("Data").GetString());

            // Diffs streams the event store's changes (here the setting set above) until aborted.
            var queryId = Guid.NewGuid();
            var diffs = await this.Query("Diffs", "\"Middleware\":\"test\"", "Data", queryId: queryId);
            Assert.Contains("SettingSet", diffs.Last().GetProperty("Data").GetString());
            var abort = $"{{\"QueryId\":\"{queryId}\",\"Issuer\":\"Acme\",\"Context\":{{\"InstanceId\":\"{this.Shell.InstanceId}\"}}}}";
            Assert.Equal(HttpStatusCode.OK, (await Client.PostAsync(HttpServerConfigManager.Instance.GetFullRoute("abortQuery"), new StringContent(abort, Encoding.UTF8))).StatusCode);
            Assert.Equal("QueryAborted", Last(await this.Until("QueryId", queryId, "QueryAborted")));
        }

        [Fact]
        public async Task CreateBackupSaveDataAndRestoreDataComplete()
        {
            Completed(await this.Exec("CreateBackup"));

            var archive = Path.Combine(this.Shell.DataPath, "saved.zip");
            Completed(await this.Exec("SaveData", $"\"ArchivePath\":\"{archive}\""));
            Assert.True(File.Exists(archive));

            Completed(await this.Exec("RestoreData", $"\"ArchivePath\":\"{archive}\",\"Force\":true"));
        }

        [Fact]
        public async Task MigrateAndRepareDataComplete()
        {
            Completed(await this.Exec("Migrate"));
            Completed(await this.Exec("RepareData", "\"RemoveDatabases\":false"));
        }

        /// <summary>The licence check stays in force: the validation server's stand-in refuses.</summary>
        [Fact]
        public async Task CheckUpdatesSubscriptionIsAnsweredNotValid()
        {
            var port = FreePort();
            using var server = UpdatesValidationServer.Program.Start(port);
            var configuration = InterfaceProvider.Provide<IConfiguration>();
            configuration.SetString("UpdatesValidationUrl", $"http://127.0.0.1:{port}/validate/");
            configuration.SetString("InstalledProducts", "CresusComptabilite=12345-678901-2345-678901");

            var responses = await this.Exec("CheckUpdatesSubscription");
            Assert.Equal("Completed", Last(responses));
            var state = responses.Single(message => message.GetProperty("Type").GetString() == "Event").ToString();
            Assert.Contains("\"Activated\": false", state);
            Assert.Contains("\"ErrorCode\": \"None\"", state);
        }

        [Fact]
        public async Task ACommandWithAMissingOrWrongFieldIsAnsweredWithAnError()
        {
            Assert.Equal("Error", Last(await this.Exec("SetSetting", "\"Value\":\"blue\"")));
            Assert.Equal("Error", Last(await this.Exec("RestoreData", $"\"ArchivePath\":\"{Path.Combine(this.Shell.DataPath, "none.zip")}\"")));
        }

        [Fact]
        public async Task UnloadIssuerClosesTheIssuerAndDisposeIssuerDisposesIt()
        {
            Completed(await this.Exec("UnloadIssuer"));
            var refused = await this.Exec("PingIssuer");
            Assert.Contains("not been opened", refused.Last().GetProperty("Message").GetString());

            Completed(await this.Exec("LoadIssuer"));
            Completed(await this.Exec("DisposeIssuer"));
        }

        [Fact]
        public async Task ACommandForAnotherShellInstanceStopsTheServer()
        {
            var command = $"{{\"Type\":\"PingIssuer\",\"Identification\":\"{Guid.NewGuid()}\",\"Context\":{{\"InstanceId\":\"{Guid.NewGuid()}\"}}}}";
            var response = await Client.PostAsync(HttpServerConfigManager.Instance.GetFullRoute("exec"), new StringContent(command, Encoding.UTF8));
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            Assert.True(ProgramLifetimeManager.Instance.GetToken().IsCancellationRequested);
        }

        /// <summary>Posts a command for issuer Acme and returns its responses up to Completed or Error.</summary>
        private async Task<List<JsonElement>> Exec(string type, string fields = "")
        {
            var id = Guid.NewGuid();
            var command = $"{{\"Type\":\"{type}\",\"Identification\":\"{id}\",\"Context\":{{\"InstanceId\":\"{this.Shell.InstanceId}\"}},"
                + $"\"UserConfig\":{{\"Issuer\":\"Acme\",\"Url\":\"{this.Shell.CallbackUrl}\",\"DataPath\":\"{this.Shell.DataPath}\",\"FilePath\":\"{this.Shell.DataPath}/acme.cre\"}}"
                + (fields == "" ? "" : "," + fields) + "}";
            var response = await Client.PostAsync(HttpServerConfigManager.Instance.GetFullRoute("exec"), new StringContent(command, Encoding.UTF8));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return await this.Until("CommandId", id, "Completed", "Error");
        }

        /// <summary>Posts a query on issuer Acme and returns its results up to one of the given types.</summary>
        private async Task<List<JsonElement>> Query(string type, string fields, string lastType, string otherLastType = null, Guid? queryId = null)
        {
            var id = queryId ?? Guid.NewGuid();
            var query = $"{{\"Type\":\"{type}\",\"QueryId\":\"{id}\",\"Issuer\":\"Acme\",\"Context\":{{\"InstanceId\":\"{this.Shell.InstanceId}\"}},"
                + $"\"ResultUrl\":\"{this.Shell.CallbackUrl}\",\"DataPath\":\"{this.Shell.DataPath}\"" + (fields == "" ? "" : "," + fields) + "}";
            var response = await Client.PostAsync(HttpServerConfigManager.Instance.GetFullRoute("query"), new StringContent(query, Encoding.UTF8));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return await this.Until("QueryId", id, lastType, otherLastType ?? lastType);
        }

        private async Task<List<JsonElement>> Until(string idName, Guid id, string lastType, string otherLastType = null)
        {
            for (var waited = 0; waited < 600; waited++)
            {
                lock (this.Shell.Messages)
                {
                    var messages = this.Shell.Messages
                        .Where(message => message.TryGetProperty(idName, out var value) && value.GetString() == id.ToString())
                        .ToList();
                    if (messages.Any(message => Last(messages) == lastType || Last(messages) == otherLastType))
                    {
                        return messages;
                    }
                }
                await Task.Delay(100);
            }
            lock (this.Shell.Messages)
            {
                throw new TimeoutException($"No {lastType} for {id}: " + string.Join(Environment.NewLine, this.Shell.Messages.Where(message => message.ToString().Contains(id.ToString()))));
            }
        }

        private static void Completed(List<JsonElement> messages) => Assert.True(Last(messages) == "Completed", string.Join(Environment.NewLine, messages));

        private static string Last(List<JsonElement> messages) => messages.LastOrDefault().ValueKind == JsonValueKind.Undefined ? null : messages.Last().GetProperty("Type").GetString();

        internal static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }
    }
}
