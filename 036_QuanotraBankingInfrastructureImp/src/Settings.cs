/*
 * Keeps user settings in one local storage file ("Settings.json" in the "System" area) and exposes
 * reads, change streams, notification control, backup and restore, all delegated to that storage.
 * Set and Remove do not write directly: they build a domain event and pass it to the callback
 * given at construction, with the config's URL and user data. OnEvent is the path that actually
 * changes the storage, applying the event types it recognises. Dispose releases the shared
 * storage.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Reactive.Linq;
using Quanotra.Banking.Model.Save;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.LocalStorage;

namespace Quanotra.Banking.Infrastructure.Implementation
{
	internal class Settings : ISettings, IDisposable
	{
		public Settings(IUserConfig config, Action<IDomainEvent, string, Dictionary<string, string>> onEvent)
		{
			this.LocalStorage = InterfaceProvider.Provide<IStorageFactory>().CreateLocalStorage(config, "System", "Settings.json");
			this.OnEventFunc = onEvent;
		}

		public void Load(bool shouldExist)
		{
			this.LocalStorage.Load(shouldExist);
		}

		public void Reset()
		{
			this.LocalStorage.Reset();
		}

		/// <summary>
		/// Event types not listed below are ignored. Any failure while applying is rethrown as a
		/// new exception naming the event type, with the original as the inner exception.
		/// </summary>
		public void OnEvent(IDomainEvent evt, string sourceEndpoint, Dictionary<string, string> userData)
		{
			try
			{
				var type = evt.Type;
				switch (type)
				{
					case "SettingSet":
					{
						var typedEvent = evt as ISettingSet;
						this.LocalStorage.Set(sourceEndpoint, userData, typedEvent.Key, typedEvent.Value, typedEvent.IsPublic);
						break;
					}
					case "SettingDeleted":
					{
						var typedEvent = evt as ISettingDeleted;
						this.LocalStorage.Remove(sourceEndpoint, userData, typedEvent.Key);
						break;
					}
					// Reconciliation events carry no key or value, so they map to the fixed key
					// "Reconciliation.Enabled", stored as the public string "true" or "false".
					case "ReconciliationEnabled":
						this.LocalStorage.Set(sourceEndpoint, userData, "Reconciliation.Enabled", "true", true);
						break;
					case "ReconciliationDisabled":
						this.LocalStorage.Set(sourceEndpoint, userData, "Reconciliation.Enabled", "false", true);
						break;
				}
			}
			catch (Exception e)
			{
				throw new Exception($"Could not apply setting in event {evt.Type}", e);
			}
		}

		/// <summary>
		/// The setting changes only once the event reaches OnEvent through the callback. If no
		/// callback was given, the call does nothing.
		/// </summary>
		public void Set(IUserConfig config, string key, string value, bool isPublic = false)
		{
			var evt = InterfaceProvider.Provide<IDomainEventFactory>().SettingSet(key, value, isPublic);
			OnEventFunc?.Invoke(evt, config.Url, config.UserData);
		}

		public void Remove(IUserConfig config, string key)
		{
			var evt = InterfaceProvider.Provide<IDomainEventFactory>().SettingDeleted(key);
			OnEventFunc?.Invoke(evt, config.Url, config.UserData);
		}

		public string Get(string key, bool onlyPublic = false)
		{
			return this.LocalStorage.Get(key, onlyPublic);
		}

		public void AvoidNotify()
		{
			this.LocalStorage.AvoidNotify();
		}

		public void EnsureNotify()
		{
			this.LocalStorage.EnsureNotify();
		}

		public void ReleaseChanges()
		{
			this.LocalStorage.ReleaseChanges();
		}

		public void AbortChanges()
		{
			this.LocalStorage.AbortChanges();
		}

		public void NotifyAllSettings(string sourceEndpoint, Dictionary<string, string> userData)
		{
			this.LocalStorage.NotifyAll(sourceEndpoint, userData);
		}

		public IObservable<Tuple<string, Dictionary<string, string>, string, string>> Changes(string key, CancellationToken token)
		{
			return this.LocalStorage.Changes(key, token);
		}

		public IObservable<double> Backup(IUserConfig config, string folder)
		{
			return this.LocalStorage.SaveTo(config, folder, "settings.localstorage.snapshot");
		}

		/// <summary>
		/// doPurge clears existing entries before the snapshot written by Backup is loaded.
		/// </summary>
		public IObservable<double> Recover(IUserConfig config, string folder)
		{
			return this.LocalStorage.RestoreFrom(config, folder, "settings.localstorage.snapshot", doPurge: true);
		}

		/// <summary>
		/// Completes at once with no progress values, so no settings go into the save content.
		/// </summary>
		public IObservable<double> Save(IUserConfig config, string folder, ISaveContent saveContent)
		{
			return Observable.Empty<double>();
		}

		/// <summary>
		/// Only store version 2 is read back, from "System_Settings.json". Any other version, for
		/// example 3, clears all settings instead.
		/// </summary>
		public IObservable<double> Restore(IUserConfig config, string folder, int storeVersion)
		{
			if (storeVersion == 2)
			{
				return this.LocalStorage.RestoreFrom(config, folder, "System_Settings.json", doPurge: true);
			}

			return this.Clear(config);
		}

		public IObservable<double> Clear(IUserConfig config)
		{
			return this.LocalStorage.Clear(config);
		}

		public void Dispose()
		{
			this.LocalStorage.Dispose();
		}

		/// <summary>
		/// Returns the same instance that Dispose releases, so callers must not use it after
		/// disposal.
		/// </summary>
		public ILocalStorage GetLocalStorage()
		{
			return this.LocalStorage;
		}

		readonly Action<IDomainEvent, string, Dictionary<string, string>> OnEventFunc;
		readonly ILocalStorage LocalStorage;
	}
}
