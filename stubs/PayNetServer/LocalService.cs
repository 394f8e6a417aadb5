// Base of the local stand-in services (PayNetServer, B2BServer): an HTTP listener on 127.0.0.1 with a port setting.
using System;
using System.Net;
using System.Text;
using Stubs;

namespace LocalServices
{
    public abstract class LocalService
    {
        readonly LoopbackHttpServer http;

        protected LocalService(int port)
        {
            this.http = new LoopbackHttpServer (port, this.OnRequest);
        }

        public void Start()
        {
            this.http.Start ();
        }

        public void Stop()
        {
            this.http.Dispose ();
        }

        /// <summary>
        /// Starts the service and serves until the process is ended.
        /// </summary>
        protected static void Serve(LocalService service, string name, string[] args)
        {
            service.Start ();
            Console.WriteLine ("{0} listening on 127.0.0.1:{1}, folder {2}", name, args[1], args[0]);
            System.Threading.Thread.Sleep (System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Returns the status code and the text of the answer.
        /// </summary>
        protected abstract (int Status, string Text) Answer(HttpListenerRequest request);

        void OnRequest(HttpListenerContext context)
        {
            var answer = this.Answer (context.Request);
            var bytes = Encoding.UTF8.GetBytes (answer.Text);
            context.Response.StatusCode = answer.Status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write (bytes, 0, bytes.Length);
            context.Response.Close ();
        }
    }
}
