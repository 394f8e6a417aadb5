using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using Microsoft.Data.Sqlite;

namespace Quanotra.Banking.EventStore.Implementation.ES;

internal static class SQLiteRecoveryExtensions
{
    public static void TryRecoverCorruptedDatabase(IUserConfig config, string dbPath)
    {
        var fileSystem = InterfaceProvider.Provide<IFileSystem>();
        var tempFolder = fileSystem.GetTemporaryFolder();
        var reconstructedDbPath = fileSystem.CombinePath(tempFolder, "reconstructed.db");

        try
        {
            var dump = ComputeDump(config, dbPath, tempFolder);
            // A null dump means the integrity check passed, so the database is left as it is.
            if (dump != null)
            {
                ReconstructDatabase(config, reconstructedDbPath, dump);
                DeployReconstructedDatabase(config, dbPath, reconstructedDbPath);
            }
        }
        catch (Exception)
        {
            throw;
        }
        finally
        {
            if (fileSystem.FolderExists(config, tempFolder))
            {
                fileSystem.DeleteFolder(config, tempFolder);
            }
        }
    }

    public static string ComputeDump(IUserConfig config, string dbPath, string tempFolder)
    {
        var fileSystem = InterfaceProvider.Provide<IFileSystem>();
        var fileWriter = InterfaceProvider.Provide<IFileWriter>();
        var dumpPath = fileSystem.CombinePath(tempFolder, "dump.sql");
        using (var conn = SqliteFactory.Instance.CreateConnection())
        {
            conn.ConnectionString = $"Data Source={dbPath}";
            try
            {
                conn.Open();
                // integrity_check returns the single string ok for a healthy file. Any other text
                // is logged and leads to a dump.
                var integrityCheck = conn.QueryScalar($"PRAGMA integrity_check;");
                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::EventStore - Sqlite response after integrity check: {0}", integrityCheck);
                if (integrityCheck == "ok")
                {
                    return null;
                }
                var dump = conn.Dump();

                // The script is also written to dump.sql in the temporary folder, which
                // TryRecoverCorruptedDatabase deletes afterwards.
                fileWriter.Write(config, dumpPath, dump);
                return dump;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Opening a connection to a path with no file creates an empty database, which the dump script
    /// then fills.
    /// </summary>
    public static void ReconstructDatabase(IUserConfig config, string dbPath, string dump)
    {
        using (var conn = SqliteFactory.Instance.CreateConnection())
        {
            conn.ConnectionString = $"Data Source={dbPath}";
            try
            {
                conn.Open();
                // The script runs as one command, statement after statement, so ';' or line
                // breaks inside quoted data stay part of their value.
                conn.Statement(dump);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Each of the four steps checks first that its source exists, so the sequence can stop at any
    /// step and EnsureConsistentRecoveredDatabase can complete it. The damaged file is kept as
    /// .old, not deleted.
    /// </summary>
    public static void DeployReconstructedDatabase(IUserConfig config, string dbPath, string reconstructedDbPath)
    {
        var fileSystem = InterfaceProvider.Provide<IFileSystem>();
        var reconstructedTmpPath = dbPath + ".reconstructed.tmp";
        var reconstructedPath = dbPath + ".reconstructed";
        var oldPath = dbPath + ".old";
        // Pooled connections would keep the replaced file open.
        SqliteConnection.ClearAllPools();
        // Remove temporary artefacts if they exist
        if (fileSystem.FileExists(config, reconstructedTmpPath))
        {
            fileSystem.DeleteFile(config, reconstructedTmpPath);
        }
        if (fileSystem.FileExists(config, reconstructedPath))
        {
            fileSystem.DeleteFile(config, reconstructedPath);
        }
        if (fileSystem.FileExists(config, oldPath))
        {
            fileSystem.DeleteFile(config, oldPath);
        }

        // First step copies reconstructed database to db path with temporary file suffix
        if (fileSystem.FileExists(config, reconstructedDbPath))
        {
            fileSystem.CopyFile(config, reconstructedDbPath, reconstructedTmpPath);
        }
        // Second step moves reconstructed database to where it will be permanently stored
        if (fileSystem.FileExists(config, reconstructedTmpPath))
        {
            fileSystem.MoveFile(config, reconstructedTmpPath, reconstructedPath);
        }
        // Third step moves corrupted database to backup location
        if (fileSystem.FileExists(config, dbPath))
        {
            fileSystem.MoveFile(config, dbPath, oldPath);
        }
        // Last step makes sure the reconstructed database take the corrupted database place
        if (fileSystem.FileExists(config, reconstructedPath))
        {
            fileSystem.MoveFile(config, reconstructedPath, dbPath);
        }
    }

    /// <summary>
    /// A stray .reconstructed.tmp is deleted. If the database is missing, it is restored from
    /// .reconstructed, or else from .old, and then both leftovers are deleted. Example: stopping
    /// after the third deploy step leaves .old and .reconstructed but no database, so
    /// .reconstructed becomes the database and .old is removed.
    /// </summary>
    public static void EnsureConsistentRecoveredDatabase(IUserConfig config, string dbPath)
    {
        var fileSystem = InterfaceProvider.Provide<IFileSystem>();
        var reconstructedTmpPath = dbPath + ".reconstructed.tmp";
        var reconstructedPath = dbPath + ".reconstructed";
        var oldPath = dbPath + ".old";
        if (fileSystem.FileExists(config, reconstructedTmpPath))
        {
            fileSystem.DeleteFile(config, reconstructedTmpPath);
        }
        if (!fileSystem.FileExists(config, dbPath))
        {
            if (fileSystem.FileExists(config, reconstructedPath))
            {
                fileSystem.MoveFile(config, reconstructedPath, dbPath);
            }
            else if (fileSystem.FileExists(config, oldPath))
            {
                fileSystem.MoveFile(config, oldPath, dbPath);
            }
        }
        if (fileSystem.FileExists(config, reconstructedPath))
        {
            fileSystem.DeleteFile(config, reconstructedPath);
        }
        if (fileSystem.FileExists(config, oldPath))
        {
            fileSystem.DeleteFile(config, oldPath);
        }
    }
}
