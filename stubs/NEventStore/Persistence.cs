// Stand-in for NEventStore.Persistence.Sql (SqlPersistence, SqliteDialect, StorageException): commits stored in SQLite through ADO.NET, every value a parameter.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using NEventStore.Serialization;

namespace NEventStore.Persistence
{
    /// <summary>
    /// A database failure; the message is the provider's, e.g. "SQLite Error 11: ...".
    /// </summary>
    public class StorageException : Exception
    {
        public StorageException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public interface IPersistStreams
    {
        /// <summary>
        /// The commits after the given checkpoint, in checkpoint order.
        /// </summary>
        IEnumerable<ICommit> GetFrom(long checkpointToken);
    }
}

namespace NEventStore.Persistence.Sql
{
    using NEventStore.Persistence;

    public interface ISqlDialect
    {
        string InitializeStorage { get; }
        string GetHead { get; }
        string PersistCommit { get; }
        string GetCommitsFromCheckpoint { get; }
    }

    internal class SqlPersistence : IPersistStreams
    {
        private readonly DbProviderFactory factory;
        private readonly string connectionString;
        private readonly ISqlDialect dialect;
        private readonly ISerialize serializer;

        public SqlPersistence(DbProviderFactory factory, string connectionString, ISqlDialect dialect, ISerialize serializer)
        {
            this.factory = factory;
            this.connectionString = connectionString;
            this.dialect = dialect;
            this.serializer = serializer;
        }

        public void Initialize()
        {
            this.Execute(this.dialect.InitializeStorage, cmd => cmd.ExecuteNonQuery());
        }

        public (int StreamRevision, int CommitSequence) GetHead(string bucketId, string streamId, int maxRevision)
        {
            return this.Execute(this.dialect.GetHead, cmd =>
            {
                using var reader = cmd.ExecuteReader();
                return reader.Read() ? (reader.GetInt32(0), reader.GetInt32(1)) : (0, 0);
            }, ("@BucketId", bucketId), ("@StreamId", streamId), ("@MaxRevision", maxRevision));
        }

        public void Commit(string bucketId, string streamId, int streamRevision, Guid commitId, int commitSequence, List<EventMessage> events)
        {
            using var payload = new MemoryStream();
            this.serializer.Serialize(payload, events);
            this.Execute(this.dialect.PersistCommit, cmd => cmd.ExecuteNonQuery(),
                ("@BucketId", bucketId), ("@StreamId", streamId), ("@StreamRevision", streamRevision), ("@Items", events.Count),
                ("@CommitId", commitId.ToString()), ("@CommitStamp", DateTime.UtcNow.ToString("o")), ("@CommitSequence", commitSequence),
                ("@Payload", payload.ToArray()));
        }

        public IEnumerable<ICommit> GetFrom(long checkpointToken)
        {
            // Reads every matching commit into a list within one query and connection before
            // returning, while NEventStore's SQL engine pages through the commits lazily.
            return this.Execute(this.dialect.GetCommitsFromCheckpoint, cmd =>
            {
                var commits = new List<ICommit>();
                using var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    using var payload = new MemoryStream(reader.GetFieldValue<byte[]>(3));
                    // Only four fields are set, while NEventStore's commits also carry the bucket,
                    // stream id, stream revision, stamp and headers, which this stub's Commit
                    // lacks.
                    commits.Add(new Commit
                    {
                        CommitId = Guid.Parse(reader.GetString(0)),
                        CommitSequence = reader.GetInt32(1),
                        CheckpointToken = reader.GetInt64(2),
                        Events = this.serializer.Deserialize<List<EventMessage>>(payload),
                    });
                }
                return commits;
            }, ("@CheckpointNumber", checkpointToken));
        }

        private R Execute<R>(string sql, Func<DbCommand, R> action, params (string Name, object Value)[] parameters)
        {
            try
            {
                using var conn = this.factory.CreateConnection();
                conn.ConnectionString = this.connectionString;
                conn.Open();
                using var cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                foreach (var (name, value) in parameters)
                {
                    var parameter = cmd.CreateParameter();
                    parameter.ParameterName = name;
                    parameter.Value = value;
                    cmd.Parameters.Add(parameter);
                }
                return action(cmd);
            }
            catch (DbException ex)
            {
                // Every database error, including a unique-key clash on a repeated commit sequence
                // or commit id, becomes a StorageException, while NEventStore reports such clashes
                // as ConcurrencyException or DuplicateCommitException.
                throw new StorageException(ex.Message, ex);
            }
        }
    }
}

namespace NEventStore.Persistence.Sql.SqlDialects
{
    /// <summary>
    /// SQLite statements. Commits columns by position: 2 stream id, 3 stream revision, 4 event
    /// count, 6 commit sequence (028 reads them so); Snapshots: 3 payload.
    /// </summary>
    public class SqliteDialect : ISqlDialect
    {
        public string InitializeStorage =>
            "CREATE TABLE IF NOT EXISTS Commits (BucketId TEXT NOT NULL, CommitId TEXT NOT NULL, StreamId TEXT NOT NULL, StreamRevision INTEGER NOT NULL, Items INTEGER NOT NULL, CommitStamp TEXT NOT NULL, CommitSequence INTEGER NOT NULL, CheckpointNumber INTEGER PRIMARY KEY AUTOINCREMENT, Payload BLOB NOT NULL, UNIQUE (BucketId, StreamId, CommitSequence), UNIQUE (BucketId, StreamId, CommitId));"
            + "CREATE TABLE IF NOT EXISTS Snapshots (BucketId TEXT NOT NULL, StreamId TEXT NOT NULL, StreamRevision INTEGER NOT NULL, Payload BLOB NOT NULL, PRIMARY KEY (BucketId, StreamId, StreamRevision));";

        public string GetHead =>
            "SELECT StreamRevision, CommitSequence FROM Commits WHERE BucketId = @BucketId AND StreamId = @StreamId AND StreamRevision <= @MaxRevision ORDER BY CommitSequence DESC LIMIT 1;";

        public string PersistCommit =>
            "INSERT INTO Commits (BucketId, CommitId, StreamId, StreamRevision, Items, CommitStamp, CommitSequence, Payload) VALUES (@BucketId, @CommitId, @StreamId, @StreamRevision, @Items, @CommitStamp, @CommitSequence, @Payload);";

        public string GetCommitsFromCheckpoint =>
            "SELECT CommitId, CommitSequence, CheckpointNumber, Payload FROM Commits WHERE CheckpointNumber > @CheckpointNumber ORDER BY CheckpointNumber;";
    }
}
