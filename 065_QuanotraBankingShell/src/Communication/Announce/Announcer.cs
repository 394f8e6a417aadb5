/*
 * Tells a parent endpoint that this shell is up by sending an AnnounceMessage over the configured
 * protocol. Announce gathers the API versions and platform from providers registered with
 * InterfaceProvider, then picks the HTTP or the window-messaging sender. The two senders build the
 * same message from different server config managers and block until the send finishes. Send
 * failures are logged to the crash log, and to the network log when LogCommunication is on, but
 * are not rethrown, so a failed announce does not stop the caller.
 */
using System;
using System.Globalization;
using System.Net;
using System.Threading;

using Quanotra.Banking.Api;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Core;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Network;
using Quanotra.Banking.Shell.Backend;
using Quanotra.Banking.Storage.Log;

using Newtonsoft.Json;

namespace Quanotra.Banking.Shell.Communication.Announce
{
    internal class Announcer
    {
        private static Announcer instance;
        /// <summary>
        /// The single instance is created on first access and reused afterwards. The class holds no
        /// other state.
        /// </summary>
        public static Announcer Instance => (instance ?? (instance = new Announcer()));

        public void Announce(Guid instanceId, String announceEndpoint)
        {
            // The network log gets this line only when LogCommunication is on, while the global
            // log below gets it every time.
            if (ProgramOptions.Instance.LogCommunication)
            {
                NetworkLogger.Instance.WriteLine("Sending Announce request to endpoint at {0}", announceEndpoint);
            }
            
            InterfaceProvider.Provide<ILogger>().WriteGlobal("Sending Announce request to endpoint at {0}", announceEndpoint);

            string version = InterfaceProvider.Provide<IServiceFactory>().GetApiVersion(3);
            string completeVersion = InterfaceProvider.Provide<IServiceFactory>().GetCompleteApiVersion();
            Platforms platform = InterfaceProvider.Provide<IPlatform>().GetPlatform();
            
            // Only Messaging and Http are handled. Any other protocol value sends nothing, and
            // Announce returns without logging a failure.
            switch (ProgramOptions.Instance.CommunicationProtocol)
            {
                case CommunicationProtocol.Messaging:
                    this.SendJsonToMessagingEndpoint(announceEndpoint, instanceId, version, completeVersion, platform,
                        ProgramOptions.Instance.SecurityInfo);
                    break;

                case CommunicationProtocol.Http:
                    this.SendJsonToHttpEndpoint(announceEndpoint, instanceId, version, completeVersion, platform,
                        ProgramOptions.Instance.SecurityInfo);
                    break;
            }
        }

        private void SendJsonToHttpEndpoint
        (
            string url,
            Guid instanceId,
            string version,
            string completeVersion,
            Platforms platform,
            ISecurityInfo securityInfo
        )
        {
            try
            {
                // The host is always the loopback address, and the port comes from the HTTP server
                // config, formatted with the invariant culture. Routes are sent as relative paths,
                // as returned by the config manager.
                var message = new AnnounceMessage
                (
                    host: "127.0.0.1",
                    port: HttpServerConfigManager.Instance.Port.ToString(CultureInfo.InvariantCulture),
                    instanceId: instanceId,
                    platform: platform,
                    version: version,
                    completeVersion: completeVersion,
                    commandListeningRoute: HttpServerConfigManager.Instance.GetRelativeRoute("exec"),
                    shutdownRoute: HttpServerConfigManager.Instance.GetRelativeRoute("shutdown"),
                    queryRoute: HttpServerConfigManager.Instance.GetRelativeRoute("query"),
                    abortQueryRoute: HttpServerConfigManager.Instance.GetRelativeRoute("abortQuery"),
                    simulateCommunicationProblem: HttpServerConfigManager.Instance.GetRelativeRoute("simulateCommunicationProblem")
                );
                // Result blocks until the send finishes, and a faulted task surfaces as an
                // AggregateException, which the catch below handles.
                var result = InterfaceProvider.Provide<INetworkClient>().SendJsonAsync(
                    url,
                    message,
                    CancellationToken.None,
                    100000,
                    true,
                    securityInfo).Result;
                
                // Item1 is the HTTP status and Item2 the error text. Any status other than 200 OK
                // is written as a crash built from that text, but nothing is thrown.
                if (result.Item1 != HttpStatusCode.OK)
                {
                    InterfaceProvider.Provide<ILogger>().WriteCrash(new Exception(result.Item2), "An error occurred while sending announce to url {0}", url);
                }
                
                if (ProgramOptions.Instance.LogCommunication)
                {
                    NetworkLogger.Instance.WriteLine("Rec http code {0}\n\n", result.Item1.ToString());

                    if (result.Item1 != HttpStatusCode.OK)
                    {
                        NetworkLogger.Instance.WriteLine("Error sending announce message to {0}: {1}\n", url, result.Item2);
                    }
                }
            }
            catch(AggregateException aex)
            {
                // Communication problem with central banking
                if (ProgramOptions.Instance.LogCommunication)
                {
                    NetworkLogger.Instance.WriteLine("Error sending announce message to {0}: {1}\n\n", url, aex.GetFullMessage());
                }
                
                // Only AggregateException is caught here; any other exception type propagates out
                // of Announce.
                InterfaceProvider.Provide<ILogger>().WriteCrash(aex, $"Error sending announce message to {url}");
            }
        }

