/*
 * Runs a forced backup of the user's data through the recovery service and turns each progress
 * value it emits into a Backup progression response.
 */
namespace Quanotra.Banking.Api.Implementation.Commands
{
	using Quanotra.Banking.Api.Responses;
	using Quanotra.Banking.Api.Responses.Enumerations;
	using System;
	using System.Reactive.Linq;

	/// <summary>
	/// Run the CreateBackupCommand.
	/// </summary>
	internal class CreateBackupCommandRunner : CommandRunner<CreateBackupCommand>
	{
		public override IObservable<IApiResponse> RunAsync()
		{
			return Observable.Create<IApiResponse>(observer =>
			{
				try
				{
					return this.Infrastructure
						.RecoveryService
						.Backup(this.Command.UserConfig, force: true)
						.Select(value => CommandCompletion.ProgressionEvent(this.Command, value, OperationType.Backup))
						.Subscribe(observer);
				}
				catch (Exception ex)
				{
					observer.OnError(ex);
				}

				// Reached only when building the pipeline threw, after the error has gone to the
				// observer, so there is nothing to dispose.
				return System.Reactive.Disposables.Disposable.Empty;
			});
		}
	}
}
