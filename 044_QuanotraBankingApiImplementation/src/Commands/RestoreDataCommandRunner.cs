/*
 * Restores user data from a backup archive and deletes the archive once the restore has completed.
 * Without an explicit path, the archive is the issuer name plus ".bk1" in the data path; for
 * example, issuer X gives X.bk1 there.
 */
namespace Quanotra.Banking.Api.Implementation.Commands
{
	using Quanotra.Banking.Api.Responses;
	using Quanotra.Banking.Api.Responses.Enumerations;
	using Quanotra.Banking.Base;
	using Quanotra.Banking.Base.Extensions;
	using System;
	using System.Collections.Generic;
	using System.Reactive.Linq;

	using static Quanotra.Banking.Base.Extensions.NullableExtensions;

	/// <summary>
	/// Run the RestoreDataCommand.
	/// </summary>
	internal class RestoreDataCommandRunner : CommandRunner<RestoreDataCommand>
	{
		public override IObservable<IApiResponse> RunAsync()
		{
			return Observable.Create<IApiResponse>(observer =>
			{
				try
				{
					var fileSystem = InterfaceProvider.Provide<Quanotra.Banking.Storage.File.IFileSystem>();
					var archivePath = !string.IsNullOrWhiteSpace(this.Command.ArchivePath)
									? this.Command.ArchivePath
									: fileSystem.CombinePath(this.Command.UserConfig.DataPath, this.Command.UserConfig.Issuer + ".bk1");

					// With Ignore set, the archive is deleted without restoring and the stream
					// completes with no progress event.
					if (this.Command.Ignore.ToValue())
					{
						fileSystem.DeleteFile(this.Command.UserConfig, archivePath);
						observer.OnCompleted();
					}
					else
					{
						var operations = new List<IObservable<double>>
						{
							this.Infrastructure
								.BackupService
								.Restore(
									this.Command.UserConfig,
									archivePath,
									force: this.Command.Force.ToValue()),
						};

						// The archive is deleted only after Restore completes. A restore error
						// leaves the archive in place, and a failing delete turns the completed
						// restore into an error.
						return
							operations
								.AggregateProgressions(0, 1)
								.Subscribe(value =>
								{
									observer.OnNext(CommandCompletion.ProgressionEvent(this.Command, value, OperationType.Restore));
								}, ex =>
								{
									observer.OnError(ex);
								}, () =>
								{
									try
									{
										fileSystem.DeleteFile(this.Command.UserConfig, archivePath);
										observer.OnCompleted();
									}
									catch (Exception ex)
									{
										observer.OnError(ex);
									}
								});
					}
				}
				catch (Exception ex)
				{
					observer.OnError(ex);
				}

				return System.Reactive.Disposables.Disposable.Empty;
			});
		}
	}
}
