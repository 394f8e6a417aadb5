/*
 * Decides whether an existing file or directory lives on remote storage. The path must exist and
 * have readable attributes, otherwise the answer is false; a file is judged by its parent
 * directory. On Windows, a UNC root or a drive whose type is Network counts as remote; on other
 * systems, any path under /Volumes/ does.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Quanotra.Utility
{
    public static class PathEx
    {
        public static bool IsRemotePath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;

            DirectoryInfo dirInfo = null;
            System.IO.FileAttributes attributes = FileAttributes.None;
            try
            {
                // GetAttributes throws for missing or malformed paths, and the catch turns that
                // into false.
                attributes = File.GetAttributes(path);
            }
            catch (Exception)
            {
                return false;
            }

            if ((attributes & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
            {
                if (!System.IO.Directory.Exists(path))
                    return false;
                dirInfo = new DirectoryInfo(path);
            }
            else
            {
                if (!System.IO.File.Exists(path))
                    return false;
                dirInfo = new FileInfo(path).Directory;
            }

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                var currentRoot = dirInfo.Root.ToString();
                // UNC roots such as \\server\share begin with a backslash; mapped drives need the
                // drive lookup below.
                if (currentRoot.StartsWith(@"\"))
                {
                    return true;
                }
                foreach (var drive in DriveInfo.GetDrives())
                {
                    // Roots compare case-insensitively, so "c:\" matches "C:\".
                    if (currentRoot.ToLowerInvariant() == drive.RootDirectory.ToString().ToLowerInvariant())
                    {
                        if (drive.DriveType.ToString().Equals("Network"))
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                // check if path is under /Volumes
                if (dirInfo.FullName.StartsWith("/Volumes/"))
                {
                    // The match needs the trailing slash, so /Volumes itself returns false.
                    return true;
                }
            }
            return false;
        }
    }
}
