/*
 * Keeps the event store's files on disk consistent, and reads and writes one snapshot per stream
 * in the SQLite database. EnsureConsistentBackup and EnsureConsistentArchivedDatabases look at
 * leftover temporary and archive files next to the database and delete them or move them into
 * place. The second uses the checkpoint offset to decide which archives to drop.
 * SetCheckpointOffset stores that offset as a named row in sqlite_sequence, and
 * GetBankingStreamInfo in SQLiteEventStoreExtensions reads it back. Each method that touches the
 * database opens its own connection from the path and closes it in finally.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.EventStore.Exceptions;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using Microsoft.Data.Sqlite;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Quanotra.Banking.EventStore.Implementation.ES;

internal static class SQLiteBackupExtensions
{
    /// <summary>
    /// Matches archive names of the form EventStore.backup.&lt;first&gt;-&lt;last&gt;.db with an
    /// optional .zip suffix. The two numeric groups are the range bounds, so
    /// EventStore.backup.101-200.db.zip gives 101 and 200.
    /// </summary>
    public static readonly Regex ArchivedEventStorePattern = new(@"^EventStore\.backup\.([0-9]+)-([0-9]+)\.db(\.zip)?$");

    public static void EnsureConsistentBackup(IUserConfig config, string dbPath)
    {
        var fileSystem = InterfaceProvider.Provide<IFileSystem>();
        var tempPath = dbPath + ".backup.tmp";
        // A leftover .backup.tmp is kept only when the database itself is missing, and then it is
        // moved into the database's place. If the database exists, the copy is deleted. Without a
        // temporary file nothing happens.
        if (fileSystem.FileExists(config, tempPath))
        {
            if (fileSystem.FileExists(config, dbPath))
            {
                fileSystem.DeleteFile(config, tempPath);
            }
            else
            {
                fileSystem.MoveFile(config, tempPath, dbPath);
            }
        }
    }

    /// <summary>
    /// Stores the offset as the seq value of a row named CheckpointOffset in sqlite_sequence.
    /// Deleting first leaves exactly one such row for GetBankingStreamInfo to read. The number is
    /// formatted with the invariant culture so it is written as plain digits.
    /// </summary>
    public static void SetCheckpointOffset(IUserConfig config, string dbPath, int checkpointOffset)
    {
        using (var conn = SqliteFactory.Instance.CreateConnection())
        {
            conn.ConnectionString = $"Data Source={dbPath}";
            try
            {
                conn.Open();
                conn.Statement($"DELETE FROM sqlite_sequence WHERE name=\"CheckpointOffset\";");
                conn.Statement("INSERT INTO sqlite_sequence (name, seq) VALUES(\"CheckpointOffset\", {0});", checkpointOffset.ToString(CultureInfo.InvariantCulture));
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
    /// Clears leftover archive files in the database's folder, then removes archives that do not
    /// fit the given checkpoint offset.
    /// </summary>
    public static void EnsureConsistentArchivedDatabases(IUserConfig config, string dbPath, int checkpointOffset)
    {
        var fileSystem = InterfaceProvider.Provide<IFileSystem>();
        var eventstoreFolderPath = fileSystem.GetDirectoryName(dbPath);

        var ranges = fileSystem.GetFiles(config, eventstoreFolderPath, true)
            .Select(fileName =>
            {
                var match = ArchivedEventStorePattern.Match(fileName);
                // Each matching name becomes a (first, last) tuple and every other file maps to
                // null. A digit run too large for int makes int.Parse throw OverflowException.
                // Tuples compare by value, so Distinct merges the .db and the .db.zip of one range
                // into a single entry.
                return match.Success ? new Tuple<int, int>(int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture), int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture)) : null;
            })
            .Where(range => range is not null)
            .Distinct()
            .ToList();

        foreach (var range in ranges)
        {
            var folder = fileSystem.CombinePath(eventstoreFolderPath, $"EventStore.backup.{range.Item1}-{range.Item2}.db");
            var file = folder + ".zip";
            var tempFile = folder + ".zip.tmp";
            
            // For each range a leftover .zip.tmp is deleted. When both the plain .db and its .zip
            // exist, the .db is deleted and the zip is kept.
            if (fileSystem.FileExists(config, tempFile))
            {
                fileSystem.DeleteFile(config, tempFile);
            }
            if (fileSystem.FileExists(config, folder) && fileSystem.FileExists(config, file))
            {
                fileSystem.DeleteFile(config, folder);
            }
        }

        // If some archive ends exactly at the checkpoint offset, only archives ending after it are
        // removed; otherwise every archive is removed. Example: offset 200 with archives 0-100,
        // 101-200 and 201-300 removes only 201-300, while offset 250 with the same files removes
        // all three.
        var rangeToClose = ranges.Any(range => range.Item2 == checkpointOffset) ? ranges.Where(range => range.Item2 > checkpointOffset).ToList() : ranges;

        foreach (var range in rangeToClose)
        {
            var folder = fileSystem.CombinePath(eventstoreFolderPath, $"EventStore.backup.{range.Item1}-{range.Item2}.db");
            var file = folder + ".zip";
            // After the first loop at most one form of each range is left, so deleting the .db, or
            // else the .zip, removes that range completely.
            if (fileSystem.FileExists(config, folder))
            {
                fileSystem.DeleteFile(config, folder);
            }
            else if (fileSystem.FileExists(config, file))
            {
                fileSystem.DeleteFile(config, file);
            }
        }
    }

    /// <summary>
    /// Reads the whole payload into a byte array and inserts it as a blob into Snapshots, under
    /// bucket Banking, the given stream id and revision 1.
    /// </summary>
    public static void StoreSnapshot(this string dbPath, string streamId, Stream payloadStream)
    {
        using (var conn = SqliteFactory.Instance.CreateConnection())
        {
            conn.ConnectionString = $"Data Source={dbPath}";
            try
            {
                conn.Open();
                var payload = new SqliteParameter("@payload", SqliteType.Blob);
                // ToArray on a MemoryStream copies its full contents whatever its Position is. Any
                // other stream is copied from its current position to the end.
                if (payloadStream is MemoryStream)
                {
                    payload.Value = (payloadStream as MemoryStream).ToArray();
                }
                else
                {
                    using (var ms = new MemoryStream())
                    {
                        payloadStream.CopyTo(ms);
                        payload.Value = ms.ToArray();
                    }
                }

                conn.Statement($"INSERT INTO Snapshots (BucketId, StreamId, StreamRevision, Payload) VALUES (\"Banking\", @streamId, 1, @payload)", new SqliteParameter("@streamId", SqliteType.Text) { Value = streamId }, payload);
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
    /// Returns the payload of the stream's Snapshots row (bucket Banking, revision 1) as a new
    /// MemoryStream at position 0. Without such a row it throws EventStoreOperationException.
    /// </summary>
    public static MemoryStream RetrieveSnapshot(this string dbPath, string streamId)
    {
        using (var conn = SqliteFactory.Instance.CreateConnection())
        {
            conn.ConnectionString = $"Data Source={dbPath}";
            try
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT * FROM Snapshots WHERE BucketId=\"Banking\" AND StreamId=@streamId AND StreamRevision=1";
                    cmd.Parameters.Add(new SqliteParameter("@streamId", SqliteType.Text) { Value = streamId });
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                // Index 3 is the row's fourth column, read as a byte array. The
                                // method returns on the first row, so any further rows are
                                // ignored.
                                return new MemoryStream(reader.GetFieldValue<byte[]>(3));
                            }
                        }
                        throw new EventStoreOperationException("No snapshot found", null);
                    }
                }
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
    /// Deletes the stream's snapshot row, then runs VACUUM so SQLite rebuilds the file and the
    /// space freed by the blob leaves the file.
    /// </summary>
    public static void DeleteSnapshot(this string dbPath, string streamId)
    {
        using (var conn = SqliteFactory.Instance.CreateConnection())
        {
            conn.ConnectionString = $"Data Source={dbPath}";
            try
            {
                conn.Open();
                conn.Statement("DELETE FROM Snapshots WHERE BucketId=\"Banking\" AND StreamId=@streamId AND StreamRevision=1", new SqliteParameter("@streamId", SqliteType.Text) { Value = streamId });
                conn.Statement($"VACUUM");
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
}
