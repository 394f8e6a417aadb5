/*
 * Immutable payload a shell sends to announce itself: where it can be reached, its instance id,
 * platform and API versions, and the relative routes for commands, shutdown, queries, query aborts
 * and simulated communication problems. Announcer fills it with a loopback host and port for HTTP,
 * or with a window handle and an empty port for messaging.
 */
using System;
using Quanotra.Banking.Base.Core;
using Quanotra.Banking.Shell.Backend;

namespace Quanotra.Banking.Shell.Communication.Announce
{
    internal class AnnounceMessage
    {
        /// <summary>
        /// The last parameter is stored in SimulateCommunicationProblemRoute, and every other
        /// parameter maps to the property of the same name. No argument is checked for null.
        /// </summary>
        public AnnounceMessage
        (
            String host,
            String port,
            Guid instanceId,
            Platforms platform,
            string version,
            string completeVersion,
            String commandListeningRoute,
            String shutdownRoute,
            String queryRoute,
            String abortQueryRoute,
            String simulateCommunicationProblem
        )
        {
            this.Host                              = host;
            this.Port                              = port;
            this.InstanceId                        = instanceId;
            this.Platform                          = platform;
            this.Version                           = version;
            this.CompleteVersion                   = completeVersion;
            this.CommandListeningRoute             = commandListeningRoute;
            this.ShutdownRoute                     = shutdownRoute;
            this.QueryRoute                        = queryRoute;
            this.AbortQueryRoute                   = abortQueryRoute;
            this.SimulateCommunicationProblemRoute = simulateCommunicationProblem;
        }

        public String Host { get; }
        public String Port { get; }
        public Guid InstanceId { get; }
        public Platforms Platform { get; }
        public String Version { get; }
        public String CompleteVersion { get; }
        public String CommandListeningRoute { get; }
        public String ShutdownRoute { get; }
        public String QueryRoute { get; }
        public String AbortQueryRoute { get; }
        public String SimulateCommunicationProblemRoute { get; }
    }
}
