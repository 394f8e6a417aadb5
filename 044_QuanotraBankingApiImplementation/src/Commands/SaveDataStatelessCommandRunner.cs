/*
 * Builds a backup archive by copying store files into a temporary folder and zipping it, without
 * using the backup service. The save runs only when the store's version file matches
 * SupportedStoreVersion. It writes that version, copies model-version, the event store and, when
 * requested, certificates and logs, then zips to a .tmp file that replaces the archive. Retryable
 * failures restart the whole save after growing delays, and progress values become Save
 * progression responses.
 */
namespace Quanotra.Banking.Api.Implementation.Commands
{
	using Quanotra.Banking.Api.Implementation.Commands.Helpers;
	using Quanotra.Banking.Api.Responses;
	using Quanotra.Banking.Api.Responses.Enumerations;
	using Quanotra.Banking.Base;
	using Quanotra.Banking.Base.Utils.Archive;
	using Quanotra.Banking.Base.Extensions;
	using Quanotra.Banking.Infrastructure;
	using Quanotra.Banking.Infrastructure.Exceptions;
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Reactive.Linq;

	using static Quanotra.Banking.Base.Extensions.NullableExtensions;

	/// <summary>
	/// Run the SaveDataStatelessCommand.
	/// </summary>
	internal class SaveDataStatelessCommandRunner : CommandRunner<SaveDataStatelessCommand>
	{
		/// <summary>
		/// The store must report exactly this version or the save fails. The same value is written
		/// into the archive's version file and is assumed when the store's version cannot be read.
		/// </summary>
		private static int SupportedStoreVersion = 4;
		/// <summary>
		/// Cap on the retry delay counter: with delays of 2, 6, 14 and 30 seconds, a save gets at
		/// most four retries.
		/// </summary>
		private static int MaxRetryTimeout = 20;

