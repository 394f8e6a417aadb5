/*
 * Downloads CLX transmission packets for one contract's requested services and feeds the supported
 * files through four processors. Synchronize first resolves the contract, the CLX server of its
 * bank and the stored access. DownloadPacketsFromServices then calls the transmitter once per
 * service, passing the session returned by each call into the next one. It also turns unauthorized
 * refusals into collected ClxExceptions. Afterwards the access is saved back, each packet is
 * wrapped as a DownloadedFile, and the merged processing result is returned with the newest
 * session and the collected exceptions.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Exceptions;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Network;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Clx;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Clx;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using Quanotra.Banking.Transmission.Clx;
using Quanotra.Banking.Transmission.Communication;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Banking.Transmission.Login;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
	internal class ClxSynchronizer
	{
		private ClxSynchronizer()
		{

		}

		/// <summary>
		/// Returns the synchronization result with the non-fatal errors. onProgression may be null,
		/// and it receives values from 0 to 1 only when packets were downloaded, because only the
		/// processors report progress.
		/// </summary>
		public Tuple<SynchronizationResult, IEnumerable<BankingException>> Synchronize(ProcessingContext context, ILoginSession session, ContractSynchronizationWrapper wrapper, bool downloadArchived, Action<double> onProgression)
		{
			var transmissionContractEngine = context.Provider.Get<ITransmissionContractEngine>();
			var clxEngine = context.Provider.Get<IClxEngine>();
			var bankEngine = context.Provider.Get<IBankEngine>();

			var exceptions = new List<BankingException>();

			var contract = transmissionContractEngine.GetContract(context.Config, wrapper.ContractId);
			var bank = bankEngine.GetBank(context.Config, contract.BankId);
			var clxServer = ClxHelper.Instance.ExtractClxServer(bank, (contract as IClxContract).Platform);

			// When the contract's platform has no CLX server, nothing is downloaded or saved, and
			// the empty result carries no session.
			if (clxServer == null)
			{
				return new Tuple<SynchronizationResult, IEnumerable<BankingException>>(SynchronizationResult.Empty, exceptions);
			}

			var access = clxEngine.GetAccess(context.Config, (contract as IClxContract).AccessId);
			var softwareVersion = InterfaceProvider.Provide<IServiceFactory>().GetApiVersion(3);

			(var updatedSession, var packets) = DownloadPacketsFromServices(context, session, (contract as IClxContract).ContractNumber, wrapper.Services, exceptions, access, downloadArchived, clxServer.ClientId, clxServer.PublicClientSecret, softwareVersion, onProgression);

			// Saves the same access object that was passed to every download call. This runs even
			// when every service was refused.
			clxEngine.UpdateAccess(context.Config, access);

			// Every packet is kept here, including unsupported formats, so the result reports all
			// downloads while only allFiles reaches the processors.
			var downloadedFiles = packets
					.Select(packet => new DownloadedFile(packet, wrapper.ContractId, null))
					.ToList();


			// Keeps supported files only, deduplicated by FileName through DistinctifyBy, so a
			// file returned by two services is processed once.
			var allFiles = downloadedFiles
				.Where(dFile => dFile.FormatSupported)
				.Select((dFile) => dFile.Packet.File as IFile)
				.DistinctifyBy((file) => file.FileName)
				.ToList();


			if (packets.Any())
			{
				// The four processors run in argument order, and each maps its own 0..1 progress
				// onto one quarter. For example, the statements processor at 0.5 reports 0.75 +
				// 0.5 * 0.25 = 0.875.
				return new Tuple<SynchronizationResult, IEnumerable<BankingException>>(new SynchronizationResult(downloadedFiles, ProcessingResult.Merge(
					BvrsProcessor.Instance.Process(context, allFiles, (value) => onProgression?.Invoke(value * 0.25), false, false),
					StatusReportsProcessor.Instance.Process(context, allFiles, (value) => onProgression?.Invoke(0.25 + value * 0.25), false),
					NotificationsProcessor.Instance.Process(context, allFiles, (value) => onProgression?.Invoke(0.5 + value * 0.25), false),
					StatementsProcessor.Instance.Process(context, allFiles, (value) => onProgression?.Invoke(0.75 + value * 0.25), false)
				), updatedSession), exceptions);
			}
			else
			{
				// Nothing to process, but a renewed session is still handed back.
				return new Tuple<SynchronizationResult, IEnumerable<BankingException>>(new SynchronizationResult(downloadedFiles, ProcessingResult.Empty, updatedSession), exceptions);
			}
		}

		/// <summary>
		/// Returns the last session obtained, or null when no service call succeeded, together with
		/// all non-null packets. Only UnauthorizedOperationException is caught, so any other
		/// failure ends the loop and propagates to Synchronize.
		/// </summary>
		private Tuple<ILoginSession, IEnumerable<ITransmissionPacket>> DownloadPacketsFromServices(ProcessingContext context, ILoginSession session, string contractNumber, IEnumerable<ServiceType> services, List<BankingException> exceptions, IClxAccess access, bool downloadArchived, string clientId, string publicClientSecret, string softwareVersion, Action<double> onProgression)
		{
			var transmitter = InterfaceProvider.Provide<IClxTransmitter>();
			var packets = new List<ITransmissionPacket>();
			ILoginSession currentSession = session;
			var sessionUpdated = false;

			// Notifications are never downloaded on their own, so the DownloadNotifications case in the
			// switch below is never reached from this loop.
			foreach (var service in services.Where(service => service != ServiceType.DownloadNotifications).ToList())
			{
				try
				{
					// RunSync blocks until the transmitter finishes. Each call gets the session
					// from the previous service, so session renewals carry forward.
					var sessionAndPackets = transmitter.DownloadAllFiles(context.Config, currentSession, contractNumber, service, downloadArchived, clientId, publicClientSecret, access, softwareVersion).RunSync().ToList();

					// The last tuple holds the most recent session, and tuples whose packet is
					// null still count for it.
					currentSession = sessionAndPackets.Last().Item2;
					sessionUpdated = true;
					packets.AddRange(sessionAndPackets.Where(tuple => tuple.Item1 != null).Select(tuple => tuple.Item1).ToList());
				}
				catch (UnauthorizedOperationException x)
				{
					// A refused service is recorded and the loop moves on. A refusal for a service
					// without a case here becomes an ArgumentException that stops the whole
					// download.
					switch (service)
					{
						case ServiceType.DownloadBvrs:
							exceptions.Add(new ClxException("Unauthorized bvrs download", ClxException.Errors.UnauthorizedBvrsDownload, x));
							break;
						case ServiceType.DownloadNotifications:
							exceptions.Add(new ClxException("Unauthorized notifications download", ClxException.Errors.UnauthorizedNotificationsDownload, x));
							break;
						case ServiceType.DownloadStatements:
							exceptions.Add(new ClxException("Unauthorized statements download", ClxException.Errors.UnauthorizedStatementsDownload, x));
							break;
						case ServiceType.DownloadEDocuments:
							exceptions.Add(new ClxException("Unauthorized e-documents download", ClxException.Errors.UnauthorizedEDocumentsDownload, x));
							break;
						case ServiceType.DownloadStatusReports:
							exceptions.Add(new ClxException("Unauthorized status reports download", ClxException.Errors.UnauthorizedStatusReportsDownload, x));
							break;
						default:
							throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The service {0} is not supported", service));
					}
				}
			}

			return new Tuple<ILoginSession, IEnumerable<ITransmissionPacket>>(sessionUpdated ? currentSession : null, packets);
		}

		#region Singleton Pattern

		/// <summary>
		/// Created on first access and reused afterwards.
		/// </summary>
		public static ClxSynchronizer Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ClxSynchronizer();
				}

				return instance;
			}
		}

		#endregion

		private static ClxSynchronizer instance;
	}
}
