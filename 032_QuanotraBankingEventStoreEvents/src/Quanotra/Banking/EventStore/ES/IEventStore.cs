/*
 * Disposable contract for an event store. Callers load it, then emit events with a source endpoint
 * and user data; each emission returns a string. The emitted events are then committed, which
 * returns an int, or cancelled. Persisted events come back as string-and-event pairs starting from
 * a checkpoint, which defaults to zero. Save, restore and migrate report progress as an
 * IObservable<double>, and migration maps each NEventStore ICommit to new EventMessages. Diffs
 * stream as six-part tuples, either persisted from a start position or running under a
 * cancellation token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model;
using Quanotra.Banking.Model.Save;
using NEventStore;

namespace Quanotra.Banking.EventStore.ES
{
	public interface IEventStore : IDisposable
	{
		bool Load();

		IEnumerable<Tuple<string, IDomainEvent>> RetrievePersistedEvents(int checkpoint = 0, int? evtNumber = null);

		string EmitEvent(IDomainEvent evt, string sourceEndpoint, Dictionary<string, string> userData);

		void TakeCheckpoint(IUserConfig config, Stream payloadStream, ModelVersion payloadVersion);

		int CommitEvents();
		void CancelEvents();
		IObservable<double> Save(IUserConfig config, string folder, ISaveContent saveContent);
		IObservable<double> Restore(IUserConfig config, string folder, bool isForced);
		bool IsSaveEventStoreEmpty(IUserConfig config, string folder);

		int PendingEvents { get; }

		IObservable<Tuple<string, Dictionary<string, string>, string, string, object, string>> PersistedDiffs(string middleware, int startCheckpoint, int startEvtNumber);
		IObservable<Tuple<string, Dictionary<string, string>, string, string, object, string>> RunningDiffs(string middleware, CancellationToken token);

		void AvoidNotify();
		void EnsureNotify();

		void ReleaseChanges();
		void AbortChanges();

		IObservable<double> Migrate(IUserConfig config, Func<ICommit, IEnumerable<EventMessage>> migrateCommitFunc);

		string GetLastEventId();
		string GetFirstNonBackupedEventId();
	}
}
