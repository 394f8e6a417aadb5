/*
 * Downloads PostFinance files for each service requested by a contract's synchronization wrapper
 * and feeds them to the matching processor. Synchronize runs one SynchronizeService call per
 * service, scales each service's progress into the slice the wrapper assigns to it, and merges the
 * collected per-service results into one SynchronizationResult. The single instance is created
 * lazily on first access to Instance.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Transmission.PostFinance;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
	internal class PostFinanceSynchronizer
	{
		/// <summary>
		/// Private so that instances come only from Instance.
		/// </summary>
		private PostFinanceSynchronizer()
		{
		}

		public static PostFinanceSynchronizer Instance
		{
			get
			{
				if (PostFinanceSynchronizer.instance == null)
				{
					PostFinanceSynchronizer.instance = new PostFinanceSynchronizer();
				}
				return PostFinanceSynchronizer.instance;
			}
		}

		public SynchronizationResult Synchronize(ProcessingContext context, ILoginSession session, ContractSynchronizationWrapper wrapper, Action<double> onProgression, CancellationToken token)
		{
			var results = new List<SynchronizationResult>();

			wrapper.Services.Progress((service, offset, range) =>
			{
				// Maps a service's own progress into its slice of the total: with offset 0.5 and
				// range 0.25, a reported 0.4 becomes 0.6. A null onProgression callback is
				// allowed.
				var synchronizationResult = this.SynchronizeService(context, session, service, value => onProgression?.Invoke(offset + value * range), token);

				results.Add(synchronizationResult);
			});
			
			return SynchronizationResult.Merge(results.ToArray());
		}

		private SynchronizationResult SynchronizeService(ProcessingContext context, ILoginSession session, ServiceType service, Action<double> onProgression, CancellationToken token)
		{
			var transmitter = InterfaceProvider.Provide<IPostFinanceTransmitter> ();

			IEnumerable<Transmission.Communication.ITransmissionPacket> downloadPackets = null;

			switch (service)
			{
				case ServiceType.DownloadBvrs:
					downloadPackets = transmitter.DownloadFiles(context.Config, session, FileType.CustomerBvr).ToEnumerable();
					// The result pairs the list of downloaded files with what the processor
					// returns for those same files, and the processor gets the scaled progress
					// callback.
					return new SynchronizationResult(downloadPackets.Select(packet => packet.File).ToList(), BvrsProcessor.Instance.Process(context, downloadPackets.Select(packet => packet.File), onProgression));

				case ServiceType.DownloadNotifications:
					downloadPackets = transmitter.DownloadFiles(context.Config, session, FileType.CustomerDirectDebit).ToEnumerable();
					return new SynchronizationResult(downloadPackets.Select(packet => packet.File).ToList(), NotificationsProcessor.Instance.Process(context, downloadPackets.Select(packet => packet.File), onProgression));

				case ServiceType.DownloadStatements:
					downloadPackets = transmitter.DownloadFiles(context.Config, session, FileType.CustomerStat).ToEnumerable();
					return new SynchronizationResult(downloadPackets.Select(packet => packet.File).ToList(), StatementsProcessor.Instance.Process(context, downloadPackets.Select(packet => packet.File), onProgression));

				case ServiceType.DownloadStatusReports:
					downloadPackets = transmitter.DownloadFiles(context.Config, session, FileType.CustomerDirectDebit).ToEnumerable();
					return new SynchronizationResult(downloadPackets.Select(packet => packet.File).ToList(), StatusReportsProcessor.Instance.Process(context, downloadPackets.Select(packet => packet.File), onProgression));

				default:
					// Any ServiceType outside these four cases makes synchronization fail with an
					// ArgumentException naming the service.
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The service {0} is not supported", service));
			}
		}
		
		private static PostFinanceSynchronizer instance;
	}
}
