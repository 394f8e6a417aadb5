/*
 * Downloads a contract's PostFinance e-finance files and runs them through four processors. Each
 * service in the wrapper is mapped to a file type and downloaded synchronously. Every packet is
 * wrapped as a DownloadedFile for the result. Only supported formats, deduplicated by file name,
 * go to the BVR, status report, notification and statement processors. Each processor reports
 * progress into its own quarter of the overall 0 to 1 range.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Exceptions;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Communication;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Transmission.PostFinance;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PostFinanceFileType = Quanotra.Banking.Transmission.PostFinance.FileType;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal class EFinanceSynchronizer
    {
        private static EFinanceSynchronizer instance;

        private EFinanceSynchronizer()
        {
        }

        public Tuple<SynchronizationResult, IEnumerable<BankingException>> Synchronize(ProcessingContext context, ILoginSession session, ContractSynchronizationWrapper wrapper, bool downloadArchived, Action<double> onProgression)
        {
            // The transmitter is resolved once per call and reused for every service's download.
            var transmitter = InterfaceProvider.Provide<IEFinanceTransmitter>();

            var exceptions = new List<BankingException>();

            // Each service triggers its own download, so UploadPaymentOrders and DownloadStatusReports, which both
            // map to StatusReport, download it twice; the file name deduplication below keeps one copy
            // for processing.
            var packets = wrapper.Services.SelectMany(service =>
            {
                var fileTypes = GetFileTypeFromService(service);

                // RunSync blocks until the download finishes. ToList materializes each service's
                // packets so that later enumeration does not trigger the download again.
                return transmitter.DownloadFiles(context.Config, session, fileTypes, downloadArchived).RunSync().ToList();
            }).ToList();

            // Every packet is kept here, including unsupported formats, so the result reports all
            // downloads and not only the processed ones.
            var finalDownloadedFiles = packets.Select(packet =>
            {
                return new DownloadedFile(packet, wrapper.ContractId);
            }).ToList();

            var files = finalDownloadedFiles.Where(dFile => dFile.FormatSupported)
                                            .Select(dFile => dFile.Packet.File)
                                            .DistinctifyBy(file => file.FileName)
                                            .ToList();

            // The processors run whenever anything was downloaded, even if no file has a supported
            // format, in which case they receive an empty list.
            if (packets.Any())
            {
                // Each processor's 0 to 1 progress is scaled into its quarter: a value of 0.5 from
                // NotificationsProcessor becomes 0.5 + 0.5 * 0.25 = 0.625. When onProgression is
                // null, progress is dropped.
                return new Tuple<SynchronizationResult, IEnumerable<BankingException>>(new SynchronizationResult(finalDownloadedFiles, ProcessingResult.Merge(
                                        BvrsProcessor.Instance.Process(context, files, value => onProgression?.Invoke(value * 0.25)),
                                        StatusReportsProcessor.Instance.Process(context, files, value => onProgression?.Invoke(0.25 + value * 0.25)),
                                        NotificationsProcessor.Instance.Process(context, files, value => onProgression?.Invoke(0.5 + value * 0.25)),
                                        StatementsProcessor.Instance.Process(context, files, value => onProgression?.Invoke(0.75 + value * 0.25))
                                    )), exceptions);
            }

            return new Tuple<SynchronizationResult, IEnumerable<BankingException>>(SynchronizationResult.Empty, exceptions);
        }

        /// <summary>
        /// An unmapped service throws ArgumentException inside the SelectMany, which propagates out
        /// of Synchronize and ends the whole synchronization.
        /// </summary>
        private PostFinanceFileType GetFileTypeFromService(ServiceType service)
        {
            switch (service)
            {
                case ServiceType.UploadPaymentOrders: // aka - Payment ack
                    return PostFinanceFileType.StatusReport;

                case ServiceType.DownloadNotifications:
                    return PostFinanceFileType.Notification;

                case ServiceType.DownloadBvrs:
                    return PostFinanceFileType.Bvr;

                case ServiceType.DownloadStatusReports:
                    return PostFinanceFileType.StatusReport;

                case ServiceType.DownloadStatements:
                    return PostFinanceFileType.Statement;

                default:
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The service {0} is not supported", service));
            }
        }

        #region Instrumentation

        /// <summary>
        /// Lazily creates the single instance on first access; the private constructor leaves this
        /// as the only way to obtain one.
        /// </summary>
        public static EFinanceSynchronizer Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EFinanceSynchronizer();
                }

                return instance;
            }
        }

        #endregion
    }
}
