using Quanotra.Banking.Base.Config;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Save;
using Quanotra.Banking.Storage.Database;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Quanotra.Banking.Views
{
	/// <summary>
	/// Disposing the manager ends its lifetime, so callers must not use the database returned by
	/// GetDb afterwards.
	/// </summary>
	public interface IViewsManager: IDisposable
	{
		/// <summary>
		/// Add events in StoreManager and ViewsManager.
		/// No fire Notify broadcast message for all tables.
		/// </summary>
		IObservable<double> Load(bool shouldExist);

		/// <summary>
		/// Graceful shutdown database.
		/// Delete all items in database. Do not delete events.
		/// </summary>
		void Reset();

		/// <summary>
		/// Return the LiteDatabase singleton.
		/// </summary>
		ILiteDatabase GetDb();

		/// <summary>
		/// Update Views store when the Events store is update with new events.
		/// </summary>
		void OnEvent(string evtId, IDomainEvent evt, string sourceEndpoint, Dictionary<string, string> userData, bool forceApplyEvent);

		/// <summary>
		/// Fire the Notify broadcast message for all tables.
		/// </summary>
		void NotifyAllTables(string sourceEndpoint, Dictionary<string, string> userData);

		/// <summary>
		/// Avoid notify Observers if ReleaseChanges() is not call.
		/// </summary>
		void AvoidNotify();

		/// <summary>
		/// Ensure that events will be notify to Observers
		/// </summary>
		void EnsureNotify();

		/// <summary>
		/// Fire event to Observers.
		/// </summary>
		void ReleaseChanges();

		/// <summary>
		/// Cancel all changes and fire event to Observers.
		/// </summary>
		void AbortChanges();

		/// <summary>
		/// Each operation returns an observable that reports progress as double values while the
		/// work runs.
		/// </summary>
		IObservable<double> Backup(IUserConfig config, string folder);

		IObservable<double> Recover(IUserConfig config, string folder);

		IObservable<double> Save(IUserConfig config, string folder, ISaveContent saveContent);

		/// <summary>
		/// The store version is passed in so that restoring can take into account which version the
		/// saved data was written with.
		/// </summary>
		IObservable<double> Restore(IUserConfig config, string folder, int storeVersion);

		/// <summary>
		/// Clear takes no folder and works only from the user configuration.
		/// </summary>
		IObservable<double> Clear(IUserConfig config);

		/// <summary>
		/// Observable<tableName, userData, sourceEndpoint, eventId >
		/// of changes in the specified table.
		/// </summary>
		IObservable<Tuple<string, Dictionary<string, string>, string, string>> Changes(
			string table,
			CancellationToken token
		);
	}

	public interface IViewsManagerFactory
	{
		/// <summary>
		/// Database logging is off unless the caller asks for it.
		/// </summary>
		IViewsManager Create(IUserConfig config, bool logDatabase = false);
	}
}
