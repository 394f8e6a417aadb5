/*
 * Synchronizes an EBICS contract by resolving its bank and the EBICS server for the contract's
 * platform, then downloading and processing the server's files. Without a matching server, it
 * returns an empty result. If the server supports Archive_AllPaymentResults, one archive download
 * is made. Otherwise each service in the wrapper is mapped to order types that the server supports
 * and that have not yet been fetched, and each type is downloaded. Unauthorized errors for one
 * service become EbicsOperationException entries in the returned list, and the other services
 * still run. The downloaded files are filtered by format and deduplicated by file name, then
 * passed to four processors that share the progress range in quarters.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Exceptions;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Communication;
using Quanotra.Banking.Transmission.Ebics;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Banking.Transmission.Login;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static Quanotra.Banking.Transmission.Exceptions.EbicsOperationException;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal class EbicsSynchronizer
    {
        // Minimal first day that can be used in the "start date" of a request.
        private readonly DateTime StartDate = new DateTime(2019, 1, 1);

        private static EbicsSynchronizer instance;

        private EbicsSynchronizer()
        {
        }

        public Tuple<SynchronizationResult, IEnumerable<BankingException>> Synchronize(ProcessingContext context, ILoginSession session, ContractSynchronizationWrapper wrapper, bool ackFiles, Action<double> onProgression)
        {
            ITransmissionContractEngine contractEngine = context.Provider.Get<ITransmissionContractEngine>();
            IBankEngine bankEngine = context.Provider.Get<IBankEngine>();

            var exceptions = new List<BankingException>();
            // Shared across all services: DownloadPacketsFromService adds a code only after its
            // download succeeds. A later service mapping to the same code skips it, while a code
            // that failed stays eligible for a retry by another service.
            var alreadySentOrderTypeCodes = new List<string>();

            //  Find the contract associated to the wrapper
            ITransmissionContract contract = contractEngine.GetContract(context.Config, wrapper.ContractId);

            //  Find the bank associated to the contract
            IBank bank = bankEngine.GetBank(context.Config, contract.BankId);

            //  Find the corresponding EbicsServer (if found)
            IEbicsServer server = EbicsHelper.Instance.ExtractEbicsServer(bank, ((IEbicsContract)contract).Platform);

            //  Prevent the synchronization if the EbicsServer is null
            if (server == null)
            {
                return new Tuple<SynchronizationResult, IEnumerable<BankingException>>(SynchronizationResult.Empty, exceptions);
            }

            // Maps each order type to the code string that is sent to the server; the per-service
            // filter and the archive download both read codes from it.
            var supportedOrderTypes = server.GetAllSupportedOrderTypes();

            IEnumerable<ITransmissionPacket> packets;

            // When the server supports Archive_AllPaymentResults, a single Archive_AllPaymentResults download replaces the per-service
            // downloads and the services in the wrapper are ignored.
            if (!server.SupportedOrderTypes.ContainsKey(EbicsOrderType.Archive_AllPaymentResults))
            {
                packets = wrapper.Services.SelectMany(service =>
                {
                    // If a service maps to order types A and B and only A is supported, with A's
                    // code already fetched for an earlier service, the list is empty and no
                    // download happens for this service.
                    var orderTypeCodes = EbicsHelper.Instance.GetOrderTypesFromService(service).ToList()
                                                                .Where(orderType =>
                                                                {
                                                                    return supportedOrderTypes.ContainsKey(orderType);
                                                                })
                                                                .Select(orderType =>
                                                                {
                                                                    return new Tuple<EbicsOrderType, string>(orderType, supportedOrderTypes[orderType]);
                                                                })
                                                                .Where(orderTypeCode => !alreadySentOrderTypeCodes.Contains(orderTypeCode.Item2))
                                                                .ToList();

                    // Only UnauthorizedOperationException is turned into a recorded error; any
                    // other exception ends the synchronization.
                    try
                    {
                        return DownloadPacketsFromService(context, session, orderTypeCodes, ackFiles, alreadySentOrderTypeCodes, server.OrderTypeConfigurations, onProgression);
                    }
                    catch (UnauthorizedOperationException e)
                    {
                        // Service was not correctly signed. Ignore it and include error
                        var orderCodes = string.Join(", ", orderTypeCodes.Select(orderType => orderType.Item2));

                        // The error code is chosen per service so the returned exception says
                        // which operation lacked authorization. An unmapped service still throws
                        // ArgumentException.
                        switch (service)
                        {
                            case ServiceType.UploadPaymentOrders:
                                exceptions.Add(new EbicsOperationException(orderCodes, Errors.UnauthorizedPaymentsUpload, e));

                                break;

                            case ServiceType.DownloadNotifications:
                                exceptions.Add(new EbicsOperationException(orderCodes, Errors.UnauthorizedNotificationsDownload, e));

                                break;

                            case ServiceType.DownloadBvrs:
                                exceptions.Add(new EbicsOperationException(orderCodes, Errors.UnauthorizedBvrsDownload, e));

                                break;

                            case ServiceType.DownloadStatusReports:
                                exceptions.Add(new EbicsOperationException(orderCodes, Errors.UnauthorizedStatusReportsDownload, e));

                                break;

                            case ServiceType.DownloadStatements:
                                exceptions.Add(new EbicsOperationException(orderCodes, Errors.UnauthorizedStatementsDownload, e));

                                break;

                            default:
                                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The service {0} is not supported", service));
                        }

                        // An empty packet list for the failed service keeps the other services'
                        // downloads in the result.
                        return new List<ITransmissionPacket>();
                    }
                }).ToList();
            }
            else
            {
                // This call is not wrapped here, so its EbicsOperationException leaves Synchronize
                // instead of being added to the exceptions list.
                packets = DownloadPacketsFromSingleService(context, session, supportedOrderTypes, ackFiles);
            }

            var finalDownloadedFiles = packets.Select(packet =>
            {
                return new DownloadedFile(packet, wrapper.ContractId);
            }).ToList();

            var files = finalDownloadedFiles.Where(dFile => dFile.FormatSupported)
                                            .Select(dFile => dFile.Packet.File)
                                            .DistinctifyBy(file => file.FileName)
                                            .ToList();

            // Both branches have already materialized the packets, so Any does not repeat a
            // download.
            if (packets.Any())
            {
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
        /// Downloads the whole archive in one request over a fixed date range that ends now.
        /// </summary>
        private IEnumerable<ITransmissionPacket> DownloadPacketsFromSingleService(ProcessingContext context, ILoginSession session, Dictionary<EbicsOrderType, string> supportedOrderTypes, bool ackFiles)
        {
            var transmitter = InterfaceProvider.Provide<IEbicsTransmitter>();

            var fileDownloadStartDate = new DateTime(2019, 1, 1);
            var fileDownloadEndDate = DateTime.Now;
            try
            {
                // ackFiles is passed negated here as well as in the per-order-type download, so
                // both paths treat the flag the same way.
                return transmitter.DownloadFiles(context.Config, session, EbicsOrderType.Archive_AllPaymentResults, supportedOrderTypes[EbicsOrderType.Archive_AllPaymentResults], fileDownloadStartDate, fileDownloadEndDate, !ackFiles).RunSync().ToList();
            }
            catch (UnauthorizedOperationException e)
            {
                // Uses the Archive_AllPaymentResults code from supportedOrderTypes, which the caller only reaches after
                // checking that Archive_AllPaymentResults is a key.
                throw new EbicsOperationException(supportedOrderTypes[EbicsOrderType.Archive_AllPaymentResults], Errors.UnauthorizedDownload, e);
            }
        }

        /// <summary>
        /// Downloads each given order type in turn and collects their packets. It returns an empty
        /// list when there are no order types. It throws only when every order type failed with a
        /// non-optional authorization error.
        /// </summary>
        private IEnumerable<ITransmissionPacket> DownloadPacketsFromService(ProcessingContext context, ILoginSession session, IEnumerable<Tuple<EbicsOrderType, string>> ordersTypes, bool ackFiles, List<string> alreadySentOrderTypeCodes, Dictionary<EbicsOrderType, IEbicsOrderTypeConfiguration> orderTypeConfigurations, Action<double> onProgression)
        {
            if (ordersTypes.Any())
            {
                var transmitter = InterfaceProvider.Provide<IEbicsTransmitter>();

                // One end date is taken before the loop so every order type covers the same
                // period.
                var fileDownloadEndDate = DateTime.Now;

                var packets = new List<ITransmissionPacket>();

                int countUnauthorizedSignatures = 0;
                UnauthorizedOperationException unauthorizedException = null;

                foreach (var orderType in ordersTypes)
                {
                    try
                    {
                        packets.AddRange(transmitter.DownloadFiles(context.Config, session, orderType.Item1, orderType.Item2, StartDate, fileDownloadEndDate, !ackFiles).RunSync().ToList());

                        alreadySentOrderTypeCodes.Add(orderType.Item2);
                    }
                    catch (UnauthorizedOperationException e)
                    {
                        #region Check if the last sent file was the last one. If not, continue to try downloading the other ones.

                        // SingleOrDefault throws if two configurations share the code. A missing
                        // configuration gives null, which is not Optional and so counts as a
                        // failure.
                        var conf = orderTypeConfigurations.Ensure().Select(pair => pair.Value).SingleOrDefault(conf => conf.Code == orderType.Item2);
                        // For order types the bank supports only optionally, a refusal
                        // does not count as a signature failure.
                        if (conf?.Support == EbicsOrderTypeBankSupport.Optional)
                        {
                            // Last file was downloaded by someone else. No need to continue
                            continue;
                        }

                        #endregion

                        // Only the last failure's exception is kept for the rethrow below.
                        countUnauthorizedSignatures++;

                        unauthorizedException = e;
                    }
                }

                // With three order types where two fail as required and one succeeds, 2 differs
                // from 3, so the packets are returned and the failures are dropped. If all three
                // fail, the last exception is rethrown. Optional refusals are never counted, so
                // any optional refusal prevents the rethrow.
                if (countUnauthorizedSignatures == ordersTypes.Count())
                {
                    // Must rethrow here to aggregate exception on ordersTypes
                    throw unauthorizedException;
                }

                return packets;
            }

            return new List<ITransmissionPacket>();
        }

        #region Instrumentation

        /// <summary>
        /// Lazily creates the single instance on first access; the private constructor leaves this
        /// as the only way to obtain one.
        /// </summary>
        public static EbicsSynchronizer Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EbicsSynchronizer();
                }

                return instance;
            }
        }

        #endregion
    }
}
