// Base of the local stand-in services (PayNetServer, B2BServer): an HTTP listener on 127.0.0.1 with a port setting.
using System;
using System.Net;
using System.Text;

namespace LocalServices
{
    public abstract class LocalService
    {
        readonly HttpListener listener = new HttpListener ();

        protected LocalService(int port)
        {
            this.listener.Prefixes.Add ($"http://127.0.0.1:{port}/");
        }

        public void Start()
        {
            this.listener.Start ();
            this.listener.BeginGetContext (this.OnRequest, null);
        }

        public void Stop()
        {
            this.listener.Close ();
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

        void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = this.listener.EndGetContext (ar);
                this.listener.BeginGetContext (this.OnRequest, null);
            }
            catch (Exception)
            {
                return;  // listener stopped
            }

            var answer = this.Answer (context.Request);
            var bytes = Encoding.UTF8.GetBytes (answer.Text);
            context.Response.StatusCode = answer.Status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write (bytes, 0, bytes.Length);
            context.Response.Close ();
        }
    }
}
