using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Quanotra.Banking.Shell.Backend;
using Xunit;

namespace Quanotra.Banking.Shell.Tests
{
    public sealed class ShellServerTests
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// The server is a process-wide singleton, started once as the program starts it, and a
        /// command carrying another shell's instance id stops it: the jobs run in this order.
        /// </summary>
        [Fact]
        public async Task ServerAnswersEchoRunsLoadIssuerAndRefusesAForeignInstance()
        {
            var instanceId = Guid.NewGuid();
            AppInitializer.Instance.Initialize();
            ProgramOptions.Instance.CommunicationProtocol = CommunicationProtocol.Http;
            HttpBackendModule.Instance.Start(instanceId, null, null);

            var echo = await Client.GetStringAsync(HttpServerConfigManager.Instance.GetFullRoute("echo"));
            Assert.Contains($"Instance Id: {instanceId}", echo);

            // LoadIssuer on a new data folder: its responses are PUT to the callback url.
            var callbacks = new BlockingCollection<string>();
            var callbackUrl = $"http://127.0.0.1:{FreePort()}/callback/";
            using var listener = new HttpListener();
            listener.Prefixes.Add(callbackUrl);
            listener.Start();
            _ = Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    callbacks.Add(new StreamReader(context.Request.InputStream).ReadToEnd());
                    context.Response.Close();
                }
            });
            var dataPath = Directory.CreateTempSubdirectory().FullName;
            var load = $"{{\"Type\":\"LoadIssuer\",\"Identification\":\"{Guid.NewGuid()}\",\"Context\":{{\"InstanceId\":\"{instanceId}\"}},"
                + $"\"UserConfig\":{{\"Issuer\":\"Acme\",\"Url\":\"{callbackUrl}\",\"DataPath\":\"{dataPath}\",\"FilePath\":\"{dataPath}/acme.crb\"}}}}";
            var loaded = await Client.PostAsync(HttpServerConfigManager.Instance.GetFullRoute("exec"), new StringContent(load, Encoding.UTF8));
            Assert.Equal(HttpStatusCode.OK, loaded.StatusCode);
            string callback;
            do
            {
                Assert.True(callbacks.TryTake(out callback, TimeSpan.FromSeconds(60)));
            }
            while (!callback.Contains("\"Type\": \"Completed\"") && !callback.Contains("\"Type\": \"Error\""));
            Assert.Contains("\"Type\": \"Completed\"", callback);

            var command = $"{{\"Type\":\"PingIssuer\",\"Identification\":\"{Guid.NewGuid()}\",\"Context\":{{\"InstanceId\":\"{Guid.NewGuid()}\"}}}}";
            var response = await Client.PostAsync(HttpServerConfigManager.Instance.GetFullRoute("exec"), new StringContent(command, Encoding.UTF8));
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            Assert.True(ProgramLifetimeManager.Instance.GetToken().IsCancellationRequested);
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
}
