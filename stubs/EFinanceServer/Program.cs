// Stand-in for PostFinance's e-finance file-transfer server: login (PostFinance ID challenge, Mobile ID, app), file list, download, receipt, upload.
using System;
using System.Linq;
using System.Threading;

namespace EFinanceServer
{
    /// <summary>
    /// EFinanceServer --port 8096 --folder DIR --user EFINANCENR:USERID:PASSWORD:PASSCODEKEY [--user ...]
    /// (the port may also come from EFINANCE_PORT). Point the program at it with
    /// QUANOTRA_EFINANCE_URL=http://127.0.0.1:8096. Files in DIR/download/KIND (statement, status,
    /// bvr, ...) are served; uploads land in DIR/upload.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            int port = int.Parse(Arg("--port") ?? Environment.GetEnvironmentVariable("EFINANCE_PORT") ?? "8096");
            var users = args.Select((a, i) => a == "--user" ? args[i + 1] : null).Where(s => s != null)
                .Select(s => s.Split(':')).Select(p => new EFinanceUser(p[0], p[1], p[2], p[3]));
            using (var server = new Server(port, Arg("--folder") ?? "efinance", users))
            {
                server.Start();
                Console.WriteLine("e-finance server listening on " + server.Url);
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