        private void SendJsonToMessagingEndpoint
        (
            string targetHwnd,
            Guid instanceId,
            string version,
            string completeVersion,
            Platforms platform,
            ISecurityInfo securityInfo
        )
        {
            try
            {
                // For messaging, the host field carries this shell's own window handle from
                // MessagingServerConfigManager as a string, and the port is empty.
                var message = new AnnounceMessage
                (
                    host: MessagingServerConfigManager.Instance.Hwnd.ToStringHwnd(),
                    port: "",
                    instanceId: instanceId,
                    platform: platform,
                    version: version,
                    completeVersion: completeVersion,
                    commandListeningRoute: MessagingServerConfigManager.Instance.GetRelativeRoute("exec"),
                    shutdownRoute: MessagingServerConfigManager.Instance.GetRelativeRoute("shutdown"),
                    queryRoute: MessagingServerConfigManager.Instance.GetRelativeRoute("query"),
                    abortQueryRoute: MessagingServerConfigManager.Instance.GetRelativeRoute("abortQuery"),
                    simulateCommunicationProblem: MessagingServerConfigManager.Instance.GetRelativeRoute("simulateCommunicationProblem")
                );
                // The target handle arrives as a string and is converted back to a pointer. This
                // shell's own handle goes along as the second argument.
                var result = MessagingClient.Instance.SendJsonAsync(
                    targetHwnd.ToPtrHwnd(),
                    MessagingServerConfigManager.Instance.Hwnd,
                    message,
                    100000,
                    true,
                    securityInfo).Result;

                // The messaging client answers with a string. Null, empty or whitespace means
                // success, and anything else is error text that is logged as a crash.
                if (!String.IsNullOrWhiteSpace(result))
                {
                    InterfaceProvider.Provide<ILogger>().WriteCrash(new Exception(result), "An error occurred while sending announce to {0}", targetHwnd);
                }
                
                if (ProgramOptions.Instance.LogCommunication)
                {
                    // Logs "OK" when EnsureNull yields null, and the response text otherwise.
                    NetworkLogger.Instance.WriteLine("Rec response {0}\n\n", result.EnsureNull() ?? "OK");

                    if (!String.IsNullOrWhiteSpace(result))
                    {
                        NetworkLogger.Instance.WriteLine("Error sending announce message to {0}: {1}\n", targetHwnd, result);
                    }
                }
            }
            catch(AggregateException aex)
            {
                // Communication problem with central banking
                if (ProgramOptions.Instance.LogCommunication)
                {
                    NetworkLogger.Instance.WriteLine("Error sending announce message to {0}: {1}\n\n", targetHwnd, aex.GetFullMessage());
                }
                
                InterfaceProvider.Provide<ILogger>().WriteCrash(aex, $"Error sending announce message to {targetHwnd}");
            }
        }
    }
}
