/*
 * Drives an external Synchro service over HTTP. Attach, Detach, Synchronize and Migrate each post
 * a JSON body carrying the mandate's ConfigId to an endpoint built from synchroUrl, then wait for
 * the reply synchronously. For mandates where IsGestionPE is true, Attach and Detach do nothing,
 * and Synchronize runs a local CresusPEProcessor on the config file's folder instead of calling
 * out. Every failure follows one rule. When throwException is set, a SynchroException is raised.
 * Otherwise a warning is dispatched on the context, two lines are logged, and the method returns
 * normally.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Quanotra.Amandine.Mandate.Editor;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Network;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using Quanotra.Synchro.ExchangeFile;
using Quanotra.Synchro.EntriesAccountFile;
using Obretec.Synchro.Model;
using Quanotra.Synchro.Processor.PE;
using Quanotra.Synchro.Utility.IO.Platform.Win32;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
	internal class SynchroHelper
	{
		private SynchroHelper()
		{

		}

		/// <summary>
		/// filePath is sent as a one-element files list. Only HTTP 200 counts as success, so any
		/// other status, including other 2xx codes, takes the failure path.
		/// </summary>
		public void Attach(ProcessingContext context, string synchroUrl, IAmandineMandateInfo mandate, string filePath, bool throwException = false)
		{
			if(MandateHelper.Instance.IsGestionPE(mandate))
			{
				return;
			}

			var networkClient = InterfaceProvider.Provide<INetworkClient>();
			var configId = mandate.ConfigId;

			var phone = synchroUrl.Replace("http://", "").TrimEnd('/');
			var synchroUri = $"http://{phone}/SYNC_ATTACH";

			var attachRequest = new
			{
				id = configId,
				files = new List<string>
				{
					filePath
				}
			};

			// Item1 is the status code and Item2 the response body; both are written into the
			// failure message.
			var result = networkClient.SendJsonAsync(synchroUri, attachRequest, context.Token, 5_000).RunSync();

			if (result.Item1 != System.Net.HttpStatusCode.OK)
			{
				var message = $"Synchro is either unavailable or an unknown error has occurred. Url: {synchroUri}, status code: {result.Item1}, error body: {result.Item2}";

				if (throwException)
				{
					throw new SynchroException(message, SynchroException.Errors.Unavailable);
				}

				// In warning mode the caller carries on as after a successful attach; only the
				// dispatched warning and the log show the failure.
				context.DispatchWarning(WarningCode.SynchroUnavailable, message);
				InterfaceProvider.Provide<ILogger>().WriteLine(context.Config, "Error attaching file {0}", filePath);
				InterfaceProvider.Provide<ILogger>().WriteLine(context.Config, message);

				return;
			}
		}

		/// <summary>
		/// Identifies the file by processor type, the config file's directory and fileName. Despite
		/// its plural key, files holds a single string.
		/// </summary>
		public void Detach(ProcessingContext context, string synchroUrl, IAmandineMandateInfo mandate, string processorType, string fileName, bool throwException = false)
		{
			if(MandateHelper.Instance.IsGestionPE(mandate))
			{
				return;
			}
			var fileSystem = InterfaceProvider.Provide<IFileSystem>();
			var networkClient = InterfaceProvider.Provide<INetworkClient>();
			var configId = mandate.ConfigId;

			var phone = synchroUrl.Replace("http://", "").TrimEnd('/');
			var synchroUri = $"http://{phone}/SYNC_DETACH";

			var attachRequest = new
			{
				id = configId,
				file = new
				{
					processor = processorType,
					folder = fileSystem.GetDirectoryName(context.Config.FilePath),
					files = fileName
				}
			};

			var result = networkClient.SendJsonAsync(synchroUri, attachRequest, context.Token, 5_000).RunSync();

			if (result.Item1 != System.Net.HttpStatusCode.OK)
			{
				var message = $"Synchro is either unavailable or an unknown error has occurred. Url: {synchroUri}, status code: {result.Item1}, error body: {result.Item2}";

				if (throwException)
				{
					throw new SynchroException(message, SynchroException.Errors.Unavailable);
				}

				context.DispatchWarning(WarningCode.SynchroUnavailable, message);
				InterfaceProvider.Provide<ILogger>().WriteLine(context.Config, "Error detaching file {0}", fileName);
				InterfaceProvider.Provide<ILogger>().WriteLine(context.Config, message);

				return;
			}
		}

		/// <summary>
		/// For PE mandates synchroUrl is never used. For other mandates a blank URL is reported
		/// before any request is sent.
		/// </summary>
		public void Synchronize(ProcessingContext context, string synchroUrl, IAmandineMandateInfo mandate, bool throwException = false)
		{
			var fileSystem = InterfaceProvider.Provide<IFileSystem>();
			var networkClient = InterfaceProvider.Provide<INetworkClient>();

			if (MandateHelper.Instance.IsGestionPE(mandate) == true)
			{
				// Any exception from the PE processor, including a failure to read the machine id,
				// becomes either a SynchroUnknownError warning or an UnknownError
				// SynchroException.
				try
				{
					// One concrete FileSystem instance is shared by the machine reader, both file
					// APIs and the processor. The injected fileSystem only supplies the folder
					// name.
					var s = new FileSystem();
					var machineId = new MachineReader(s).GetMachineId().RunSync();
					var exchangeFile = new ExchangeFile_API(s);
					var entriesFille = new EntriesAccountFile_API(s);

					new CresusPEProcessor(fileSystem.GetDirectoryName(context.Config.FilePath), machineId, s, exchangeFile, entriesFille).Synchro().RunSync();
				}
				catch (Exception e)
				{
					// Only e.Message is carried forward, in both the warning and the thrown
					// SynchroException.
					var message = $"CresusPEProcessor encountered an unknown error during synchronization: {e.Message}";

					if (!throwException)
					{
						context.DispatchWarning(WarningCode.SynchroUnknownError, message);
						InterfaceProvider.Provide<ILogger>().WriteLine(context.Config, "Error synchronizing mandate");
						InterfaceProvider.Provide<ILogger>().WriteLine(context.Config, message);
					}	
					else
					{
						throw new SynchroException(message, SynchroException.Errors.UnknownError);
					}
				}
			}
			else
			{
				var dbPath = fileSystem.GetDirectoryName(context.Config.FilePath);
				// The database sent to Synchro sits beside the config file with a .crb extension.
				// For example, a config at C:\data\acme.cfg gives dbName acme.crb, combined with
				// C:\data.
				var dbName = fileSystem.GetFileNameWithoutExtension(context.Config.FilePath) + ".crb";
				var dbPathWithName = fileSystem.CombinePath(dbPath, dbName);
				// Blank means null, empty or whitespace only. The database path above is computed
				// even in that case.
				if (string.IsNullOrWhiteSpace(synchroUrl))
				{
					if (!throwException)
					{

						context.DispatchWarning(WarningCode.SynchroUnavailable, "No Synchro url has been provided");
						InterfaceProvider.Provide<ILogger>().WriteLine(context.Config, "Error synchronizing mandate");
						InterfaceProvider.Provide<ILogger>().WriteLine(context.Config, "No Synchro url has been provided");
						return;
					}
					else
					{
						throw new SynchroException("No Synchro url has been provided", SynchroException.Errors.Unavailable);

					}
				}
				var phone = synchroUrl.Replace("http://", "").TrimEnd('/');
				// Only the mandate id and the database path are sent; no file list is involved
				// here.
				var synchroUri = $"http://{phone}/SYNC_SYNC_MANDATE";

				var attachRequest = new
				{
					id = mandate.ConfigId,
					database = new
					{
						path = dbPathWithName
					}
				};

				var result = networkClient.SendJsonAsync(synchroUri, attachRequest, context.Token, 5_000).RunSync();

				if (result.Item1 != System.Net.HttpStatusCode.OK)
				{
					var message = $"Synchro is either unavailable or an unknown error has occurred. Url: {synchroUri}, status code: {result.Item1}, error body: {result.Item2}";

					if (!throwException)
					{
						context.DispatchWarning(WarningCode.SynchroUnavailable, message);
						InterfaceProvider.Provide<ILogger>().WriteLine(context.Config, "Error synchronizing mandate");
						InterfaceProvider.Provide<ILogger>().WriteLine(context.Config, message);
						return;
					}
					else
					{
						throw new SynchroException(message, SynchroException.Errors.Unavailable);

					}
				}
			}


		}

		/// <summary>
		/// Unlike Attach, Detach and Synchronize, this method makes no IsGestionPE check, so PE
		/// mandates go through the HTTP endpoint too. The body carries both paths exactly as given.
		/// </summary>
		public void Migrate(ProcessingContext context, string synchroUrl, IAmandineMandateInfo mandate, string oldFilePath, string newFilePath, bool throwException = false)
		{
			var networkClient = InterfaceProvider.Provide<INetworkClient>();

			if (string.IsNullOrWhiteSpace(synchroUrl))
			{
				if (!throwException)
				{
					context.DispatchWarning(WarningCode.SynchroUnavailable, "No Synchro url has been provided");
					InterfaceProvider.Provide<ILogger>().WriteLine(context.Config, "Error migrating file {0} to {1}", oldFilePath, newFilePath);
					InterfaceProvider.Provide<ILogger>().WriteLine(context.Config, "No Synchro url has been provided");
					return;
				}
				else
				{
					throw new SynchroException("No Synchro url has been provided", SynchroException.Errors.Unavailable);

				}
			}
			var phone = synchroUrl.Replace("http://", "").TrimEnd('/');
			var synchroUri = $"http://{phone}/SYNC_MIGRATE";

			var attachRequest = new
			{
				id = mandate.ConfigId,
				oldPath = oldFilePath,
				newPath = newFilePath
			};

			var result = networkClient.SendJsonAsync(synchroUri, attachRequest, context.Token, 5_000).RunSync();

			if (result.Item1 != System.Net.HttpStatusCode.OK)
			{
				var message = $"Synchro is either unavailable or an unknown error has occurred. Url: {synchroUri}, status code: {result.Item1}, error body: {result.Item2}";

				if (!throwException)
				{
					context.DispatchWarning(WarningCode.SynchroUnavailable, message);
					InterfaceProvider.Provide<ILogger>().WriteLine(context.Config, "Error migrating file {0} to {1}", oldFilePath, newFilePath);
					InterfaceProvider.Provide<ILogger>().WriteLine(context.Config, message);
					return;
				}
				else
				{
					throw new SynchroException(message, SynchroException.Errors.Unavailable);

				}
			}
		}

		#region Singleton Pattern

		/// <summary>
		/// Created on first access and reused afterwards.
		/// </summary>
		public static SynchroHelper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new SynchroHelper();
				}

				return instance;
			}
		}

		#endregion

		private static SynchroHelper instance;
	}
}
