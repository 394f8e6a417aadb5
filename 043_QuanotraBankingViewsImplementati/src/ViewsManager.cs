/*
 * Keeps the read-side views in a LiteDB database named Views and runs a fixed list of aggregates
 * over it. Load must run first, because it loads the database and creates the change feeds and
 * aggregates that the other operations use. OnEvent applies each new domain event to every
 * aggregate in one transaction and records its id. Backup, Recover, Save, Restore and Clear chain
 * a database step with per-aggregate progress observables. When Recover, Restore or Clear
 * completes, every table is announced on the change feeds so Changes subscribers are told each
 * table changed.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.EventStore;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Save;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using Quanotra.Banking.Views.Exceptions;
using Quanotra.Banking.Views.Implementation.Views;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using ILiteDatabase = Quanotra.Banking.Storage.Database.ILiteDatabase;

namespace Quanotra.Banking.Views.Implementation
{
    internal class ViewsManager : IViewsManager
    {
        /// <summary>
        /// The constructor only creates the database handle and reads nothing until Load.
        /// Aggregates and ChangeFeeds stay null until then, so most members that use them need Load
        /// to have run first.
        /// </summary>
        public ViewsManager(IUserConfig config, bool logDatabase)
        {
            this.Config                             = config;
            this.Db                                 = InterfaceProvider.Provide<IStorageFactory>().CreateLiteDb(config, "Views", null, logDatabase);
        }
        

        public IObservable<double>          Load(bool shouldExist)
        {
            // The body runs on every subscription, so each subscribe reloads the database and
            // replaces ChangeFeeds and the aggregate list. Progress 0.1 and 0.2 are reported here,
            // and AggregateProgressions is given 0.3 and 1.0 for the aggregate loads.
            return Observable.Create<double>
            (
                observer =>
                {
                    try
                    {
                        this.Db.Load(shouldExist);
                        // Created before the aggregate context so every aggregate shares this one
                        // feed manager.
                        this.ChangeFeeds                        = new Utils.ChangeFeedsManager();
                        observer.OnNext(0.1);

                        var aggregateContext                    = new AggregateContext(this.Db, this.ChangeFeeds);
                        // List order matters, because OnEvent applies events and every operation
                        // lists aggregate steps in this order.
                        this.Aggregates                         = new List<Aggregate>()
                        {
                            new BvrsAggregate(aggregateContext),
                            new PaymentsAggregate(aggregateContext),
                            new OrdersAggregate(aggregateContext),
                            new HeadersAggregate(aggregateContext),
                            new AccountsAggregate(aggregateContext),
                            new ReconciliationAggregate(aggregateContext),
                            new NotificationsAggregate(aggregateContext),
                        };
                        observer.OnNext(0.2);

                        var aggregateLoaders                    = this.Aggregates
                            .Select(aggregate => aggregate.Load());

                        // The observer is handed to the combined progress, which then decides
                        // completion and errors. A throw before this point goes to OnError
                        // instead.
                        return aggregateLoaders
                            .AggregateProgressions(0.3, 1.0)
                            .Subscribe(observer);
                    }
                    catch (Exception e)
                    {
                        observer.OnError(e);
                    }

                    return Disposable.Empty;
                }
            );
        }

        public IObservable<double>          Backup(IUserConfig config, string folder)
        {
            // Unlike the other operations, this one is not deferred: SaveTo is called as soon as
            // Backup is. The TakeSnapshot calls happen only when the lazy Select is enumerated.
            var saveFileProgress                        = this.Db.SaveTo(config, folder, "views.lite.snapshot");
            var aggregatesProgress                      = this.Aggregates.Select(aggregate => aggregate.TakeSnapshot(config, folder));

            // The database file step comes first, followed by one snapshot step per aggregate, and
            // 0 is passed to AggregateProgressions.
            return new List<IObservable<double>>() { saveFileProgress }
                .Concat(aggregatesProgress)
                .AggregateProgressions(0);
        }

        public IObservable<double>          Recover(IUserConfig config, string folder)
        {
            return Observable.Create<double>
            (
                observer =>
                {
                    try
                    {
                        // Uses the snapshot file name that Backup writes and then clears indexes.
                        // Each aggregate then recovers its own snapshot and is loaded again, in
                        // that order within the sequence.
                        var restoreFileProgress = this.Db.RestoreFrom(config, folder, "views.lite.snapshot", true);
                        var clearIndexProgress  = this.Db.ClearIndexes(config);
                        var aggregatesProgress  = this.Aggregates.Select(aggregate => aggregate.RecoverLastSnapshot(config, folder));
                        var loadProgress        = this.Aggregates.Select(aggregate => aggregate.Load());

                        var recoverProgress     = new List<IObservable<double>>() { restoreFileProgress, clearIndexProgress }
                            .Concat(aggregatesProgress)
                            .Concat(loadProgress);

                        // Completion is forwarded only after NotifyAllTables has run. A throw from
                        // NotifyAllTables becomes OnError instead of escaping the callback.
                        return recoverProgress
                            .AggregateProgressions(0)
                            .Subscribe
                            (
                                value => observer.OnNext(value),
                                ex => observer.OnError(ex),
                                () => 
                                {
                                    try
                                    {
                                        // notify all tables in feeds indicating that everything was updated
                                        NotifyAllTables(config.Url, config.UserData);
                                        observer.OnCompleted();
                                    }
                                    catch (Exception ex)
                                    {
                                        observer.OnError(ex);
                                    }
                                }
                            );
                    }
                    catch (Exception e)
                    {
                        observer.OnError(e);
                    }

                    return Disposable.Empty;
                }
            );
        }

        public IObservable<double>          Save(IUserConfig config, string folder, ISaveContent saveContent)
        {
            var fileSystem                              = InterfaceProvider.Provide<IFileSystem>();

            // There is no database-level step here, unlike Backup, so progress comes only from
            // each aggregate's Save.
            var aggregatesProgress                      = this.Aggregates.Select(aggregate => aggregate.Save(config, folder, saveContent));

            return aggregatesProgress.AggregateProgressions(0);
        }

        public IObservable<double>          Restore(IUserConfig config, string folder, int storeVersion)
        {
            return Observable.Create<double>
            (
                observer =>
                {
                    try
                    {
#pragma warning disable IDE0306 // Simplify collection initialization
                        var loaderProgressions                  = new List<IObservable<double>>();
#pragma warning restore IDE0306 // Simplify collection initialization

                        // Make sure to clear db files for event versions
                        loaderProgressions.Add(storeVersion == 2 ? this.Db.RestoreFrom(config, folder, "Views_Database.db", true) : this.Db.ClearDatabase(config));

                        // With storeVersion 2, the database is restored from Views_Database.db in
                        // the folder and no per-aggregate clear runs. Any other version wipes the
                        // database and then adds a Clear step for every aggregate. For example,
                        // storeVersion 1 gives ClearDatabase followed by seven Clear steps.
                        IEnumerable<IObservable<double>> addLoaderProgressions;
                        // For store version 2 aggregates clear their tables in db restore above
                        if (storeVersion == 2)
                        {
                            addLoaderProgressions               = new List<IObservable<double>>();
                        }
                        else
                        {
                            addLoaderProgressions               = this.Aggregates.Select(aggregate => aggregate.Clear(config));
                        }

                        // In the combined sequence, all restore steps come before all load steps,
                        // and both follow the clear steps.
                        IEnumerable<IObservable<double>> restoreProgressions = this.Aggregates.Select(aggregate => aggregate.Restore(config, folder));
                        IEnumerable<IObservable<double>> loadProgressions = this.Aggregates.Select(aggregate => aggregate.Load());


                        var resultProgressions = loaderProgressions
                            .Concat(addLoaderProgressions)
                            .Concat(restoreProgressions)
                            .Concat(loadProgressions);

                        return resultProgressions.AggregateProgressions(0)
                            .Subscribe
                            (
                                value => observer.OnNext(value),
                                ex =>
                                {
                                    observer.OnError(ex);
                                },
                                () =>
                                {
                                    try
                                    {
                                        // Notify all tables in feeds indicating that everything was updated
                                        NotifyAllTables(config.Url, config.UserData);
                                        observer.OnCompleted();
                                    }
                                    catch (Exception ex)
                                    {
                                        observer.OnError(ex);
                                    }
                                }
                            );
                    }
                    catch (Exception e)
                    {
                        observer.OnError(e);
                    }

                    return Disposable.Empty;
                }
            );
        }

        public IObservable<double>          Clear(IUserConfig config)
        {
            return Observable.Create<double>
            (
                observer =>
                {
                    try
                    {
                        // ClearTables is first in the sequence, followed by each aggregate's
                        // Clear. On completion, every table is announced so Changes subscribers
                        // learn of the emptied state.
                        var clearProgress                       = this.Db.ClearTables(config);
                        var aggregatesProgress                  = this.Aggregates.Select(aggregate => aggregate.Clear(config));
                        var resultProgressions = new[] { clearProgress}.Concat(aggregatesProgress);

                        return resultProgressions.AggregateProgressions(0)
                            .Subscribe
                            (
                                value => observer.OnNext(value),
                                ex =>
                                {
                                    observer.OnError(ex);
                                },
                                () =>
                                {
                                    try
                                    {
                                        // Notify all tables in feeds indicating that everything was updated
                                        NotifyAllTables(config.Url, config.UserData);
                                        observer.OnCompleted();
                                    }
                                    catch (Exception ex)
                                    {
                                        observer.OnError(ex);
                                    }
                                }
                            );
                    }
                    catch (Exception e)
                    {
                        observer.OnError(e);
                    }

                    return Disposable.Empty;
                }
            );
        }

        // Subscribe to tables changes with a new feed
        public IObservable<Tuple<string, Dictionary<string, string>, string, string>>            Changes(string table, CancellationToken token)
        {
            // Flattens the Change into its old and new values and keeps the first two tuple items
            // from the feed unchanged. The table filter and 50 ms throttle from SubscribeToChanges
            // still apply.
            return this.ChangeFeeds
                .SubscribeToChanges(table, token)
                .Select(tuple => new Tuple<string, Dictionary<string, string>, string, string>(tuple.Item1, tuple.Item2, tuple.Item3.OldVal, tuple.Item3.NewVal));
        }

        public void                                             Reset()
        {
            // Aggregates is null before Load, hence the null check. The database is reset in every
            // case.
            this.Aggregates?.ForEach(aggregate => aggregate.Reset());
            this.Db.Reset();
        }

        public void                                             Dispose()
        {
            // Aggregates, then feeds, then database are disposed in that order. The first throw
            // skips the remaining steps and is logged as a crash rather than rethrown.
            try
            {
                this.Aggregates?.ForEach(aggregate => aggregate.Dispose());
                this.Aggregates?.Clear();
                this.ChangeFeeds?.Dispose();
                this.Db?.Dispose();
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<Storage.Log.ILogger>().WriteCrash(ex, "could not dispose views manager");
            }
        }

        public ILiteDatabase GetDb()
        {
            return this.Db;
        }

        public void OnEvent(string evtId, IDomainEvent evt, string sourceEndpoint, Dictionary<string, string> userData, bool forceApplyEvent)
        {
            try
            {
                // An event is applied only when forced or when its id compares greater than the
                // last stored id. Replaying an already applied or older event is therefore ignored
                // and logged.
                if (forceApplyEvent || evtId.CompareToEventId(this.GetDb().GetEvtId()) > 0)
                {
                    LiteTransaction transaction                     = null;
                    // Forwarding is set before any aggregate runs, so it is in place for every
                    // feed call made while this event is applied.
                    this.ChangeFeeds.SetForwarding(sourceEndpoint, userData);

                    try
                    {
                        transaction                       = this.GetDb().BeginTransaction();

                        foreach (var aggregate in this.Aggregates)
                        {
                            aggregate.OnEvent(evtId, evt);
                        }

                        // The id is stored only after every aggregate has handled the event, and
                        // before Commit, so an event that fails in any aggregate never reaches
                        // SetEvtId.
                        this.GetDb().SetEvtId(evtId);

                        transaction?.Commit();
                    }
                    catch (Exception)
                    {
                        // Abort transaction. Keep Views consistent.
                        transaction?.Rollback();

                        throw;
                    }
                    finally
                    {
                        transaction?.Dispose();
                    }
                }
                else
                {
                    InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, "Views::ViewsManager - Ignoring evt {0}", evtId);
                }
            }
            catch (Exception e)
            {
                // Any failure in this method, including a rethrown rollback case, is wrapped with
                // the event type in an AggregateOperationException.
                throw new AggregateOperationException(string.Format("Could not apply views event {0}", evt.Type), e);
            }
        }

        /// <summary>
        /// These four methods delegate straight to the change feeds and need Load to have created
        /// them.
        /// </summary>
        public void AvoidNotify()
        {
            this.ChangeFeeds.AvoidNotify();
        }

        public void EnsureNotify()
        {
            this.ChangeFeeds.EnsureNotify();
        }

        public void ReleaseChanges()
        {
            this.ChangeFeeds.ReleaseCachedFeeds();
        }

        public void AbortChanges()
        {
            this.ChangeFeeds.ClearCachedFeeds();
        }

        public void NotifyAllTables(string sourceEndpoint, Dictionary<string, string> userData)
        {
            // Null checks let this run before Load without throwing here. Each table is fed with
            // null old and new values as a whole-table notice.
            var tables                              = this.Db?.ListTables();

            this.ChangeFeeds?.SetForwarding(sourceEndpoint, userData);

            if (tables != null)
            {
                foreach (var table in tables)
                {
                    this.ChangeFeeds?.Feed(table, null, null);
                }
            }
        }

        /// <summary>
        /// Set once in the constructor, whereas Aggregates and ChangeFeeds below are replaced by
        /// each Load.
        /// </summary>
        private ILiteDatabase       Db;
        private IUserConfig         Config;
        private List<Aggregate>     Aggregates;
        private Utils.ChangeFeedsManager ChangeFeeds;
    }
}
