/*
 * Declares the key-value settings store, with string keys and values and a public flag per entry.
 * The whole-store operations match IEngineProvider's backup, recover, save, restore and clear
 * signatures, each returning an IObservable<double>. Changes gives an observable per key, tied to
 * a CancellationToken.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.LocalStorage;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Save;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Quanotra.Banking.Engine
{
    public interface ISettings : IDisposable
    {
        void Load(bool shouldExist);
        void Reset();
        ILocalStorage GetLocalStorage();

        /// <summary>
        /// Set and Remove take the IUserConfig, while Get reads by key alone; isPublic and
        /// onlyPublic both default to false.
        /// </summary>
        void Set(IUserConfig config, string key, string value, bool isPublic = false);
        void Remove(IUserConfig config, string key);
        string Get(string key, bool onlyPublic = false);
        void AvoidNotify();
        void EnsureNotify();
        void ReleaseChanges();
        void AbortChanges();

        void NotifyAllSettings(string sourceEndpoint, Dictionary<string, string> userData);
        void OnEvent(IDomainEvent evt, string sourceEndpoint, Dictionary<string, string> userData);

        IObservable<Tuple<string, Dictionary<string, string>, string, string>> Changes(string key, CancellationToken token);

        IObservable<double> Backup(IUserConfig config, string folder);
        IObservable<double> Recover(IUserConfig config, string folder);
        IObservable<double> Save(IUserConfig config, string folder, ISaveContent saveContent);
        IObservable<double> Restore(IUserConfig config, string folder, int storeVersion);
        IObservable<double> Clear(IUserConfig config);
    }
}
