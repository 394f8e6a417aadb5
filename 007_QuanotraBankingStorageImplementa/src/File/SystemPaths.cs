/*
 * Resolves and compares storage paths. Every helper first passes its input through
 * NormalizePathSeparators, so "\" and "/" both become the platform separator. GetRealPath keeps
 * absolute paths and bases relative ones on the configured data folder, or on the current
 * directory when there is none. Case sensitivity is probed on disk by IsFileSystemCaseSensitive,
 * which IsPathEqual uses when it is given Unknown. GetActualCasingPaths walks the tree folder by
 * folder to find the spellings that exist.
 */
namespace Quanotra.Banking.Storage.Implementation.File
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Quanotra.Banking.Base.Config;
    using Quanotra.Banking.Storage.File;

    /// <summary>
    /// Path rules of the storage layer: a relative path is taken from the user's data folder, and
    /// either separator is accepted.
    /// </summary>
    internal static class SystemPaths
    {
        /// <summary>
        /// With BankingFolder, appended to the platform's data folders, giving
        /// ".../Quanotra/Banking".
        /// </summary>
        private const string ProductFolder = "Quanotra";
        private const string BankingFolder = "Banking";

        public static string GetRealPath(IUserConfig config, string path)
        {
            // A null path counts as empty, so with a DataPath set the result is DataPath itself.
            path = NormalizePathSeparators(path ?? "");
            if (IsAbsolute(path))
            {
                return path;
            }
            // config may be null. Then, or when DataPath is empty, the path is resolved against
            // the current directory.
            return string.IsNullOrEmpty(config?.DataPath)
                ? Path.GetFullPath(path)
                : CombinePath(config.DataPath, path);
        }

        public static string CombinePath(params string[] paths)
        {
            // Null parts are dropped because Path.Combine throws on null: ("a", null, "b") gives
            // "a/b". A rooted later part still discards the parts before it.
            return NormalizePathSeparators(Path.Combine(paths.Where(path => path != null).ToArray()));
        }

        public static string NormalizePathSeparators(string path)
        {
            // Returns null for a null path.
            return path?.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        }

        public static bool IsAbsolute(string path)
        {
            return Path.IsPathRooted(NormalizePathSeparators(path));
        }

        public static IEnumerable<string> EnumerateDirectories(string path) => Directory.EnumerateDirectories(path);

        public static IEnumerable<string> EnumerateFiles(string path) => Directory.EnumerateFiles(path);

        public static string GetDirectoryName(string path) => Path.GetDirectoryName(NormalizePathSeparators(path));

        /// <summary>
        /// The extension comes back without its dot: "x.tar.gz" gives "gz", and a name without an
        /// extension gives "".
        /// </summary>
        public static string GetExtension(string path) => Path.GetExtension(NormalizePathSeparators(path))?.TrimStart('.');

        public static string GetFileName(string path) => Path.GetFileName(NormalizePathSeparators(path));

        public static string GetFileNameWithoutExtension(string path) => Path.GetFileNameWithoutExtension(NormalizePathSeparators(path));

        public static string ChangeExtension(string path, string ext) => Path.ChangeExtension(NormalizePathSeparators(path), ext);

        public static string GetRelativePath(string mainPath, string path) => Path.GetRelativePath(NormalizePathSeparators(mainPath), NormalizePathSeparators(path));

        public static string GetProgramFolderPath() => AppContext.BaseDirectory;

        public static string GetUserTempFolderPath() => Path.GetTempPath();

        public static string GetUserProfileFolderPath() => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        /// <summary>
        /// DoNotVerify returns the folder path even when the folder doesn't exist yet.
        /// </summary>
        public static string GetUserDataFolderPath()
            => CombinePath(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), ProductFolder, BankingFolder);

        public static string GetCommonDataFolderPath()
            => CombinePath(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolderOption.DoNotVerify), ProductFolder, BankingFolder);

        /// <summary>
        /// Tells from the nearest existing part of the path whether its name, with its letters'
        /// case swapped, still names it.
        /// </summary>
        public static bool IsFileSystemCaseSensitive(string path)
        {
            // Climbs to the nearest part of the path that exists, because only an existing entry
            // can be probed.
            var existing = Path.GetFullPath(NormalizePathSeparators(path));
            while (existing != null && !System.IO.File.Exists(existing) && !Directory.Exists(existing))
            {
                existing = Path.GetDirectoryName(existing);
            }
            while (existing != null)
            {
                var name = Path.GetFileName(existing);
                // Swapping the case of every letter makes any name that contains a letter differ
                // from itself. Names without letters, such as "2024" or a root, can't be probed
                // and the loop moves one level up.
                var swapped = new string(name.Select(c => char.IsUpper(c) ? char.ToLowerInvariant(c) : char.ToUpperInvariant(c)).ToArray());
                if (swapped != name)
                {
                    var swappedPath = Path.Combine(Path.GetDirectoryName(existing), swapped);
                    // If the swapped name also exists, both spellings reach the same entry and
                    // case is ignored. Example: for an existing "/srv/Data", finding "/srv/dATA"
                    // as well gives false.
                    return !System.IO.File.Exists(swappedPath) && !Directory.Exists(swappedPath);
                }
                existing = Path.GetDirectoryName(existing);
            }
            // Reached when nothing exists or no part has letters. Windows and macOS are then taken
            // as case-insensitive, every other system as sensitive.
            return !OperatingSystem.IsWindows() && !OperatingSystem.IsMacOS();
        }

        /// <summary>
        /// Unknown compares with the case rule of the file system holding the original path.
        /// </summary>
        public static bool IsPathEqual(string originalPath, string checkPath, CaseSensitivity sensitivity)
        {
            // The probe runs on every call with Unknown, which touches the disk each time.
            if (sensitivity == CaseSensitivity.Unknown)
            {
                sensitivity = IsFileSystemCaseSensitive(originalPath) ? CaseSensitivity.Sensitive : CaseSensitivity.Insensitive;
            }
            // Both paths are made full and lose any trailing separator, so "C:\a\" and "c:/A" are
            // equal under Insensitive.
            return string.Equals(
                Path.TrimEndingDirectorySeparator(Path.GetFullPath(NormalizePathSeparators(originalPath))),
                Path.TrimEndingDirectorySeparator(Path.GetFullPath(NormalizePathSeparators(checkPath))),
                sensitivity == CaseSensitivity.Sensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Every existing path that matches the given one when case is ignored, each step taken
        /// from the folder listing; firstOnly stops at the first one.
        /// </summary>
        public static IEnumerable<string> GetActualCasingPaths(string path, bool isFile, bool firstOnly)
        {
            var fullPath = Path.GetFullPath(NormalizePathSeparators(path));
            var root = Path.GetPathRoot(fullPath);
            // The root keeps its given spelling; only the names after it are matched against
            // folder listings.
            var names = fullPath.Substring(root.Length).Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);
            IEnumerable<string> candidates = new[] { root };
            for (var i = 0; i < names.Length; i++)
            {
                var name = names[i];
                var last = i == names.Length - 1;
                // Every entry that matches while ignoring case is kept, so on a case-sensitive
                // system "Doc" and "doc" both branch on. Only the last name is looked up among
                // files when isFile is set. ToList lists each level before the next one starts,
                // and no match leaves an empty result.
                candidates = candidates.SelectMany(folder =>
                    (last && isFile ? Directory.EnumerateFiles(folder) : Directory.EnumerateDirectories(folder))
                        .Where(entry => string.Equals(Path.GetFileName(entry), name, StringComparison.OrdinalIgnoreCase)))
                    .ToList();
            }
            var paths = candidates.ToList();
            // The full search always runs; firstOnly then keeps the first path in listing order.
            return firstOnly ? paths.Take(1).ToList() : paths;
        }
    }
}
