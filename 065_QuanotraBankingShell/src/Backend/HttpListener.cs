/*
 * Sends API responses as JSON over the network and keeps an HTML-ready log of that traffic.
 * ResponseSender.Send takes a response's payload and URL, optionally logs what kind of message is
 * going out, then hands it to the network client with the program-wide cancellation token.
 * Blocking responses wait for the reply on the calling thread; others are awaited on a thread-pool
 * task so the caller returns at once. Outcome lines go through the NetworkLogger singleton, which
 * echoes to the console and buffers HTML-encoded, timestamped entries that GetLogs joins into one
 * fragment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;

using Quanotra.Banking.Api;
using Quanotra.Banking.Api.Responses.Types;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Network;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Shell.Backend
{
    class NetworkLogger
    {
        /// <summary>
        /// Created lazily under instanceLock so concurrent first calls all get the same instance.
        /// </summary>
        public static NetworkLogger Instance { get { lock (instanceLock) { if (instance == null) instance = new NetworkLogger(); return instance; } } }
        static NetworkLogger instance;
        static readonly object instanceLock = new object();

        private NetworkLogger()
        {
            Logs = new List<string>();
        }
        ~NetworkLogger()
        {
            Logs.Clear();
        }

        readonly List<string> Logs;

        public void WriteLine(string line)
        {
            Console.WriteLine(line);
            // Entries are HTML-encoded and later joined with <br/>, so the buffer is meant for
            // HTML display; "hh" is a 12-hour clock, so 14:05:09.37 is stamped [02:05:09.37].
            lock (Logs)
                Logs.Add($"[{DateTime.Now.ToString("hh:mm:ss.ff", CultureInfo.InvariantCulture)}] {WebUtility.HtmlEncode(line)}");
        }

        public string GetLogs()
        {
            lock (Logs)
                return string.Join("<br/><br/>", Logs);
        }
    }

    public class ResponseSender
    {
        public ResponseSender()
        {
            Client = InterfaceProvider.Provide<INetworkClient>();
        }

        public void Send(IApiResponse apiResponse)
        {
            var apiResp = apiResponse.Response;
            var url = apiResponse.Url;

            if (ProgramOptions.Instance.ShowMessages)
            {
                // Events log their event type, errors and warnings their code, and anything else
                // its response type.
                if (apiResp is IEventResponse)
                    NetworkLogger.Instance.WriteLine($"\nSENDING: event {(apiResp as IEventResponse).Event.Type.ToString()}");
                else if (apiResp is IErrorResponse)
                    NetworkLogger.Instance.WriteLine($"\nSENDING: error {(apiResp as IErrorResponse).Code.ToString()}");
                else if (apiResp is IWarningResponse)
                    NetworkLogger.Instance.WriteLine($"\nSENDING: warning {(apiResp as IWarningResponse).Code.ToString()}");
                else
                    NetworkLogger.Instance.WriteLine($"\nSENDING: {apiResp.Type.ToString()}");
            }
            var t = Client.SendJsonAsync(url, apiResp, ProgramLifetimeManager.Instance.GetToken());
            if (apiResponse.Blocking)
            {
                try
                {
                    // Result blocks until the send completes and wraps any failure, including
                    // cancellation, in an AggregateException.
                    var result = t.Result;
                    if (ProgramOptions.Instance.ShowMessages)
                        NetworkLogger.Instance.WriteLine($"Rec http code {result.Item1.ToString()}\n");
                }
                catch (AggregateException e)
                {
                    if (ProgramOptions.Instance.ShowMessages)
                        NetworkLogger.Instance.WriteLine($"Error sending {e.InnerException?.Message}\n");

                    // Canceled means the program token aborted the send, so no inner exception is
                    // passed on; Faulted carries the real cause.
                    switch (t.Status)
                    {
                        case System.Threading.Tasks.TaskStatus.Canceled:
                            InterfaceProvider.Provide<ILogger>().WriteCrash(null, "Aborted connection to url {0}", url);
                            break;
                        case System.Threading.Tasks.TaskStatus.Faulted:
                            InterfaceProvider.Provide<ILogger>().WriteCrash(e.InnerException, "Could not send message to the specified url: {0}", url);
                            break;
                    }
                }
            }
            else
            {
                System.Threading.Tasks.Task.Run(async () =>
                {
                    try
                    {
                        // Awaiting unwraps the failure, so the catch receives the original
                        // exception rather than an AggregateException.
                        var result = await t;
                        if (ProgramOptions.Instance.ShowMessages)
                            NetworkLogger.Instance.WriteLine($"Rec http code {result.Item1.ToString()}\n");
                    }
                    catch (Exception e)
                    {
                        if (ProgramOptions.Instance.ShowMessages)
                            NetworkLogger.Instance.WriteLine($"Error sending {e.Message}\n");
                        InterfaceProvider.Provide<ILogger>().WriteCrash(e, "Error sending message");
                    }
                }).ConfigureAwait(false);
            }
        }
        readonly INetworkClient Client;
    }
}
