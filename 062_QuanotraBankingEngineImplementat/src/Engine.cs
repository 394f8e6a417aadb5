using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Engine.Implementation.Utils;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Save;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Storage.Log;
using LiteDB;
using ILiteDatabase = Quanotra.Banking.Storage.Database.ILiteDatabase;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Quanotra.Banking.Engine.Implementation
{

    /// <summary>
    /// Base class for the processing units hosted by the provider; subclasses react to each applied
    /// event and may override the snapshot, save, restore and clear steps.
    /// </summary>
    internal abstract class Engine : IEngine, IDisposable
    {
        /// <summary>
        /// The name of the indexed property in the database table
        /// </summary>
        public readonly string IndexName;

        /// <summary>
        /// A table is only touched when an index name is given; engines built without one have no
        /// table and a null Collection.
        /// </summary>
        public Engine(IEngineProvider engineProvider, EngineContext context, string tableName = null, string indexName = null)
        {
            this.Context = context;
            this.EngineProvider = engineProvider;
            this.IndexName = indexName;

            this.TableName = tableName;

            // Resolved once per engine, so the factory must be registered before any engine is
            // built.
            this.EventFactory = InterfaceProvider.Provide<IDomainEventFactory>();

            // create databasetable
            if (IndexName != null)
            {
                // Runs inside the constructor, so TableName must already be set above or
                // Collection would be null here.
                this.TryCreateTable(indexName);
            }
        }

        /// <summary>
        /// Called by provider when new event occurs
        /// </summary>
        /// <param name="evt"></param>
        public abstract void OnEvent(string evtId, IDomainEvent evt);

        /// <summary>
        /// Generates an snapshot that includes the whole internal state for a given engine
        /// </summary>
        /// <param name="config"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        public virtual IObservable<double> TakeSnapshot(IUserConfig config, string folder)
        {
            // Default for engines with nothing to snapshot: reports full progress at once and
            // completes, so aggregated progress still reaches its end.
            return Observable.Create<double>(observer =>
            {
                observer.OnNext(1.00);
                observer.OnCompleted();

                return Disposable.Empty;
            });
        }

        /// <summary>
        /// Recovers state from given folder
        /// </summary>
        /// <param name="config"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        public virtual IObservable<double> RecoverLastSnapshot(IUserConfig config, string folder)
        {
            // Default for engines with nothing to recover: reports 1.0 and completes immediately.
            return Observable.Create<double>(observer =>
            {
                observer.OnNext(1.00);
                observer.OnCompleted();

                return Disposable.Empty;
            });
        }

        /// <summary>
        /// Saves model contents to different JSON files on the given folder
        /// </summary>
        /// <param name="config"></param>
        /// <param name="folder"></param>
        /// <param name="saveContent"></param>
        /// <returns></returns>
        public virtual IObservable<double> Save(IUserConfig config, string folder, ISaveContent saveContent)
        {
            // Default for engines with nothing to save: reports 1.0 and completes immediately.
            return Observable.Create<double>(observer =>
            {
                observer.OnNext(1.00);
                observer.OnCompleted();

                return Disposable.Empty;
            });
        }

        /// <summary>
        /// Restores model contents from different JSON files on given folder
        /// </summary>
        /// <param name="config"></param>
        /// <param name="folder"></param>
        /// <param name="storeVersion"></param>
        /// <returns></returns>
        public virtual IObservable<double> Restore(IUserConfig config, string folder, int storeVersion)
        {
            // Default for engines with nothing to restore: reports 1.0 and completes immediately.
            return Observable.Create<double>(observer =>
            {
                observer.OnNext(1.00);
                observer.OnCompleted();

                return Disposable.Empty;
            });
        }

        /// <summary>
        /// Clean all tables form model
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public virtual IObservable<double> Clear(IUserConfig config)
        {
            // Default for engines without their own table data: reports 1.0 and completes
            // immediately.
            return Observable.Create<double>(observer =>
            {
                observer.OnNext(1.00);
                observer.OnCompleted();

                return Disposable.Empty;
            });
        }

        /// <summary>
        /// Called by the provider right after Dispose when the model is reset; empty by default.
        /// </summary>
        public virtual void Reset()
        {
        }


        /// <summary>
        /// Events go back through the provider's callback rather than straight into the model, so
        /// they are applied on the normal event path; this throws if the provider is another
        /// IEngineProvider implementation.
        /// </summary>
        protected void EmitEvent(IUserConfig config, IDomainEvent evt)
        {
            ((this.EngineProvider as EngineProvider)!).EmitEvent(evt, config.Url, config.UserData);
        }
        #region IDisposable Support

        /// <summary>
        /// Empty by default; the provider calls it on every engine during Reset and Dispose.
        /// </summary>
        public virtual void Dispose()
        {
        }

        #endregion IDisposable Support

        /// <summary>
        /// Exposes database object for common operations
        /// </summary>
        public ILiteDatabase Db => Context.Database;

        /// <summary>
        /// Exposes collection for common operations
        /// </summary>
        public ILiteCollection<BsonDocument> Collection => TableName == null ? null : Context.Database.Db.GetCollection(TableName);

        /// <summary>
        /// Config fixed when the context was built, not the one passed to the snapshot, save or
        /// restore calls.
        /// </summary>
        protected IUserConfig Config => this.Context.Config;

        protected readonly IDomainEventFactory EventFactory;
        protected readonly IEngineProvider EngineProvider;
        private readonly EngineContext Context;
        private readonly string TableName;
    }
}
