/*
 * Owns the event store, views manager and engine provider for one user config, and passes status
 * text to the caller's callback. Events raised by the engine come back through OnEvent, which
 * stores them first and then hands the stored id to the engine and the views. Load brings up the
 * event store, then the views, then the engine. The notify and change methods fan out to settings,
 * views and event store; settings are fetched from the engine provider on each access.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine;
using Quanotra.Banking.EventStore.ES;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Views;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;


namespace Quanotra.Banking.Infrastructure.Implementation
{
    internal class InfrastructureContext : IDisposable
    {
        private readonly Action<string> SetStatusFunc;

        public InfrastructureContext(IUserConfig config, Action<string> setStatusFunc)
        {
            this.Config        = config;
            this.SetStatusFunc = setStatusFunc;

            // The "LogDatabase" configuration flag is read once here and passed to both the views
            // and the engine factories.
            var backendLoggingEnabled = InterfaceProvider.Provide<IConfiguration>().GetBool("LogDatabase").ToValue();
            
            this.EventStore      = InterfaceProvider.Provide<IEventStoreFactory>().Create(config);
            this.ViewsManager    = InterfaceProvider.Provide<IViewsManagerFactory>().Create(config, backendLoggingEnabled);
            // OnEvent is handed to the engine factory, so every event the engine raises goes
            // through the event store before the engine and views see it.
            this.EngineProvider  = InterfaceProvider.Provide<IEngineProviderFactory>().Create(config, OnEvent, backendLoggingEnabled);
        }

        /// <summary>
        /// Components are disposed in reverse order of creation and null-checked, so a partly built
        /// context can still be unloaded.
        /// </summary>
        public void Unload()
        {
            this.EngineProvider?.Dispose();
            this.ViewsManager?.Dispose();
            this.EventStore?.Dispose();
        }

        /// <summary>
        /// Only the engine and views are reset; the event store is left as it is.
        /// </summary>
        public void Reset()
        {
            this.EngineProvider?.Reset();
            this.ViewsManager?.Reset();
        }

        public IObservable<double> Load(IUserConfig config, bool checkExistance)
        {
            return Observable.Create<double>(
                observer =>
                {
                    try
                    {
                        // Load reports whether the event store existed. Views and engine are told
                        // to check existence only when checkExistance was asked for and the store
                        // existed; with no store, both load without that check.
                        bool esExists = this.EventStore.Load();

                        observer.OnNext(0.1);
                        
                        return new List<IObservable<double>> { this.ViewsManager.Load(checkExistance && esExists) }
                            .AggregateProgressions(0.1, 0.7)
                            .Subscribe(
                                value => observer.OnNext(value),
                                ex => observer.OnError(ex),
                                () => 
                                {
                                    try
                                    {
                                        // The engine loads synchronously and only after the views
                                        // have completed; an error from either is passed on as is.
                                        this.EngineProvider.Load(checkExistance && esExists);

                                        observer.OnNext(1);
                                        observer.OnCompleted();
                                    }
                                    catch (Exception ex)
                                    {
                                        observer.OnError(ex);
                                    }
                                }
                            );
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                    }

                    return Disposable.Empty;
                }
            );
        }

        public void Dispose()
        {
            this.Unload();
        }

        public void SetStatus(string newStatus)
        {
            this.SetStatusFunc.Invoke(newStatus);
        }

        public void AvoidNotify()
        {
            this.Settings?.AvoidNotify();
            this.ViewsManager?.AvoidNotify();
            this.EventStore?.AvoidNotify();
        }
        
        /// <summary>
        /// Switches notifications back on and then pushes every setting and table for the config's
        /// Url and UserData. It releases changes last, so the pushed values are delivered.
        /// </summary>
        public void EnsureNotify(IUserConfig config)
        {
            this.Settings?.EnsureNotify();
            this.ViewsManager?.EnsureNotify();
            this.EventStore?.EnsureNotify();

            this.Settings?.NotifyAllSettings(config.Url, config.UserData);
            this.ViewsManager?.NotifyAllTables(config.Url, config.UserData);

            this.Settings?.ReleaseChanges();
            this.ViewsManager?.ReleaseChanges();
        }

        public void ReleaseChanges()
        {
            this.Settings?.ReleaseChanges();
            this.ViewsManager?.ReleaseChanges();
            this.EventStore?.ReleaseChanges();
        }

        public void AbortChanges()
        {
            this.Settings?.AbortChanges();
            this.ViewsManager?.AbortChanges();
            this.EventStore?.AbortChanges();
        }

        public IEngineProvider EngineProvider { get; private set; }

        public IViewsManager ViewsManager { get; private set; }

        public IEventStore EventStore { get; private set; }

        public ISettings Settings
        {
            get
            {
                // Returns null while no engine provider exists, which is why every use of Settings
                // in this class is null-checked.
                return this.EngineProvider?.GetSettings();
            }
        }

        public IUserConfig Config { get; }

        private void OnEvent(IDomainEvent evt, string sourceEndpoint, Dictionary<string, string> userData)
        {
            // The id returned by the store is what the engine and views receive, so they refer to
            // the event as stored.
            string storedEventId = this.EventStore.EmitEvent(evt, sourceEndpoint, userData);

            this.EngineProvider.OnEvent(storedEventId, evt, sourceEndpoint, userData, true);
            this.ViewsManager.OnEvent(storedEventId, evt, sourceEndpoint, userData, true);
        }
    }
}
