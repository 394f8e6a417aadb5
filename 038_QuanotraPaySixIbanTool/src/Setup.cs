/*
 * Records the root folder once, and builds the DLL and data paths from it. On Windows, Configure
 * also points native library lookup at the DLL folder that matches the process bitness.
 */
using System;
using System.IO;

namespace Quanotra.Pay.SixIbanTool
{
    public static class Setup
    {
        private static string rootPath;

        public static void Configure(string rootPath)
        {
            // Only the first call takes effect; later calls are ignored, even with a different
            // path.
            if (Setup.rootPath == null)
            {
                Setup.rootPath = rootPath;
                // kernel32 exists on Windows only; elsewhere the kernel stand-in lies beside the assembly.
                if (OperatingSystem.IsWindows())
                {
                    Interop.SetDllDirectory(GetDllsPath());
                }
            }
        }

        public static string GetDllsPath()
        {
            // Before Configure runs, the root is null and Path.Combine throws
            // ArgumentNullException.
            if (Environment.Is64BitProcess)
            {
                return Path.Combine(GetRootPath(), "DLLs", "x64");
            }
            else
            {
                return Path.Combine(GetRootPath(), "DLLs", "Win32");
            }
        }

        public static string GetDataPath()
        {
            return Path.Combine(GetRootPath(), "Data");
        }

        public static string GetRootPath()
        {
            return rootPath;
        }
    }
}
