/*
 * Reports whether the process runs in a container by checking one environment variable.
 */
using System;

namespace Quanotra.Net.Utilities
{
    public static class DockerContext
    {
        public static bool IsRunningInContainer() => isRunningInContainer.Value;

        /// <summary>
        /// The variable is read once per process; any value other than "true" in any letter case,
        /// including a missing variable, yields false.
        /// </summary>
        private static Lazy<bool> isRunningInContainer = new Lazy<bool>(() =>
            (Environment.GetEnvironmentVariable("DOTNET_RUNNING_IN_CONTAINER") ?? @"").ToUpperInvariant() == @"TRUE");
    }
}
