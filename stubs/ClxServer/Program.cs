// Stand-in for a bank's clx REST server: OAuth browser sign-in and tokens, accounts, camt downloads, pain.001 upload with pain.002 status reports.
using System;
using System.Linq;
using System.Threading;

namespace ClxServer
{
    /// <summary>
    /// ClxServer --port 8097 --folder DIR --user LOGIN:PASSWORD --client CLIENTID:SECRET
    /// (the port may also come from CLX_PORT). The bank's clx server addresses point at
    /// http://127.0.0.1:PORT/oauth/authorize, /oauth/token and /api. Accounts are the folders
    /// DIR/accounts/IBAN, with camt files in DIR/accounts/IBAN/CAMT053 (or CAMT054); uploads land in
    /// DIR/upload.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            int port = int.Parse(Arg("--port") ?? Environment.GetEnvironmentVariable("CLX_PORT") ?? "8097");
            var user = (Arg("--user") ?? "user:password").Split(':');
            var client = (Arg("--client") ?? "client:secret").Split(':');
            using (var server = new Server(port, Arg("--folder") ?? "clx", (user[0], user[1]), (client[0], client[1])))
            {
                server.Start();
                Console.WriteLine("clx server listening on " + server.Url);
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
