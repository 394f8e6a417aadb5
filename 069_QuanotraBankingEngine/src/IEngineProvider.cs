/*
 * Declares the per-user root of the engine: Get<T> hands out engine interfaces, and the provider
 * also exposes the database, the settings and the CRB manager. OnEvent feeds domain events in,
 * with forceApplyEvent passed along. Backup, recover, save, restore and clear each return an
 * IObservable<double> that callers observe.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Storage.LocalStorage;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Save;

namespace Quanotra.Banking.Engine
{
    public interface IEngineProvider : IDisposable
    {
        void Load(bool shouldExist);
        void Reset();
        T Get<T>();
        void OnEvent(string evtId, IDomainEvent evt, string sourceEndpoint, Dictionary<string, string> userData, bool forceApplyEvent);

        ILiteDatabase GetDb();
        ISettings GetSettings();
        Statement.ICrbManager GetCrbManager();

        IObservable<double> Backup(IUserConfig config, string folder);
        IObservable<double> Recover(IUserConfig config, string folder);
        IObservable<double> Save(IUserConfig config, string folder, ISaveContent saveContent);
        IObservable<double> Restore(IUserConfig config, string folder, int storeVersion);
        IObservable<double> Clear(IUserConfig config);
    }
}
