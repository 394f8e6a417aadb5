/*
 * Checks the INetworkClient implementation against a real local HTTP listener and against a socket
 * that never answers. Exchange serves a single request, answers it with "done", and returns the
 * request method, the raw body and the client's own result. The tests cover plain and encrypted
 * JSON sending, the difference between reporting and throwing on an unreachable URL, and early
 * ending when a cancellation token fires.
 */
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Implementation;
using Quanotra.Banking.Base.Network;
using Xunit;

namespace Quanotra.Banking.Base.Implementation.Tests
{
    public class NetworkClientTests
    {
        public NetworkClientTests()
        {
            BaseInterfaceInitializer.Initialize();
        }

        /// <summary>
        /// Binding to port 0 lets the operating system pick an unused port. The listener is stopped
        /// right away so that the port is free for whatever the caller starts next.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Answers one request with "done" and hands back its method and body.
        /// </summary>
        private static async Task<(string Method, byte[] Body, Tuple<HttpStatusCode, string> Result)> Exchange(Func<string, Task<Tuple<HttpStatusCode, string>>> send)
        {
            // The client's task is awaited only after the response has been written and closed.
            // With blocking set, that task waits for the reply, so awaiting it before the listener
            // answers would never finish.
            var url = $"http://127.0.0.1:{FreePort()}/";
            using var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            var contextTask = listener.GetContextAsync();
            var resultTask = send(url + "callback");
            var context = await contextTask;
            using var body = new MemoryStream();
            await context.Request.InputStream.CopyToAsync(body);
            var answer = System.Text.Encoding.UTF8.GetBytes("done");
            context.Response.StatusCode = 200;
            await context.Response.OutputStream.WriteAsync(answer);
            context.Response.Close();
            return (context.Request.HttpMethod, body.ToArray(), await resultTask);
        }

        [Fact]
        public async Task SendsJsonAndEncryptedJson()
        {
            var client = InterfaceProvider.Provide<INetworkClient>();

            // The object is serialized into the request body, and the test expects it to go out
            // with the PUT method.
            var plain = await Exchange(url => client.SendJsonAsync(url, new { Type = "Completed", Count = 2 }, CancellationToken.None, 5000, blocking: true));
            Assert.Equal("PUT", plain.Method);
            Assert.Equal(HttpStatusCode.OK, plain.Result.Item1);
            Assert.Equal("done", plain.Result.Item2);
            var json = Newtonsoft.Json.Linq.JObject.Parse(System.Text.Encoding.UTF8.GetString(plain.Body));
            Assert.Equal("Completed", (string)json["Type"]);
            Assert.Equal(2, (int)json["Count"]);

            // A 32-byte random key goes through the CryptoTests helper to build the security info,
            // and the same info must decrypt the body that was sent.
            var info = CryptoTests.SecurityInfo(RandomNumberGenerator.GetBytes(32));
            var secure = await Exchange(url => client.SendJsonAsync(url, new { Type = "Completed" }, CancellationToken.None, 5000, blocking: true, securityInfo: info));
            var decrypted = InterfaceProvider.Provide<ISymmetricEncryption>().DecryptBytes(secure.Body, info);
            Assert.Equal("Completed", (string)Newtonsoft.Json.Linq.JObject.Parse(decrypted)["Type"]);
        }

        [Fact]
        public async Task FailureIsReportedOrThrownWhenBlocking()
        {
            var client = InterfaceProvider.Provide<INetworkClient>();
            // Nothing listens on this port after FreePort stops its listener, so the connection is
            // expected to fail.
            var url = $"http://127.0.0.1:{FreePort()}/callback";

            // Without blocking, the failure comes back as an ExpectationFailed status and no
            // exception is thrown.
            var result = await client.SendJsonAsync(url, new { Type = "Event" }, CancellationToken.None, 2000);
            Assert.Equal(HttpStatusCode.ExpectationFailed, result.Item1);

            // With blocking set, the same failure has to come out as an exception.
            await Assert.ThrowsAnyAsync<Exception>(() => client.SendJsonAsync(url, new { Type = "Event" }, CancellationToken.None, 2000, blocking: true));
        }

        [Fact]
        public async Task CancelledRequestEndsBeforeItsTimeout()
        {
            var client = InterfaceProvider.Provide<INetworkClient>();
            // Accepts the connection but never answers.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/callback";
                // The token cancels after 500 ms, well before the 30000 timeout passed to the
                // send.
                using var cancel = new CancellationTokenSource(500);

                var send = client.SendJsonAsync(url, new { Type = "Event" }, cancel.Token, 30000);

                // If the send outlasts the 15-second delay, the cancellation was not honoured
                // before the timeout. An ended cancellation is then reported as ExpectationFailed
                // rather than thrown.
                Assert.Same(send, await Task.WhenAny(send, Task.Delay(15000)));
                Assert.Equal(HttpStatusCode.ExpectationFailed, (await send).Item1);
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
