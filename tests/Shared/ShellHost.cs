// Shared by the four shell test projects (linked into each): each runs the shell's server, a process-wide singleton, in its own test process.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using Quanotra.Banking.Shell.Backend;
using Xunit;

namespace Quanotra.Banking.Shell.Tests
{
    /// <summary>
    /// Starts the shell's server as the program starts it, with a listener for its callbacks (the responses
    /// PUT to UserConfig.Url and the query results PUT to ResultUrl), and sends it commands and queries as
    /// the front end sends them.
    /// </summary>
    public sealed class ShellHost
    {
        public static readonly HttpClient Client = new HttpClient();
        public readonly Guid InstanceId = Guid.NewGuid();
        public readonly string CallbackUrl = $"http://127.0.0.1:{FreePort()}/";
        private readonly List<JObject> messages = new List<JObject>();

        public ShellHost()
        {
            AppInitializer.Instance.Initialize();
            ProgramOptions.Instance.CommunicationProtocol = CommunicationProtocol.Http;
            HttpBackendModule.Instance.Start(this.InstanceId, null, null);
            Listen(this.CallbackUrl, body =>
            {
                lock (this.messages)
                {
                    this.messages.Add(JObject.Parse(body));
                }
            });
        }

        /// <summary>
        /// Points the pay server's bank lookup and bank updates (settings file Banking.config) at the given server.
        /// </summary>
        public static void UsePayServer(string url)
        {
            var config = Directory.CreateTempSubdirectory("config").FullName;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(config, "Quanotra", "Banking")).FullName, "Banking.config"),
                $"{{\"BankHelperIbanUrl\":\"{url}/pay/v1/bank-info/iban/\",\"BankHelperUpdatesUrl\":\"{url}/pay/v1/bank-info/updates/\"}}");
        }

        /// <summary>
        /// Posts a command and returns its responses, Completed or Error last (checked unless error is null).
        /// The fields are JSON members; a comma at either end is dropped.
        /// </summary>
        public async Task<List<JObject>> Exec(string type, string fields, string issuer, string dataPath, string filePath, bool? error = false, string locale = "fr-CH")
        {
            var id = Guid.NewGuid();
            Assert.Equal(HttpStatusCode.OK, await Post("exec", $"{{\"Type\":\"{type}\",\"Identification\":\"{id}\",\"Context\":{{\"InstanceId\":\"{this.InstanceId}\"}},\"UserConfig\":{{\"Issuer\":\"{issuer}\",\"Url\":\"{this.CallbackUrl}\","
                + $"\"DataPath\":\"{dataPath}\",\"FilePath\":\"{filePath}\"" + (locale == null ? "" : $",\"Locale\":\"{locale}\"") + "}" + Members(fields) + "}"));
            var responses = await this.Until("CommandId", id, "Completed", "Error");
            Assert.True(error == null || error == ((string)responses.Last()["Type"] == "Error"), $"{type}: " + string.Join(Environment.NewLine, responses));
            return responses;
        }

        /// <summary>
        /// Posts a query and returns its results up to one of the given types.
        /// </summary>
        public async Task<List<JObject>> Query(string type, string fields, string issuer, string dataPath, Guid queryId, params string[] lastTypes)
        {
            Assert.Equal(HttpStatusCode.OK, await Post("query", $"{{\"Type\":\"{type}\",\"QueryId\":\"{queryId}\",\"Issuer\":\"{issuer}\",\"Context\":{{\"InstanceId\":\"{this.InstanceId}\"}},"
                + $"\"ResultUrl\":\"{this.CallbackUrl}\",\"DataPath\":\"{dataPath}\"" + Members(fields) + "}"));
            return await this.Until("QueryId", queryId, lastTypes);
        }

        /// <summary>
        /// The rows of a Views table (each comes as one Data result).
        /// </summary>
        public async Task<List<JObject>> View(string table, string issuer, string dataPath)
        {
            var results = await this.Query("Views", $"\"Table\":\"{table}\",\"Count\":false,\"Page\":1,\"ItemsPerPage\":50,\"SortKey\":\"Identification\",\"SortDir\":\"Asc\"",
                issuer, dataPath, Guid.NewGuid(), "QueryCompleted", "QueryAborted", "Error");
            return results.Where(r => (string)r["Type"] == "Data").Select(r => JObject.Parse((string)r["Data"])).ToList();
        }

        /// <summary>
        /// The callbacks carrying the id, up to the first of one of the given types.
        /// </summary>
        public async Task<List<JObject>> Until(string idName, Guid id, params string[] lastTypes)
        {
            for (var waited = 0; ; waited++)
            {
                List<JObject> found;
                lock (this.messages)
                {
                    found = this.messages.Where(m => (string)m[idName] == id.ToString()).ToList();
                }
                var last = found.FindIndex(m => lastTypes.Contains((string)m["Type"]));
                if (last >= 0)
                {
                    return found.Take(last + 1).ToList();
                }
                Assert.True(waited < 6000, $"No {string.Join("/", lastTypes)} for {id}: " + string.Join(Environment.NewLine, found));
                await Task.Delay(20);
            }
        }

        public static async Task<HttpStatusCode> Post(string route, string body)
            => (await Client.PostAsync(HttpServerConfigManager.Instance.GetFullRoute(route), new StringContent(body, Encoding.UTF8))).StatusCode;

        /// <summary>
        /// Hands on the body of each request to the address, answering it at once.
        /// </summary>
        public static HttpListener Listen(string url, Action<string> take)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            _ = Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    take(new StreamReader(context.Request.InputStream).ReadToEnd());
                    context.Response.Close();
                }
            });
            return listener;
        }

        public static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        private static string Members(string fields) => fields.Trim(',') == "" ? "" : "," + fields.Trim(',');
    }
}
