/*
 * Builds the infrastructure for one data path. It checks the path, takes an exclusive lock on
 * Share/issuer.lock and then creates one shared context and the loading, recovery, migration and
 * backup services around it. The lock is held for the object's lifetime. Dispose releases the
 * services first, then the context, then the lock. The getters hand out the components that live
 * in the context.
 */
using System;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine;
using Quanotra.Banking.EventStore.ES;
using Quanotra.Banking.Infrastructure.Exceptions;
using Quanotra.Banking.Infrastructure.Implementation.Migration;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Views;

namespace Quanotra.Banking.Infrastructure.Implementation
{
    internal class Infrastructure : IInfrastructure
    {
        private          InfrastructureContext Context;
        private          IDisposable           LockDisposable;

        /// <summary>
        /// EnsureAvailable runs before anything is built, so a second instance on the same data
        /// path fails before creating components. If creation fails, the lock taken so far is
        /// released and the exception is rethrown.
        /// </summary>
        public Infrastructure(IUserConfig config, Action<string> setStatusFunc)
        {
            this.EnsureAvailable(config);

            try
            {
                this.Context         = new InfrastructureContext(config, setStatusFunc);
                this.LoadingService  = new LoadingService(this.Context);
                this.RecoveryService = new RecoveryService(this.Context);
                // The recovery property is typed as the interface, so it is cast back to
                // RecoveryService. Migration and backup then share that same instance.
                this.MigrationService = new MigrationService(this.Context, this.RecoveryService as RecoveryService);
                this.BackupService    = new BackupService(this.Context,    this.RecoveryService as RecoveryService);
            }
            catch
            {
                this.LockDisposable?.Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            (this.BackupService as BackupService).Dispose();
            (this.MigrationService as MigrationService).Dispose();
            (this.RecoveryService as RecoveryService).Dispose();
            (this.LoadingService as LoadingService).Dispose();
            // The context is disposed after the services that use it, and the lock goes last.
            this.Context.Dispose();
            this.LockDisposable?.Dispose();
        }
        
        public IEngineProvider GetProvider()
        {
            return this.Context.EngineProvider;
        }
        
        public IViewsManager GetViewsManager()
        {
            return this.Context.ViewsManager;
        }

        public ISettings GetSettings()
        {
            return this.Context.Settings;
        }
        
        public IEventStore GetEventStore()
        {
            return this.Context.EventStore;
        }

        public ILoadingService LoadingService { get; }

        public IMigrationService MigrationService { get; }

        public IRecoveryService RecoveryService { get; }

        public IBackupService BackupService { get; }

        private void EnsureAvailable(IUserConfig config)
        {
            if ((config.DataPath?.Contains(";")).ToValue())
            {
                throw new ConfigException("Datapath contains ';' characters", ConfigException.Errors.InvalidDataPath);
            }

            var fileSystem = InterfaceProvider.Provide<IFileSystem>();

            // The Share folder is created on demand so the lock file has somewhere to live.
            if (!fileSystem.FolderExists(config, "Share"))
            {
                fileSystem.CreateFolder(config, "Share");
            }

            try
            {
                // The lock request is waited on synchronously with Result. The returned disposable
                // is what keeps the lock held.
                this.LockDisposable = fileSystem
                    .AccessFileExclusive(config, fileSystem.CombinePath("Share", "issuer.lock"), 0)
                    .Result;

            }
            catch (global::System.IO.IOException ex)
            {
                // Each failure becomes an IssuerLockedException with the original as inner
                // exception: IOException as "not accessible", UnauthorizedAccessException as
                // "already accessed", and anything else with the combined message.
                throw new IssuerLockedException("Issuer is not accessible", ex);
            }
            catch (global::System.UnauthorizedAccessException ex)
            {
                throw new IssuerLockedException("Issuer has already been accessed", ex);
            }
            catch (Exception ex)
            {
                throw new IssuerLockedException("Issuer has already been accessed or is not accessible", ex);
            }
        }
    }
}
