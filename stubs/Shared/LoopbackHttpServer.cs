// Start-up shared by the HTTP stand-ins (compiled into each as a linked file): an HttpListener on 127.0.0.1 handing each request to the stand-in.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Stubs
{
    internal sealed class LoopbackHttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Action<HttpListenerContext> handle;

        /// <summary>
        /// Port 0 takes a free port. The listener serves the paths under <paramref name="path"/>.
        /// </summary>
        public LoopbackHttpServer(int port, Action<HttpListenerContext> handle, string path = "/")
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            this.handle = handle;
            Port = port;
            Url = $"http://127.0.0.1:{port}";
            listener.Prefixes.Add(Url + path);
        }

        public int Port { get; }

        /// <summary>http://127.0.0.1:port, without a closing slash.</summary>
        public string Url { get; }

        public LoopbackHttpServer Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => handle(context));
                }
            });
            return this;
        }

        public void Dispose() => listener.Close();
    }
}
