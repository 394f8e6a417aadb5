/*
 * Repairs the user's data by combining an optional database reload with a recovery that replays
 * all events. Both progress streams are merged through AggregateProgressions, called with 0 and
 * the bounds 0.1 and 1, and each value becomes a Repare progression response.
 */
namespace Quanotra.Banking.Api.Implementation.Commands
{
	using Quanotra.Banking.Api.Responses;
	using Quanotra.Banking.Api.Responses.Enumerations;
	using Quanotra.Banking.Base.Extensions;
	using System;
	using System.Collections.Generic;
	using System.Reactive.Linq;

	/// <summary>
	/// Run the RepareDataCommand.
	/// </summary>
	internal class RepareDataCommandRunner : CommandRunner<RepareDataCommand>
	{
		public override IObservable<IApiResponse> RunAsync()
		{
			return Observable.Create<IApiResponse>(observer =>
			{
				try
				{
					var operations = new List<IObservable<double>>
						{
							this.TryReload(),
							this.Infrastructure.RecoveryService.Recover(this.Command.UserConfig, forceReplayAllEvents: true),
						};
					
					return
						operations
							.AggregateProgressions(0, new[] { 0.1, 1d })
							.Select(value => CommandCompletion.ProgressionEvent(this.Command, value, OperationType.Repare))
							.Subscribe(observer);
				}
				catch (Exception ex)
				{
					observer.OnError(ex);
				}

				return System.Reactive.Disposables.Disposable.Empty;
			});
		}

		private IObservable<double> TryReload()
		{
			return Observable.Create<double>(observer =>
			{
				try
				{
					// When the databases are kept, a single 1 is emitted and the stream completes,
					// so the reload slot still counts as finished in the combined progress.
					if (this.Command.RemoveDatabases)
					{
						this.Infrastructure.LoadingService.Reload(this.Command.UserConfig, ex: null)
							.Subscribe(observer);
					}
					else
					{
						observer.OnNext(1d);
						observer.OnCompleted();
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
