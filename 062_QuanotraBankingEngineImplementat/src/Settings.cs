/*
 * Keeps key/value settings in a database-backed local storage and changes them only through domain
 * events. Set and Remove do not write: they build SettingSet or SettingDeleted events and hand
 * them to the callback, and the change lands when the event comes back through OnEvent, which
 * EngineProvider calls inside its event transaction. Reads, change streams and notification
 * control pass straight through to the local storage. The persistence methods map onto the
 * storage's restore and clear operations by file name and store version.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Save;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Storage.LocalStorage;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;

namespace Quanotra.Banking.Engine.Implementation
{
    internal class Settings : ISettings
    {
        private readonly IDatabaseLocalStorage LocalStorage;

        private readonly Action<IDomainEvent?, string?, Dictionary<string, string>?> OnEventFunc;

        /// <summary>
        /// getDatabaseFunc goes to the storage as a function, so the database is fetched only when
        /// the storage calls it, not at construction.
        /// </summary>
        public Settings(IUserConfig config, Func<ILiteDatabase> getDatabaseFunc, Action<IDomainEvent?, string?, Dictionary<string, string>?> onEvent)
        {
            this.LocalStorage = InterfaceProvider
                                        .Provide<IStorageFactory>()
                                        .CreateDatabaseLocalStorage(config, getDatabaseFunc, "System", "Settings.json");

            this.OnEventFunc = onEvent;
        }

        public void Load(bool shouldExist)
        {
            this.LocalStorage.Load(shouldExist);
        }

        public void Reset()
        {
        }

        public void OnEvent(IDomainEvent evt, string? sourceEndpoint, Dictionary<string, string>? userData)
        {
            try
            {
                // Event types not matched by any case fall through without effect.
                switch (evt.Type)
                {
                    case "SettingSet":

                        var evt1 = evt as ISettingSet;
                        // If an event typed SettingSet is not an ISettingSet, evt1 is null and the
                        // property access throws, which the catch below wraps.
                        this.LocalStorage.Set(sourceEndpoint, userData, evt1!.Key, evt1.Value, evt1.IsPublic);
                        break;

                    case "SettingDeleted":

                        var evt2 = evt as ISettingDeleted;
                        this.LocalStorage.Remove(sourceEndpoint, userData, evt2!.Key);
                        break;

                    case "ReconciliationEnabled":
                        // Reconciliation toggles are stored as the public setting
                        // Reconciliation.Enabled with the string value true or false.
                        this.LocalStorage.Set(sourceEndpoint, userData, "Reconciliation.Enabled", "true", true);
                        break;

                    case "ReconciliationDisabled":
                        this.LocalStorage.Set(sourceEndpoint, userData, "Reconciliation.Enabled", "false", true);
                        break;
                }
            }
            catch (Exception exception)
            {
                throw new Exception($"Could not apply setting in event {evt.Type}", exception);
            }
        }

        public void Set(IUserConfig config, string key, string value, bool isPublic = false)
        {
            // Nothing is stored here; Get keeps returning the old value until the SettingSet event
            // is applied through OnEvent, and with a null callback it never is.
            OnEventFunc?.Invoke(InterfaceProvider.Provide<IDomainEventFactory>().SettingSet(key, value, isPublic), config.Url, config.UserData);
        }

        public void Remove(IUserConfig config, string key)
        {
            OnEventFunc?.Invoke(InterfaceProvider.Provide<IDomainEventFactory>().SettingDeleted(key), config.Url, config.UserData);
        }

        public string? Get(string key, bool onlyPublic = false)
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

        /// <summary>
        /// Returns an empty observable that completes at once without emitting progress.
        /// </summary>
        public IObservable<double> Backup(IUserConfig config, string folder)
        {
            return Observable.Empty<double>();
        }

        public IObservable<double> Recover(IUserConfig config, string folder)
        {
            // Reads settings.localstorage.snapshot from the given folder.
            return this.LocalStorage.RestoreFrom(config, folder, "settings.localstorage.snapshot");
        }

        public IObservable<double> Save(IUserConfig config, string folder, ISaveContent saveContent)
        {
            return Observable.Empty<double>();
        }

        public IObservable<double> Restore(IUserConfig config, string folder, int storeVersion)
        {
            // Follows the same split as EngineProvider.Restore: version 2 restores from
            // System_Settings.json, and any other version clears the settings.
            return storeVersion == 2
                ? this.LocalStorage.RestoreFrom(config, folder, "System_Settings.json")
                : Clear(config);
        }

        public IObservable<double> Clear(IUserConfig config)
        {
            return this.LocalStorage.Clear(config);
        }

        public void Dispose()
        {
            this.LocalStorage.Dispose();
        }

        public ILocalStorage GetLocalStorage()
        {
            return LocalStorage;
        }
    }
}
