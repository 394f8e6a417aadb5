/*
 * Builds a DiffsQuery over a fake event store that, while its persisted history is being read,
 * pushes a duplicate event and a new one into the running stream. The test checks that GetAllDiffs
 * joins history and running diffs into one sequence. Neither the event that arrived mid-read may
 * be lost, nor the one already read repeated. Every fake member except the two diff streams,
 * PendingEvents and Dispose throws NotSupportedException, so any other call made by the query path
 * fails the test.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using NEventStore;
using Quanotra.Banking.Api.Implementation.Queries;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.EventStore.ES;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model;
using Quanotra.Banking.Model.Save;
using Xunit;
using Diff = System.Tuple<string, System.Collections.Generic.Dictionary<string, string>, string, string, object, string>;

namespace Quanotra.Banking.Api.Implementation.Tests
{
    /// <summary>
    /// A Diffs query's stream, built from an event store that commits an event while its
    /// history is being read.
    /// </summary>
    public sealed class DiffsQueryTests
    {
        [Fact]
        public void AnEventCommittedWhileHistoryIsReadIsSentOnceAfterIt()
        {
            var store = new CommittingWhileReadStore();
            var query = new DiffsQuery(Guid.NewGuid(), "Acme", null, null, null, "test", null, null);

            var sent = new List<string>();

            // Observable.Create runs its body on subscribe, so the history and both running events
            // are delivered before Subscribe returns. That is why the assertion can sit inside the
            // using. Item4 is the sequence number.
            using (store.GetAllDiffs(query, CancellationToken.None).Subscribe(diff => sent.Add(diff.Item4)))
            {
                // History gives 1-0 and 2-0. Running gives 2-0, already sent and dropped, and 3-0,
                // new and appended, which makes three items in order. A Subject replays nothing,
                // so 3-0 only reaches the query if it subscribed to the running diffs before or
                // during the history read.
                Assert.Equal(new[] { "1-0", "2-0", "3-0" }, sent);
            }
        }

        /// <summary>
        /// Puts the sequence number into both the fourth and sixth tuple items, with SetSetting as
        /// the type and the other fields empty.
        /// </summary>
        private static Diff Event(string sequenceNumber) => new Diff("", new Dictionary<string, string>(), "SetSetting", sequenceNumber, null, sequenceNumber);

        /// <summary>
        /// Holds 1-0 and 2-0; while they are read, 2-0 and then 3-0 reach the running diffs.
        /// </summary>
        private sealed class CommittingWhileReadStore : IEventStore
        {
            /// <summary>
            /// A plain Subject passes each value only to the observers subscribed at the moment of
            /// OnNext.
            /// </summary>
            private readonly Subject<Diff> Running = new Subject<Diff>();

            public IObservable<Diff> PersistedDiffs(string middleware, int startCheckpoint, int startEvtNumber)
                => Observable.Create<Diff>(observer =>
                {
                    observer.OnNext(Event("1-0"));
                    observer.OnNext(Event("2-0"));
                    // These pushes happen inside the history read, before OnCompleted, so they
                    // model commits that race with the read.
                    this.Running.OnNext(Event("2-0"));
                    this.Running.OnNext(Event("3-0"));
                    observer.OnCompleted();
                    return () => { };
                });

            public IObservable<Diff> RunningDiffs(string middleware, CancellationToken token) => this.Running;

            public int PendingEvents => 0;
            public bool Load() => throw new NotSupportedException();
            public IEnumerable<Tuple<string, IDomainEvent>> RetrievePersistedEvents(int checkpoint = 0, int? evtNumber = null) => throw new NotSupportedException();
            public string EmitEvent(IDomainEvent evt, string sourceEndpoint, Dictionary<string, string> userData) => throw new NotSupportedException();
            public void TakeCheckpoint(IUserConfig config, Stream payloadStream, ModelVersion payloadVersion) => throw new NotSupportedException();
            public int CommitEvents() => throw new NotSupportedException();
            public void CancelEvents() => throw new NotSupportedException();
            public IObservable<double> Save(IUserConfig config, string folder, ISaveContent saveContent) => throw new NotSupportedException();
            public IObservable<double> Restore(IUserConfig config, string folder, bool isForced) => throw new NotSupportedException();
            public bool IsSaveEventStoreEmpty(IUserConfig config, string folder) => throw new NotSupportedException();
            public void AvoidNotify() => throw new NotSupportedException();
            public void EnsureNotify() => throw new NotSupportedException();
            public void ReleaseChanges() => throw new NotSupportedException();
            public void AbortChanges() => throw new NotSupportedException();
            public IObservable<double> Migrate(IUserConfig config, Func<ICommit, IEnumerable<EventMessage>> migrateCommitFunc) => throw new NotSupportedException();
            public string GetLastEventId() => throw new NotSupportedException();
            public string GetFirstNonBackupedEventId() => throw new NotSupportedException();
            public void Dispose() { }
        }
    }
}