		public override IObservable<IApiResponse> RunAsync()
		{
			return Observable.Create<IApiResponse>(observer =>
			{
				try
				{
					var context = this.NewProcessingContext();
					var fileSystem = InterfaceProvider.Provide<Quanotra.Banking.Storage.File.IFileSystem>();
					var archivePath = !string.IsNullOrWhiteSpace(this.Command.ArchivePath)
									? this.Command.ArchivePath
									: fileSystem.CombinePath(context.Config.DataPath, context.Config.Issuer + ".bk1");

					var saveContent = InterfaceProvider.Provide<Quanotra.Banking.Model.Save.Factories.ISaveContentFactory>().CreateDefault();
                    if (!this.Command.ExcludeEbicsCertificates.ToValue())
                    {
                        saveContent.WithKind(Quanotra.Banking.Model.Save.SaveContentKind.EbicsCertificates);
                    }

					var operations = new List<IObservable<double>>()
						{
							this.SaveDataStatelessWithRetries(context, archivePath, saveContent)
						};

					return
						operations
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

		/// <summary>
		/// retryTimeout is both the delay in seconds before this attempt and the retry counter.
		/// originalRetryException keeps the first failure that was retried, so the final error
		/// reports it.
		/// </summary>
		private IObservable<double> SaveDataStatelessWithRetries(ProcessingContext context, string archivePath, Quanotra.Banking.Model.Save.ISaveContent saveContent, int retryTimeout = 0, Exception originalRetryException = null)
		{
			return Observable.Create<double>(observer =>
			{
				try
				{
					return
						this.SaveDataStateless(context, archivePath, saveContent, retryTimeout)
							.Catch<double, Exception>(ex =>
							{
								// Trace from 0: the delays are 2, 6, 14 and then 30 seconds, each
								// computed as (previous + 1) * 2. After the 30 s attempt, 30 is
								// not below 20, so the next failure ends retrying.
								if (this.ShouldRetryCommand(ex) && retryTimeout < MaxRetryTimeout)
								{
									var delay = ((retryTimeout + 1) * 2);

									return
										Observable.Return(delay * 100 / (double)MaxRetryTimeout).Concat(
											this.SaveDataStatelessWithRetries(context, archivePath, saveContent, delay, originalRetryException ?? ex));
								}
								else if (ex is System.Threading.Tasks.TaskCanceledException || retryTimeout >= MaxRetryTimeout)
								{
									return Observable.Throw<double>(originalRetryException ?? ex);
								}
								else
								{
									return Observable.Throw<double>(ex);
								}
							})
							.Subscribe(observer);
				}
				catch (Exception ex)
				{
					observer.OnError(ex);
				}

				return System.Reactive.Disposables.Disposable.Empty;
			});
		}

		private IObservable<double> SaveDataStateless(ProcessingContext context, string archivePath, Quanotra.Banking.Model.Save.ISaveContent saveContent, int delay)
		{
			return Observable.Create<double>(observer =>
			{
				try
				{
					var archiver = InterfaceProvider.Provide<IArchiverFactory>().Create(ArchiveFormats.Zip);
					var fileSystem = InterfaceProvider.Provide<Quanotra.Banking.Storage.File.IFileSystem>();
					var fileReader = InterfaceProvider.Provide<Quanotra.Banking.Storage.File.IFileReader>();
					var fileWriter = InterfaceProvider.Provide<Quanotra.Banking.Storage.File.IFileWriter>();
					var tempFolder = fileSystem.GetTemporaryFolder(null);

					// Only an exact match proceeds: a newer store fails as unsupported and an
					// older one fails as old.
					var storeVersion = this.GetCurrentStoreVersion(context);
					if (storeVersion > SupportedStoreVersion)
					{
						var message = string.Format(CultureInfo.InvariantCulture, "Store version ({0}) is newer than supported version ({1})", storeVersion, SupportedStoreVersion);
						throw new VersionException(message, VersionException.Errors.UnsupportedStoreVersion);
					}
					else if (storeVersion < SupportedStoreVersion)
					{
						var message = string.Format(CultureInfo.InvariantCulture, "Store version ({0}) is older than supported version ({1})", storeVersion, SupportedStoreVersion);
						throw new VersionException(message, VersionException.Errors.OldStoreVersion);
					}

					//// Put a file with the current backup version inside the zip
					fileWriter.Write(context.Config, fileSystem.CombinePath(tempFolder, "version"), SupportedStoreVersion.ToString(CultureInfo.InvariantCulture));

					// model-version is optional and is copied only when present.
					if (fileSystem.FileExists(context.Config, "model-version"))
					{
						fileSystem.CopyFile(context.Config, "model-version", fileSystem.CombinePath(tempFolder, "model-version"));
					}

					observer.OnNext(0.05);

					//// Save events database
					var eventStoreFile = fileSystem.CombinePath("Events", "EventStore.db");
					var tempEventStoreFile = fileSystem.CombinePath(tempFolder, "Events_EventStore.db");

					fileSystem.CopyFile(context.Config, eventStoreFile, tempEventStoreFile);

					observer.OnNext(0.3);

					//// Save certificate database
					if (saveContent.Content.Contains(Quanotra.Banking.Model.Save.SaveContentKind.EbicsCertificates))
					{
						var modelFile = fileSystem.CombinePath("Model", "Certificates", "Database.db");
						var tempModelFile = fileSystem.CombinePath(tempFolder, "Model_Certificates_Database.db");

						// A missing certificate database is skipped without error, even when
						// certificates are requested.
						if (fileSystem.FileExists(context.Config, modelFile))
						{
							fileSystem.CopyFile(context.Config, modelFile, tempModelFile);
						}
					}

					observer.OnNext(0.4);

					// Log copying reports through AggregateProgressions, called with 0.4 and 0.8,
					// between the 0.4 sent before it and the 0.9 sent after zipping.
					return
						new List<IObservable<double>>()
							{
								this.SaveLogs(context, tempFolder, saveContent)
							}
							.AggregateProgressions(0.4, 0.8)
							.Subscribe(
						value =>
						{
							observer.OnNext(value);
						},
						ex =>
						{
							observer.OnError(ex);
						},
						() =>
						{
							try
							{
								var tempArchiveFile = archivePath + ".tmp";
								// The archiver receives the path resolved by GetRealPath, while
								// the other file-system calls take the config and a store path.
								archiver.Archive(tempFolder, fileSystem.GetRealPath(context.Config, tempArchiveFile));
								observer.OnNext(0.9);

								// Any existing archive is removed only once the new one is zipped,
								// so a failed save keeps the previous archive.
								if (fileSystem.FileExists(context.Config, archivePath))
								{
									fileSystem.DeleteFile(context.Config, archivePath);
								}

								fileSystem.MoveFile(context.Config, tempArchiveFile, archivePath);
								observer.OnNext(0.95);

								//// I'm not able to understand why this could fail...
								//// so the zip file is still created... So I allow this failure
								try
								{
									if (fileSystem.FolderExists(context.Config, tempFolder))
									{
										fileSystem.DeleteFolder(context.Config, tempFolder);
									}
								}
								catch (Exception ex)
								{
									context.Logger.WriteLine(context.Config, "Error deleting temporary folder during save");
									context.Logger.WriteLine(context.Config, ex);
								}

								observer.OnNext(1);
								observer.OnCompleted();
							}
							catch (Exception ex)
							{
								// A failure while zipping, replacing or moving is wrapped, keeping
								// the original as its inner exception.
								observer.OnError(new Exception("Could not create save", ex));
							}
						});
				}
				catch (Exception ex)
				{
					observer.OnError(ex);
				}

				return System.Reactive.Disposables.Disposable.Empty;
			})
			.DelayWithCancellation(delay == 0 ? TimeSpan.Zero : TimeSpan.FromSeconds(delay), context.Token);
		}

		private IObservable<double> SaveLogs(ProcessingContext context, string tempFolder, Quanotra.Banking.Model.Save.ISaveContent saveContent)
		{
			return Observable.Create<double>(observer =>
			{
				try
				{
					// Copies each file that GetFiles returns for Log, with the recursive flag
					// true, into the temporary root with a Log_ prefix, reporting progress through
					// Progress. Without Logs, a single 1 marks the step as finished.
					if (saveContent.Content.Contains(Quanotra.Banking.Model.Save.SaveContentKind.Logs))
					{
						var fileSystem = InterfaceProvider.Provide<Quanotra.Banking.Storage.File.IFileSystem>();

						fileSystem
							.GetFiles(context.Config, "Log", true)
							.Progress(
								value => observer.OnNext(value),
								fileName =>
								{
									var logFile = fileSystem.CombinePath("Log", fileName);
									var tempLogFile = fileSystem.CombinePath(tempFolder, "Log_" + fileName);

									fileSystem.CopyFile(context.Config, logFile, tempLogFile);
								});
					}
					else
					{
						observer.OnNext(1);
					}

					observer.OnCompleted();
				}
				catch (Exception ex)
				{
					observer.OnError(ex);
				}

				return System.Reactive.Disposables.Disposable.Empty;
			});
		}

		private int GetCurrentStoreVersion(ProcessingContext context)
		{
			try
			{
				var fileReader = InterfaceProvider.Provide<Quanotra.Banking.Storage.File.IFileReader>();
				// Any failure reading or parsing the version file yields SupportedStoreVersion, so
				// a store without a readable version is saved as the current version.
				return int.Parse(fileReader.Read(context.Config, "version"), CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return SupportedStoreVersion;
			}
		}

		private bool ShouldRetryCommand(Exception ex)
		{
			// Data not found, Dropbox detected on the data path and data already in use are
			// retried; access denied and every other error are not.
			if (ex.IsDataNotFound())
			{
				return true;
			}

			if (ex.IsDropboxDetected(this.Command.UserConfig?.DataPath))
			{
				return true;
			}

			if (ex.IsDataAlreadyAccessed())
			{
				return true;
			}

			if (ex.IsDataAccessDenied())
			{
				return false;
			}

			return false;
		}
	}
}
