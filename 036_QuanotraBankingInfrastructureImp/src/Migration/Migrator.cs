/*
 * Base for single-step store migrations. Each subclass gets the shared context and recovery
 * service and declares the store version it upgrades from, which MigrationService matches against
 * the current store version.
 */
using Quanotra.Banking.Base.Config;
using System;

namespace Quanotra.Banking.Infrastructure.Implementation.Migration
{
    internal abstract class Migrator
    {
        protected InfrastructureContext Context;
        protected RecoveryService RecoveryService;

        public Migrator(InfrastructureContext context, RecoveryService recoveryService, int fromVersion)
        {
            this.Context = context;
            this.RecoveryService = recoveryService;
            this.FromVersion = fromVersion;
        }

        public int FromVersion { get; }

        public abstract IObservable<double> Migrate(IUserConfig config);
    }
}
