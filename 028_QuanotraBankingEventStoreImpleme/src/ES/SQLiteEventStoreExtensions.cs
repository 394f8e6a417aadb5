/*
 * Runs event store operations with at most one recovery of a corrupted SQLite file, and reads
 * stream metadata straight from the database. PerformActionWithRecover calls the action. If the
 * failure's message contains SQLite error 11 or 26, TryPerformRecover rebuilds the file through
 * SQLiteRecoveryExtensions and then retries once with recovery turned off. Any other failure is
 * wrapped in an event store exception. GetBankingStreamInfo reads the newest commit and the
 * checkpoint offset that SetCheckpointOffset keeps in sqlite_sequence.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.EventStore.Exceptions;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using Microsoft.Data.Sqlite;
using NEventStore.Persistence;

namespace Quanotra.Banking.EventStore.Implementation.ES;

internal static class SQLiteEventStoreExtensions
{
    /// <summary>
    /// Adapts an action without a result to the generic overload by returning a dummy true.
    /// </summary>
    public static void PerformActionWithRecover(IUserConfig config, string dbPath, Action action, bool performRecover = true)
    {
        PerformActionWithRecover(config, dbPath, () =>
        {
            action();
            return true;
        }, performRecover);
    }

    public static R PerformActionWithRecover<R>(IUserConfig config, string dbPath, Func<R> action, bool performRecover = true)
    {
        try
        {
            return action();
        }
        catch (StorageException ex)
        {
            // 11 and 26 are SQLite's codes for a corrupt database and a file that is not a
            // database. Here they lead to recovery only when the storage error wraps a
            // SqliteException.
            if (ex.InnerException != null && ex.InnerException is SqliteException)
            {
                if (ex.Message.Contains("SQLite Error 11") || ex.Message.Contains("SQLite Error 26"))
                {
                    return TryPerformRecover(config, dbPath, action, performRecover, ex);
                }
            }
            throw new EventStoreOperationException($"Could not perform the event store operation", ex);
        }
        catch (BadImageFormatException ex)
        {
            // A BadImageFormatException is reported as a corrupted store at once, without trying
            // recovery.
            throw new EventStoreException("The event store file is corrupted", EventStoreException.Errors.Corrupted, ex);
        }
        catch (Exception ex)
        {
            // Other exceptions are checked by their message text alone; no inner SqliteException
            // is needed.
            if (ex.Message.Contains("SQLite Error 11") || ex.Message.Contains("SQLite Error 26"))
            {
                return TryPerformRecover(config, dbPath, action, performRecover, ex);
            }
            throw new EventStoreOperationException($"Could not perform the event store operation", ex);
        }
    }

    public static EventsStreamInfo GetBankingStreamInfo(IUserConfig config, string dbPath)
    {
        if (!InterfaceProvider.Provide<IFileSystem>().FileExists(config, dbPath))
        {
            // Without a database file the result is empty: no stream id, no revision, offset 0 and
            // no checkpoint id.
            return new EventsStreamInfo(null, null, 0, null);
        }
        using (var conn = SqliteFactory.Instance.CreateConnection())
        {
            conn.ConnectionString = $"Data Source={dbPath}";
            try
            {
                conn.Open();
                var lastBankingStreamId = "";
                int? lastBankingStreamRevisionStart = null;
                int? lastBankingStreamRevisionEnd = null;
                int? checkpointStreamHeadRevision = null;
                var checkpointOffset = 0;

                // Takes the commits with the highest StreamRevision in the table; when several
                // rows tie, the last row read wins. Columns are read by position, 2 as the stream
                // id and 3, 4 and 6 as text parsed into revisions.
                using (var reader = conn.QueryReader($"SELECT * FROM Commits WHERE StreamRevision=(SELECT MAX(StreamRevision)FROM Commits);"))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            lastBankingStreamId = reader.GetString(2);
                            lastBankingStreamRevisionStart = TryParseDatabaseInt(reader.GetString(3));
                            lastBankingStreamRevisionEnd = TryParseDatabaseInt(reader.GetString(4));
                            checkpointStreamHeadRevision = TryParseDatabaseInt(reader.GetString(6));
                        }
                    }
                }
                using (var reader = conn.QueryReader($"SELECT * FROM sqlite_sequence WHERE name=\"CheckpointOffset\";"))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // A missing CheckpointOffset row, or a value that does not parse,
                            // leaves the offset at 0.
                            checkpointOffset = TryParseDatabaseInt(reader.GetString(1)) ?? 0;
                        }
                    }
                }

                // Builds "<offset + head revision>-<end revision - 1>" only when both revisions
                // parsed. Example: offset 100, head revision 5 and end revision 20 give "105-19".
                // With no commits the id is null and the stream id stays empty.
                var checkpointStreamId = checkpointStreamHeadRevision != null && lastBankingStreamRevisionEnd != null ? $"{checkpointOffset + checkpointStreamHeadRevision}-{lastBankingStreamRevisionEnd - 1}" : null;

                return new EventsStreamInfo(lastBankingStreamId, lastBankingStreamRevisionStart, checkpointOffset, checkpointStreamId);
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
    /// With performRecover false it throws a corruption error that carries the original exception.
    /// Otherwise a failed rebuild is also wrapped as a corruption error. A successful rebuild is
    /// followed by one retry that passes false, so a second corruption failure ends in an
    /// exception, not another recovery.
    /// </summary>
    private static R TryPerformRecover<R>(IUserConfig config, string dbPath, Func<R> action, bool performRecover, Exception ex)
    {
        if (performRecover)
        {
            try
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::EventStore - Trying recover event store at path {0}", dbPath);

                SQLiteRecoveryExtensions.TryRecoverCorruptedDatabase(config, dbPath);

                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::EventStore - Event store recovered");
            }
            catch (Exception recoveryException)
            {
                throw new EventStoreException("Could not recover corrupted event store", EventStoreException.Errors.Corrupted, recoveryException);
            }

            return PerformActionWithRecover(config, dbPath, action, false);
        }

        throw new EventStoreException("The event store file is corrupted", EventStoreException.Errors.Corrupted, ex);
    }

    /// <summary>
    /// Parses with the invariant culture first and falls back to the current culture. Blank or
    /// unparsable text, including values beyond int range, gives null.
    /// </summary>
    private static int? TryParseDatabaseInt(string value)
    {
        if (String.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        try
        {
            return int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (Exception)
        {
            try
            {
                return int.Parse(value);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
