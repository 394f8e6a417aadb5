/*
 * Defines the base for the view aggregates that ViewsManager builds in Load, passes every applied
 * domain event to through OnEvent, and drives through snapshot, save, restore and clear
 * operations. Each operation returns a progress observable of doubles. The defaults here report
 * 1.0 and then complete, so a subclass overrides only the steps it takes part in.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Save;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Quanotra.Banking.Views.Implementation
{
    abstract internal class Aggregate
    {
        public Aggregate(AggregateContext context)
        {
            this.Context = context;
        }

        public readonly AggregateContext         Context;

        /// <summary>
        /// Returns progress for building this aggregate's state. ViewsManager calls it right after
        /// creating the aggregate, and again near the end of Recover and Restore.
        /// </summary>
        abstract public IObservable<double>      Load();

        /// <summary>
        /// Called once per applied event, inside the transaction that ViewsManager.OnEvent opens. A
        /// throw here makes ViewsManager roll back that transaction and skip storing the event id.
        /// </summary>
        abstract public void OnEvent(string evtId, IDomainEvent evt);

        public virtual IObservable<double> TakeSnapshot(IUserConfig config, string folder)
        {
            // This is a cold observable. On each subscription it synchronously emits 1.0 and
            // completes, so this step reports itself finished without doing any work.
            return Observable.Create<double>
            (
                observer =>
                {
                    observer.OnNext(1.0);
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
            );
        }

        public virtual IObservable<double> RecoverLastSnapshot(IUserConfig config, string folder)
        {
            return Observable.Create<double>
            (
                observer =>
                {
                    observer.OnNext(1.0);
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
            );
        }

        public virtual IObservable<double> Save(IUserConfig config, string folder, ISaveContent saveContent)
        {
            return Observable.Create<double>
            (
                observer =>
                {
                    observer.OnNext(1.0);
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
            );
        }

        public virtual IObservable<double> Restore(IUserConfig config, string folder)
        {
            return Observable.Create<double>
            (
                observer =>
                {
                    observer.OnNext(1.0);
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
            );
        }

        public virtual IObservable<double> Clear(IUserConfig config)
        {
            return Observable.Create<double>
            (
                observer =>
                {
                    observer.OnNext(1.0);
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
            );
        }

        public virtual void Reset()
        {
            // nothing here
        }

        public virtual void Dispose()
        {
            // nothing here
        }

        /// <summary>
        /// Shortcut to the raw LiteDB handle behind the shared context, which the table helpers in
        /// AggregateDbExtensions use.
        /// </summary>
        public LiteDB.LiteDatabase                              Db => this.Context.Database.Db;
    }
}
