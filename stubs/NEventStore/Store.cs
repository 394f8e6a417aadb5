// Stand-in for NEventStore's store API (Wireup, IStoreEvents, IEventStream, ICommit, EventMessage): one event stream per bucket and id, committed through SqlPersistence.
using System;
using System.Collections.Generic;
using System.Data.Common;
using NEventStore.Persistence;
using NEventStore.Persistence.Sql;
using NEventStore.Serialization;

namespace NEventStore
{
    public class EventMessage
    {
        public object Body { get; set; }
    }

    public interface ICommit
    {
        Guid CommitId { get; }
        int CommitSequence { get; }
        long CheckpointToken { get; }
        ICollection<EventMessage> Events { get; }
    }

    public interface IEventStream : IDisposable
    {
        int CommitSequence { get; }
        ICollection<EventMessage> UncommittedEvents { get; }
        void Add(EventMessage uncommittedEvent);
        void CommitChanges(Guid commitId);
        void ClearChanges();
    }

    public interface IStoreEvents : IDisposable
    {
        IPersistStreams Advanced { get; }
        IEventStream OpenStream(string bucketId, string streamId, int minRevision, int maxRevision);
    }

    /// <summary>
    /// Builds a store: Init().UsingSqlPersistence(factory, connectionString).WithDialect(dialect)
    /// .InitializeStorageEngine().UsingCustomSerialization(serializer).Build().
    /// </summary>
    public class Wireup
    {
        private DbProviderFactory factory;
        private string connectionString;
        private ISqlDialect dialect;
        private ISerialize serializer;
        private bool initialize;

        public static Wireup Init() => new Wireup();

        public Wireup UsingSqlPersistence(DbProviderFactory factory, string connectionString)
        {
            this.factory = factory;
            this.connectionString = connectionString;
            return this;
        }

        public Wireup WithDialect(ISqlDialect dialect)
        {
            this.dialect = dialect;
            return this;
        }

        /// <summary>
        /// Creates the tables, when missing, at Build.
        /// </summary>
        public Wireup InitializeStorageEngine()
        {
            this.initialize = true;
            return this;
        }

        public Wireup UsingCustomSerialization(ISerialize serializer)
        {
            this.serializer = serializer;
            return this;
        }

        public IStoreEvents Build()
        {
            var persistence = new SqlPersistence(this.factory, this.connectionString, this.dialect, this.serializer ?? new JsonSerializer());
            if (this.initialize)
            {
                persistence.Initialize();
            }
            return new EventStore(persistence);
        }
    }

    internal class EventStore : IStoreEvents
    {
        private readonly SqlPersistence persistence;

        public EventStore(SqlPersistence persistence)
        {
            this.persistence = persistence;
        }

        public IPersistStreams Advanced => this.persistence;

        /// <summary>
        /// Opens the stream at its head: the last commit whose revision is at most maxRevision.
        /// The committed events themselves are not loaded.
        /// </summary>
        public IEventStream OpenStream(string bucketId, string streamId, int minRevision, int maxRevision)
        {
            // minRevision is ignored, and a stream with no commits opens at revision 0, sequence
            // 0, while NEventStore throws StreamNotFoundException when minRevision is above zero
            // and no commits are found.
            var head = this.persistence.GetHead(bucketId, streamId, maxRevision);
            return new EventStream(this.persistence, bucketId, streamId, head.StreamRevision, head.CommitSequence);
        }

        /// <summary>
        /// Releases nothing, since each persistence call opens and closes its own connection, while
        /// NEventStore's store disposes its persistence engine here.
        /// </summary>
        public void Dispose()
        {
        }
    }

    internal class EventStream : IEventStream
    {
        private readonly SqlPersistence persistence;
        private readonly string bucketId;
        private readonly string streamId;
        private int streamRevision;

        public EventStream(SqlPersistence persistence, string bucketId, string streamId, int streamRevision, int commitSequence)
        {
            this.persistence = persistence;
            this.bucketId = bucketId;
            this.streamId = streamId;
            this.streamRevision = streamRevision;
            this.CommitSequence = commitSequence;
        }

        public int CommitSequence { get; private set; }

        public ICollection<EventMessage> UncommittedEvents { get; } = new List<EventMessage>();

        public void Add(EventMessage uncommittedEvent)
        {
            this.UncommittedEvents.Add(uncommittedEvent);
        }

        /// <summary>
        /// Writes the pending events as one commit; with none pending nothing is written.
        /// </summary>
        public void CommitChanges(Guid commitId)
        {
            if (this.UncommittedEvents.Count == 0)
            {
                return;
            }
            var events = new List<EventMessage>(this.UncommittedEvents);
            this.persistence.Commit(this.bucketId, this.streamId, this.streamRevision + events.Count, commitId, this.CommitSequence + 1, events);
            this.streamRevision += events.Count;
            this.CommitSequence++;
            this.UncommittedEvents.Clear();
        }

        public void ClearChanges()
        {
            this.UncommittedEvents.Clear();
        }

        public void Dispose()
        {
        }
    }

    internal class Commit : ICommit
    {
        public Guid CommitId { get; set; }
        public int CommitSequence { get; set; }
        public long CheckpointToken { get; set; }
        public ICollection<EventMessage> Events { get; set; }
    }
}
