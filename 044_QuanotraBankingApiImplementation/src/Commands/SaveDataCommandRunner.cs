/*
 * Writes a backup archive of the user's data through the backup service and turns each progress
 * value into a Save progression response. Without an explicit path, the archive is the issuer name
 * plus ".bk1" in the data path. EBICS certificates are added to the default save content unless
 * the command excludes them.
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
	/// Run the SaveDataCommand.
	/// </summary>
	internal class SaveDataCommandRunner : CommandRunner<SaveDataCommand>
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

					var saveContent = InterfaceProvider.Provide<Quanotra.Banking.Model.Save.Factories.ISaveContentFactory>().CreateDefault();
                    if (!this.Command.ExcludeEbicsCertificates.ToValue())
                    {
                        saveContent.WithKind(Quanotra.Banking.Model.Save.SaveContentKind.EbicsCertificates);
                    }

					// Any exception thrown while building this pipeline is sent to the observer as
					// OnError by the catch below rather than escaping Subscribe.
					return
						new List<IObservable<double>>()
							{
								this.Infrastructure.BackupService.Save(this.Command.UserConfig, archivePath, saveContent)
							}
							.AggregateProgressions(0, 1)
						.Select(value =>
						{
							return CommandCompletion.ProgressionEvent(this.Command, value, OperationType.Save);
						}).Subscribe(observer);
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
