/*
 * A base for migrators that move data from one version to another without changing it. Migrate
 * returns a cold observable: each subscription logs the step, sets the context status to
 * "Migrating", reports one progress value of 1, then sets "Started" and completes. Any exception
 * in these steps is reported as an error naming both versions.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Infrastructure.Implementation.Migration
{
	internal abstract class SimpleMigrator : Migrator
	{
		/// <summary>
		/// The base receives only the source version and a null second argument; the target version
		/// is kept in this class.
		/// </summary>
		public SimpleMigrator(InfrastructureContext context, int fromVersion, int toVersion)
			: base(context, null, fromVersion)
		{
			this.ToVersion = toVersion;
		}

		public override IObservable<double> Migrate(IUserConfig config)
		{
			return Observable.Create<double>(
				observer =>
				{
					try
					{
						InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::MigrationService - Migrating from version {0} to version {1}", this.FromVersion, this.ToVersion);
						this.Context.SetStatus("Migrating");
						observer.OnNext(1);

						this.Context.SetStatus("Started");
						observer.OnCompleted();
					}
					catch (Exception e)
					{
						// The caught exception is kept as the inner exception, so the original
						// cause stays available.
						observer.OnError(new Exception(string.Format("Could not migrate from version {0} to version {1}", this.FromVersion, this.ToVersion), e));
					}

					// All work finishes synchronously during subscription, so there is nothing
					// left to cancel.
					return Disposable.Empty;
				});
		}

		private int ToVersion { get; }
	}
}
