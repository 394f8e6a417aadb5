/*
 * Checks whether a mail host has MX records by asking the configured DNS server, and remembers
 * each answer per host. The async path checks a shared dictionary first, then probes repeatedly
 * until one probe completes without throwing. The sync path starts that async check from a new
 * thread and waits on a semaphore for up to one second. Hosts that turn out to have no MX records
 * are collected for reporting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Net.Internal;

namespace Quanotra.Net
{
    public class DnsMailResolver
    {
        public static readonly DnsMailResolver Instance = new DnsMailResolver();

        private readonly DnsLite dns;
        /// <summary>
        /// Cached result per host, shared by the sync, async and worker-thread paths. Every access
        /// locks the dictionary itself.
        /// </summary>
        private readonly Dictionary<string, bool> servers;
        private readonly List<string> fails;


        public DnsMailResolver()
        {
            this.dns = new DnsLite();
            this.servers = new Dictionary<string, bool>();
            this.fails = new List<string>();
            // The DNS server comes from the QUANOTRA_DNS_SERVERS setting ("host[:port]", ';'
            // between servers), else Google's public one.
            this.dns.SetDnsServers((Environment.GetEnvironmentVariable("QUANOTRA_DNS_SERVERS") ?? "8.8.8.8").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
        }

        /// <summary>
        /// Sorted alphabetically; the sort is applied lazily each time the sequence is enumerated.
        /// </summary>
        public IEnumerable<string> Fails => fails.OrderBy(x => x);

        public static string GetHost(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return "";
            }
            var i = address.IndexOf('@');
            if (i < 0)
            {
                return address;
            }
            return address.Substring(i + 1);
        }
        /// <summary>
        /// A cached host returns at once, without starting a thread.
        /// </summary>
        public bool ValidateMXRecordSync(string host)
        {
            lock (this.servers)
            {
                if (this.servers.TryGetValue(host, out var res)) return res;
            }
          
            var timeout = 1000;
            using (var sync = new SemaphoreSlim(0,1))
            using (var cts = new CancellationTokenSource())
            {
                // Carries the cancellation token into the worker and the result back out.
                var ver = new Data { Token = cts.Token };
                //start a thread with an async task
                var t = new Thread(()=>  ThreadValidateRecord(host, sync, ver));
                t.Start();
                // If no answer comes within one second this returns false and the lookup is
                // cancelled.
                if (!sync.Wait(timeout))
                {
                    cts.Cancel();
                    return false; //we timed out, execution failed
                }
                else
                {
                    return ver.Result; //validation result
                }
            }
           
        }

        /// <summary>
        /// Starts the check and returns immediately. The continuation stores the result and then
        /// releases the semaphore. If the check ends in cancellation or a fault, reading
        /// task.Result throws, no release happens, and the waiting caller falls through to its
        /// timeout.
        /// </summary>
        private void ThreadValidateRecord(string host, SemaphoreSlim sync, Data data)
        {
            _ = ValidateMXRecord(host, data.Token).ContinueWith(task =>
            {
                data.Result = task.Result;
                sync.Release();
            });
        }

        class Data
        {
            public bool Result { get; set; }
            public CancellationToken Token { get; set; }
        }

        public async Task<bool> ValidateMXRecord(string host, CancellationToken ct=default)
        {
            lock (this.servers)
            {
                if (this.servers.TryGetValue(host, out var test))  return test; //memoizing
            }
            int count = 0;
            while (true)
            {
                // Checked once per attempt. The delay below also observes the token, so cancelling
                // during a wait throws OperationCanceledException.
                ct.ThrowIfCancellationRequested();
                try
                {
                    var res = await this.ProbeDns(host).ConfigureAwait(false);
                    lock (this.servers)
                    {
                        // Both true and false answers are cached. Attempts that throw are not
                        // cached.
                        this.servers[host] = res;
                    }
                    return res;
                }
                catch
                {
                    // ms, *10 +1 for progression
                    int next = count < 10 ? 11 : (count < 100 ? 111 : 1111);
                    await Task.Delay(next, ct).ConfigureAwait(false); //wait a bit
                }

                count++;
            }
        }

        // Query dns server...
        private async Task<bool> ProbeDns(string host)
        {
            var records = await this.dns.GetMXRecords(host).ConfigureAwait(false);
            // An empty record list counts as failure and adds the host to the fail list.
            if (records.Count == 0)
            {
                System.Diagnostics.Trace.WriteLine(host + " has no valid MX record");
                this.fails.Add(host);
                return false;
            }
            return true;
        }
    }
}
