namespace Quanotra.Synchro.Login.Storage
{
    using Quanotra.Synchro.Utility.IO.Model.FileSystem;
    using Quanotra.Synchro.Utility.IO.Platform.Win32;
    using System.IO;

    /// <summary>
    /// Helper class to create or delete the login token file.
    /// </summary>
    public static class LoginHack
    {
        /// <summary>
        /// Create hack C# login file.
        /// </summary>
        public static void CreateHackLoginFile()
        {
            // Writes an empty file at the same path LoginStorage uses for its token file, so
            // File.Exists checks on that path succeed until the file is deleted.
            File.WriteAllText(Path.Combine(GetTokenFolder(), "token.login"), "");
        }

        /// <summary>
        /// Delete hack C# login file.
        /// </summary>
        public static void DeleteHackLoginFile()
        {
            // File.Delete does not throw when the file is absent, and the folder is created first,
            // so this succeeds when nothing is there.
            File.Delete(Path.Combine(GetTokenFolder(), "token.login"));
        }

        /// <summary>
        /// Return token folder path.
        /// </summary>
        private static string GetTokenFolder()
        {
            var fileSystem = new FileSystem();
            // Builds the same folder chain as LoginStorage, so both point at one Tokens folder.
            return CreateTokenFolder(Path.Combine(Path.Combine(fileSystem.GetLocalAppDataPath(), "Quanotra"), "Cresus Synchro"), fileSystem);
        }

        /// <summary>
        /// Create token folder, return token folder path.
        /// </summary>
        private static string CreateTokenFolder(string syncFolder, IFileSystem fileSystem)
        {
            var tokenFolder = Path.Combine(syncFolder, "Tokens");
            // Creating the folder on every call keeps the later write from failing on a missing
            // directory.
            fileSystem.CreateDirectory(tokenFolder);
            return tokenFolder;
        }
    }
}
