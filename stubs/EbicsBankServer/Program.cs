// Stand-in for a bank's EBICS server (EBICS 2.4/H003 and 2.5/H004): INI, HIA, HPB, downloads with receipt, uploads.
using System;
using System.Linq;
using System.Threading;

namespace EbicsBankServer
{
    /// <summary>
    /// EbicsBankServer --port 8095 --host HOSTID --folder DIR --subscriber PARTNER:USER [--subscriber ...]
    /// (the port may also come from EBICS_BANK_PORT). Serves files put in DIR/download/ORDERTYPE and
    /// writes uploads to DIR/upload/ORDERTYPE.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            int port = int.Parse(Arg("--port") ?? Environment.GetEnvironmentVariable("EBICS_BANK_PORT") ?? "8095");
            var subscribers = args.Select((a, i) => a == "--subscriber" ? args[i + 1] : null).Where(s => s != null)
                .Select(s => s.Split(':')).Select(p => (p[0], p[1]));
            using (var server = new BankServer(port, Arg("--host") ?? "QUANOTRA", Arg("--folder") ?? "ebics-bank", subscribers))
            {
                server.Start();
                Console.WriteLine("EBICS bank listening on " + server.Url);
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
