using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace SwissQRInvoice.Model
{
    public static class ResourcesManager
    {
        /// <summary>
        /// Looks for a file under "Resources" beside the process executable first, and otherwise
        /// beside this assembly.
        /// </summary>
        public static string GetFullPath(string path)
        {
            // We'll check for two options:
            // 1. The dll is co-located with the executable in that location, so check for the subfolder
            // 2. Otherwise, the resources are in the subfolder next to this dll
            var firstOption = Path.Combine(
                Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName),
                "Resources",
                path);

            // The fallback path is returned without checking that it exists.
            if (File.Exists(firstOption))
                return firstOption;

            var selfLocation = new Uri(typeof(ResourcesManager).GetTypeInfo().Assembly.Location);
            return Path.Combine(
                Path.GetDirectoryName(Uri.UnescapeDataString(selfLocation.AbsolutePath)),
                "Resources",
                path);
        }
    }
}
