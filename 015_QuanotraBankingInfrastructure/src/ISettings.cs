/*
 * Declares a disposable contract for string settings stored by key. Writes and removals take an
 * IUserConfig, and reads can be limited to values flagged public. Change streams are observables
 * filtered by key, and backup, recovery, save, restore and clear are observables of double.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Save;
using Quanotra.Banking.Storage.LocalStorage;

namespace Quanotra.Banking.Infrastructure
{
    public interface ISettings : IDisposable
    {
        void Load(bool shouldExist);

        void Reset();

        ILocalStorage GetLocalStorage();

        /// <summary>
        /// Values are stored as non-public unless isPublic is passed as true.
        /// </summary>
        void Set(IUserConfig config, string key, string value, bool isPublic = false);

        void Remove(IUserConfig config ,string key);

        /// <summary>
        /// By default every value can be read; pass onlyPublic to limit the read to public values.
        /// </summary>
        string Get(string key, bool onlyPublic = false);

        void AvoidNotify();

        void EnsureNotify();

        void ReleaseChanges();

        void AbortChanges();

        void NotifyAllSettings(string sourceEndpoint, Dictionary<string, string> userData);

        /// <summary>
        /// Takes the same sourceEndpoint and userData pair as NotifyAllSettings.
        /// </summary>
        void OnEvent(IDomainEvent evt, string sourceEndpoint, Dictionary<string, string> userData);

        IObservable<Tuple<string, Dictionary<string, string>, string, string>> Changes(string key, CancellationToken token);

        IObservable<double> Backup(IUserConfig config, string folder);

        IObservable<double> Recover(IUserConfig config, string folder);

        IObservable<double> Save(IUserConfig config, string folder, ISaveContent saveContent);

        /// <summary>
        /// Unlike Save, restore takes a store version number rather than save content.
        /// </summary>
        IObservable<double> Restore(IUserConfig config, string folder, int storeVersion);

        IObservable<double> Clear(IUserConfig config);
    }
}
