namespace Quanotra.Banking.Api.Implementation.Commands
{
	using Quanotra.Banking.Api.Responses;
	using Quanotra.Banking.Api.Responses.Enumerations;
	using Quanotra.Banking.Base;
	using Quanotra.Banking.Storage.File;
	using System;
	using System.Linq;
	using System.Reactive.Linq;

	/// <summary>
	/// Run the DeleteApplicationDataCommand.
	/// </summary>
	internal class DeleteApplicationDataCommandRunner : CommandRunner<DeleteApplicationDataCommand>
	{
		public override IObservable<IApiResponse> RunAsync()
		{
			return Observable.Create<IApiResponse>(observer =>
			{
				try
				{
					var config = this.Command.UserConfig;
					var fileSystem = InterfaceProvider.Provide<IFileSystem>();

					// The stores are closed and the event store, model, views and recovery folders
					// emptied; the reload then opens the issuer again on an empty data set. Logs
					// and the issuer's lock (Share) stay.
					this.Infrastructure.GetProvider().Dispose();
					this.Infrastructure.GetViewsManager().Dispose();
					this.Infrastructure.GetEventStore().Dispose();

					foreach (var folder in new[] { "Events", "Model", "Views", "Recovery" }.Where(folder => fileSystem.FolderExists(config, folder)))
					{
						fileSystem.GetSubfolders(config, folder).ToList().ForEach(subfolder => fileSystem.DeleteFolder(config, fileSystem.CombinePath(folder, subfolder)));
						fileSystem.GetFiles(config, folder).ToList().ForEach(file => fileSystem.DeleteFile(config, fileSystem.CombinePath(folder, file)));
					}

					return this.Infrastructure.LoadingService
						.Reload(config, ex: null)
						.Select(value => CommandCompletion.ProgressionEvent(this.Command, value, OperationType.Loading))
						.Subscribe(observer);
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
