/*
 * Owns the model database, the settings store and one engine per registered interface, and routes
 * domain events and persistence work through them. Load must run before any engine can be reached:
 * it loads the database and settings, then builds the engines keyed by their interface type. An
 * incoming event passes OnEvent's event-id check and is then applied in one database transaction,
 * first to the settings and then to each engine. Backup, Recover, Save, Restore and Clear each
 * build a list of progress observables from the database, settings and engines, and pass that list
 * to AggregateProgressions.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Bvr;
using Quanotra.Banking.Engine.Clx;
using Quanotra.Banking.Engine.Ebics;
using Quanotra.Banking.Engine.Exceptions;
using Quanotra.Banking.Engine.Implementation.Account;
using Quanotra.Banking.Engine.Implementation.Bvr;
using Quanotra.Banking.Engine.Implementation.Clx;
using Quanotra.Banking.Engine.Implementation.Ebics;
using Quanotra.Banking.Engine.Implementation.Notification;
using Quanotra.Banking.Engine.Implementation.Payment;
using Quanotra.Banking.Engine.Implementation.Statement;
using Quanotra.Banking.Engine.Notification;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Engine.Statement;
using Quanotra.Banking.EventStore;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Save;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Storage.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ICrbManager = Quanotra.Banking.Engine.Statement.ICrbManager;

namespace Quanotra.Banking.Engine.Implementation
{
    internal class EngineProvider : IEngineProvider
    {
        /// <summary>
        /// Keyed by the engine's public interface type; Load fills it, and Get&lt;T&gt; and
        /// GetCrbManager look engines up by that key.
        /// </summary>
        private readonly Dictionary<Type, IEngine> Engines;

        private readonly ILiteDatabase Database;

        private readonly ISettings Settings;

        /// <summary>
        /// Callback supplied through the factory and possibly null; engines (via EmitEvent) and
        /// Settings raise new events through it instead of writing state directly.
        /// </summary>
        private readonly Action<IDomainEvent, string, Dictionary<string, string>> OnEventFunc;
        private readonly IUserConfig Config;
        private readonly bool LogDatabase;

        public EngineProvider(IUserConfig config, Action<IDomainEvent, string, Dictionary<string, string>> onEvent, bool logDatabase)
        {
            this.Engines = new Dictionary<Type, IEngine>();

            this.OnEventFunc = onEvent;
            this.Config = config;
            this.LogDatabase = logDatabase;

            // Settings receives GetDb as a delegate rather than the database itself, because
            // Database is only assigned on the next statement; the delegate reads the field when
            // it is called.
            this.Settings = new Settings(config, GetDb, this.OnEventFunc);

            Database = InterfaceProvider
                    .Provide<IStorageFactory>()
                    .CreateLiteDb(config, "Model", null, logDatabase);
        }

        /// <summary>
        /// Must run once before any engine is used; a second call throws from Dictionary.Add
        /// because the interface keys are already present, and Reset does not remove them.
        /// </summary>
        public void Load(bool shouldExist)
        {
            this.Database.Load(shouldExist);
            this.Settings.Load(shouldExist);

            // One context is shared by all engines, so they all write through the same Database
            // instance and see the same shouldExist and logging flags.
            var engineContext = new EngineContext(this.Config, this.Database, shouldExist, this.LogDatabase);

            // first, load all engines
            this.Engines.Add(typeof(IPaymentEngine), new PaymentEngine(this, engineContext));
            this.Engines.Add(typeof(IOrderEngine), new OrderEngine(this, engineContext));
            this.Engines.Add(typeof(IRawPaymentFileEngine), new RawPaymentFileEngine(this, engineContext));
            this.Engines.Add(typeof(IPaymentFileDefinitionEngine), new PaymentFileDefinitionEngine(this, engineContext));
            this.Engines.Add(typeof(IBvrEngine), new BvrEngine(this, engineContext));
            this.Engines.Add(typeof(IBvImageEngine), new BvImageEngine(this, engineContext));
            this.Engines.Add(typeof(IEbicsEngine), new EbicsEngine(this, engineContext));
            this.Engines.Add(typeof(IClxEngine), new ClxEngine(this, engineContext));
            this.Engines.Add(typeof(IBankEngine), new BankEngine(this, engineContext));
            this.Engines.Add(typeof(IAccountingPlanTemplateEngine), new AccountingPlanTemplateEngine(this, engineContext));
            this.Engines.Add(typeof(IBankAccountEngine), new BankAccountEngine(this, engineContext));
            this.Engines.Add(typeof(ITransmissionContractEngine), new TransmissionContractEngine(this, engineContext));
            this.Engines.Add(typeof(IBankingServiceEngine), new BankingServiceEngine(this, engineContext));
            this.Engines.Add(typeof(IStatementReportEngine), new StatementReportEngine(this, engineContext));
            this.Engines.Add(typeof(IStatementEngine), new StatementEngine(this, engineContext));
            this.Engines.Add(typeof(INotificationEngine), new NotificationEngine(this, engineContext));
        }

        /// <summary>
        /// Disposes and resets each engine, then resets the database and settings; the engines stay
        /// in the dictionary, so Get still returns the same instances afterwards.
        /// </summary>
        public void Reset()
        {
            foreach (var engine in Engines.Values)
            {
                var disposable = (IDisposable) engine;
                disposable?.Dispose();
                (disposable as Engine)!.Reset();
            }

            Database.Reset();
            Settings.Reset();
        }

        public void OnEvent(string evtId, IDomainEvent evt, string sourceEndpoint, Dictionary<string, string> userData, bool forceApplyEvent)
        {
            try
            {
                // Example: if the database records evtId B as the last applied event and B arrives
                // again, the comparison is not positive, so the event is only logged;
                // forceApplyEvent skips this check.
                if (forceApplyEvent || evtId.CompareToEventId(GetDb().GetEvtId()) > 0)
                {
                    ApplyEvent(evtId, evt, sourceEndpoint, userData);
                }
                else
                {
                    InterfaceProvider
                        .Provide<ILogger>()
                        .WriteLine(Config, "Engine::EngineProvider - Ignoring evt {0} in model", evtId);
                }
            }
            catch (Exception exception)
            {
                // Any failure, including one rethrown by ApplyEvent after its rollback, reaches
                // the caller as EngineOperationException naming the event type.
                throw new EngineOperationException($"Could not apply model event {evt.Type}", exception);
            }
        }

        public ILiteDatabase GetDb() => Database;

        public ISettings GetSettings() => Settings;

        /// <summary>
        /// Throws KeyNotFoundException before Load, because the statement engine is only added
        /// there.
        /// </summary>
        public ICrbManager GetCrbManager() => ((this.Engines[typeof(IStatementEngine)] as StatementEngine)!).CrbManager;

        public IObservable<double> Backup(IUserConfig config, string folder)
        {
            // The database snapshot file name must match the one Recover reads back.
            return new List<IObservable<double>> {
                Database.SaveTo(config, folder, "model.lite.snapshot"),
                Settings.Backup(config, folder),
                }
                .Concat(this.Engines.Select(engine => (engine.Value as Engine)!.TakeSnapshot(config, folder)))
                .AggregateProgressions(0);
        }

        /// <summary>
        /// Reverses Backup: the database is restored from the same snapshot file name, settings
        /// recover from their own snapshot, and each engine recovers its last snapshot.
        /// </summary>
        public IObservable<double> Recover(IUserConfig config, string folder)
        {
            return new List<IObservable<double>> {
                    Database.RestoreFrom(config, folder, "model.lite.snapshot"),
                    Settings.Recover(config, folder),
                }
                .Concat(this.Engines.Select(engine => (engine.Value as Engine)!.RecoverLastSnapshot(config, folder)))
                .AggregateProgressions(0);
        }

        /// <summary>
        /// The database itself contributes nothing here; only settings and each engine add
        /// observables.
        /// </summary>
        public IObservable<double> Save(IUserConfig config, string folder, ISaveContent saveContent)
        {
            return new List<IObservable<double>> { Settings.Save(config, folder, saveContent) }
                    .Concat(this.Engines.Select(engine => (engine.Value as Engine)!.Save(config, folder, saveContent)))
                    .AggregateProgressions(0);
        }

        public IObservable<double> Restore(IUserConfig config, string folder, int storeVersion)
        {
            // Store version 2 restores the database file directly; any other version empties the
            // database and then also clears every engine.
            var tasks = new List<IObservable<double>>
            {
                storeVersion == 2
                    ? Database.RestoreFrom(config, folder, "Model_Database.db")
                    : Database.ClearDatabase(config),
            };

            // With the 16 engines Load adds, store version 1 yields 1 database clear, 16 engine
            // clears, 16 engine restores and 1 settings restore, 34 observables; store version 2
            // yields 1 + 16 + 1 = 18.
            IEnumerable<IObservable<double>> clearObservables = storeVersion != 2
                ? this.Engines.Select(engine => (engine.Value as Engine)!.Clear(config))
                : new List<IObservable<double>>();

            // The settings restore is listed last, after every engine's restore.
            return tasks.Concat(clearObservables)
                    .Concat(this.Engines.Select(engine => (engine.Value as Engine)!.Restore(config, folder, storeVersion)))
                    .Concat(new List<IObservable<double>> { Settings.Restore(config, folder, storeVersion) })
                    .AggregateProgressions(0);
        }

        /// <summary>
        /// Listed in this order: settings, database tables, then each engine's own Clear.
        /// </summary>
        public IObservable<double> Clear(IUserConfig config)
        {
            return new List<IObservable<double>>
                {
                    Settings.Clear(config),
                    Database.ClearTables(config),
                }
                .Concat(this.Engines.Select(engine => (engine.Value as Engine)!.Clear(config)))
                .AggregateProgressions(0);
        }


        /// <summary>
        /// Any exception stops the remaining steps and is logged with WriteCrash instead of being
        /// rethrown to the caller.
        /// </summary>
        public void Dispose()
        {
            try
            {
                foreach (var engine in this.Engines.Values)
                {
                    engine.Dispose();
                }
                // After this, Get throws ArgumentException for every type, since the dictionary is
                // empty.
                this.Engines.Clear();

                Database.Dispose();
                Settings.Dispose();
            }
            catch (Exception exception)
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteCrash(exception, "could not dispose engine provider");
            }
        }

        /// <summary>
        /// The key is exactly typeof(T): Get&lt;IPaymentEngine&gt;() succeeds, but asking for a
        /// concrete engine class or any type not registered in Load throws ArgumentException.
        /// </summary>
        public T Get<T>()
        {
            if (Engines.TryGetValue(typeof(T), out var engine))
            {
                return (T)engine;
            }

            throw new ArgumentException($"Engine {typeof(T).FullName} does not exist");
        }

        public void EmitEvent(IDomainEvent evt, string sourceEndpoint, Dictionary<string, string> userData)
        {
            // When no callback was given, the event is dropped without error.
            OnEventFunc?.Invoke(evt, sourceEndpoint, userData);
        }

        private void ApplyEvent(string evtId, IDomainEvent evt, string sourceEndpoint,
            Dictionary<string, string> userData)
        {
            // Stays null if BeginTransaction itself throws, so the rollback and dispose below are
            // skipped.
            LiteTransaction? transaction = null;
            try
            {
                transaction = GetDb().BeginTransaction();
                // Settings handle the event before the engines, all inside the same transaction.
                Settings.OnEvent(evt, sourceEndpoint, userData);
                foreach (var engine in this.Engines)
                {
                    (engine.Value as Engine)!.OnEvent(evtId, evt);
                }
                // The event id is written only after every engine has handled the event and
                // belongs to the same commit, so OnEvent's later id check counts the event as
                // applied only when all handlers succeeded.
                GetDb()
                    .SetEvtId(evtId);

                transaction?.Commit();
            }
            catch (Exception)
            {
                // Rolls back this transaction's writes, then rethrows the original exception for
                // OnEvent to wrap.
                transaction?.Rollback();
                throw;
            }
            finally
            {
                transaction?.Dispose();
            }
        }
    }
}
