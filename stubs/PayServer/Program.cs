// Stand-in for the pay server's bank-info service: bank lookup by IBAN (or account and BIC) and the bank updates with the banks' EBICS and CLX addresses.
using System;
using System.Linq;
using System.Threading;

namespace PayServer
{
    /// <summary>
    /// PayServer --port 8094 --banks banks.json (the port may also come from PAY_SERVER_PORT).
    /// The banks file lists each bank (Iid, Bic, Name, Address) with its channels and its EBICS
    /// and CLX servers. Point the shell at it in Banking.config:
    /// "BankHelperIbanUrl": "http://127.0.0.1:8094/pay/v1/bank-info/iban/",
    /// "BankHelperUpdatesUrl": "http://127.0.0.1:8094/pay/v1/bank-info/updates/".
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            int port = int.Parse(Arg("--port") ?? Environment.GetEnvironmentVariable("PAY_SERVER_PORT") ?? "8094");
            using (var server = new Server(port, Arg("--banks") ?? Path.Combine(AppContext.BaseDirectory, "banks.json")))
            {
                server.Start();
                Console.WriteLine("pay server listening on " + server.Url);
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
