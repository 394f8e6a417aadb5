/*
 * Disposable entry point exposing the engine provider, views manager, settings and event store
 * through getters. It exposes the loading, migration, recovery and backup services as properties.
 */
using System;
using Quanotra.Banking.EventStore.ES;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Views;
using Quanotra.Banking.Engine;

namespace Quanotra.Banking.Infrastructure;

public interface IInfrastructure : IDisposable
{
    IEngineProvider GetProvider();

    IViewsManager GetViewsManager();

    ISettings GetSettings();

    IEventStore GetEventStore();

    ILoadingService LoadingService { get; }

    IMigrationService MigrationService { get; }

    IRecoveryService RecoveryService { get; }

    IBackupService BackupService { get; }
}
