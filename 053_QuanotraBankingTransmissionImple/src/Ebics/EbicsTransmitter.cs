/*
 * Carries out EBICS downloads, acknowledgements and uploads on the thread pool for a session that
 * must be an EbicsLoginSession. Each call checks the session, reads its version text and chooses
 * the 2.4 or 2.5 client that EbicsExtensions builds from the config; version 3.0 throws
 * NotImplementedException. A download is unpacked as a zip into one packet per contained file,
 * each with a progression fraction, or kept whole as one packet if unpacking fails. AckFile sends
 * an acknowledgement only for a packet whose progression is 1, which is the last or only packet of
 * a download. Exceptions inside each try are passed to Handle with the config.
 */
using System;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Base.Config;
using System.Collections.Generic;
using Quanotra.Banking.Transmission.Communication;
using Quanotra.Banking.Transmission.Ebics;
using System.Threading.Tasks;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Base;
using System.Linq;
using Quanotra.Banking.Base.Utils.Archive;
using Quanotra.Banking.Model.Account;
using System.Threading;
using Quanotra.Banking.Transmission.Exceptions;

namespace Quanotra.Banking.Transmission.Implementation.Ebics
{
    /// <summary>
    /// Holds no state, so one instance can serve several sessions; every call builds its own
    /// client.
    /// </summary>
    internal class EbicsTransmitter : IEbicsTransmitter
    {

        public EbicsTransmitter()
        {
        }

        public Task<IEnumerable<ITransmissionPacket>> DownloadFiles(IUserConfig           config,
                                                                    ILoginSession         session,
                                                                    EbicsOrderType        ebicsOrderType,
                                                                    string                orderType,
                                                                    DateTime              startDate,
                                                                    DateTime              endDate,
                                                                    bool                  isTest = false)
        {
            // All work, including the network call, runs inside Task.Run, and no cancellation
            // token is passed here.
            return Task.Run(() =>
            {
                var result = new List<ITransmissionPacket>();

                try
                {
                    // Check runs inside the try here, so its failure goes to Handle, unlike in
                    // AckFile and UploadPaymentFile.
                    session.Check();
                    // A session of another type gives null here, and the first property read below
                    // then throws NullReferenceException into the outer catch.
                    var ebicsSession = session as EbicsLoginSession;

                    InterfaceProvider
                        .Provide<Storage.Log.ILogger>()
                        .WriteLine(config, "Tranmission::EbicsTramsmitter - ({5}) Sending fetch request for partner id {0}, user id {1} with order type {2} with dates: {3} - {4}", ebicsSession.Partner.Partner.Identification, ebicsSession.User.Identification, orderType, startDate.ToString(), endDate.ToString(), ebicsSession.EbicsVersion);

                    IFileFactory fileFactory = InterfaceProvider.Provide<IFileFactory>();

                    Quanotra.Ebics.OrderType orderTypeEbics = new Quanotra.Ebics.OrderType(orderType);

                    Tuple<byte[], byte[]> output= null;

                    // Only 2.4 and 2.5 assign output; for any other version value output stays
                    // null, and reading it below throws into the outer catch.
                    switch (ebicsSession.EbicsVersion.ToEbicsVersion())
                    {
                        case EbicsVersion.V2_4:
                            output = EbicsExtensions.CreateEbicsClientV2_4(config).FetchSafe(ebicsSession.ToEbicsCoreSession(config), orderTypeEbics, startDate, endDate, isTest);
                            break;

                        case EbicsVersion.V2_5:
                            // The 2.5 client takes an EbicsCoreSession, so the converted session
                            // is cast; a failed cast throws InvalidCastException into the outer
                            // catch.
                            output = EbicsExtensions.CreateEbicsClientV2_5(config).FetchSafe((Quanotra.Ebics.Core.EbicsCoreSession)ebicsSession.ToEbicsCoreSession(config), orderTypeEbics, startDate, endDate, isTest);
                            break;

                        case EbicsVersion.V3_0:
                            throw new NotImplementedException("Ebics 3.0 is not yet implemented. It will be in Banking v7.0");
                    }
                    var rawFile = output.Item2; // FetchSafe gives (decompressed content, transaction id)
                    var payload = output.Item1;

                    var archiver = InterfaceProvider.Provide<IArchiverFactory>().Create(ArchiveFormats.Zip);

                    try
                    {
                        // ToList fixes the count used for the progression fraction. If the payload
                        // isn't a valid archive, or anything fails while packets are built,
                        // control goes to the catch below. Packets already added stay in the
                        // result next to the fallback packet.
                        var unarchived = archiver.Unarchive(fileFactory.Create("report.zip", payload)).ToList();

                        for (int n = 0; n < unarchived.Count; n++)
                        {
                            IFile file = unarchived.ElementAt(n);

                            // A name with a dot anywhere, such as "stmt.xml" or "v1.2data", is
                            // kept as it is; "stmt" gets the order type's extension appended.
                            var fileName = file.FileName.Contains(".")
                                    ? file.FileName
                                    : file.FileName + ebicsOrderType.GetFileExtension();

                            InterfaceProvider
                                .Provide<Storage.Log.ILogger>()
                                .WriteLine(config, "Tranmission::EbicsTramsmitter - Received (in archive) file {0}", fileName);

                            // Progression is (n + 1) / count, so three files give packets with
                            // 1/3, 2/3 and exactly 1, and only the last one triggers AckFile's
                            // acknowledgement. Every packet carries the same rawFile.
                            result.Add(new EbicsTransmissionPacket(fileFactory.Create(fileName, file.Content), rawFile, orderTypeEbics, (n + 1) / (double)unarchived.Count));
                        }
                    } catch (Exception)
                    {
                        // Also reached when the payload is not a zip; the whole payload then
                        // becomes one packet with progression 1, so AckFile acknowledges it.
                        InterfaceProvider
                            .Provide<Storage.Log.ILogger>()
                            .WriteLine(config, "Tranmission::EbicsTramsmitter - Received single file");

                        // The fallback name holds the order type, so that two order types fetched
                        // in the same second don't share it, and the local time with a 12-hour "hh"
                        // and no AM/PM marker.
                        result.Add(new EbicsTransmissionPacket(fileFactory.Create("EBICS_" + orderType + "_" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss", System.Globalization.CultureInfo.InvariantCulture) + ebicsOrderType.GetFileExtension(), payload), rawFile, orderTypeEbics, 1d));
                    }
                } catch (Exception e)
                {
                    // If Handle returns without throwing, the task completes with the packets
                    // gathered so far, possibly none.
                    e.Handle(config);
                }

                // The cast makes Task.Run infer Task<IEnumerable<ITransmissionPacket>>; a
                // Task<List<...>> would not convert to the declared return type, because Task<T>
                // is not covariant.
                return (IEnumerable<ITransmissionPacket>)result;
            });
        }

        /// <summary>
        /// Sends the acknowledgement with the packet's OrderType and TransactionId; packets with a
        /// progression below 1 are accepted and cause no request.
        /// </summary>
        public Task AckFile(IUserConfig           config,
                            ILoginSession         session,
                            ITransmissionPacket   packet,
                            CancellationToken     token)
        {
            // The token only stops the work if it is cancelled before Task.Run starts it; the body
            // never checks it.
            return Task.Run(() =>
            {
                // Check is outside the try, so its exception faults the returned task without
                // reaching Handle.
                session.Check();

                try
                {
                    // A packet of another type gives null here, and reading its Progression then
                    // throws into the catch.
                    var ebicsPacket = packet as EbicsTransmissionPacket;
                    var ebicsSession = session as EbicsLoginSession;

                    // The exact comparison works because DownloadFiles gives the last packet
                    // either count/count or the literal 1d, and both are exactly 1.0.
                    if (ebicsPacket.Progression == 1)
                    {
                        InterfaceProvider
                            .Provide<Storage.Log.ILogger>()
                            .WriteLine(config, "Tranmission::EbicsTramsmitter - ({3}) Sending an Ack request for partner id {0}, user id {1} with file name {2}", ebicsSession.Partner.Partner.Identification, ebicsSession.User.Identification, packet.File.FileName, ebicsSession.EbicsVersion);

                        switch (ebicsSession.EbicsVersion.ToEbicsVersion())
                        {
                            case EbicsVersion.V2_4:
                                EbicsExtensions.CreateEbicsClientV2_4(config).Ack(ebicsSession.ToEbicsCoreSession(config), ebicsPacket.OrderType, ebicsPacket.TransactionId);
                                break;

                            case EbicsVersion.V2_5:
                                EbicsExtensions.CreateEbicsClientV2_5(config).Ack((Quanotra.Ebics.Core.EbicsCoreSession)ebicsSession.ToEbicsCoreSession(config), ebicsPacket.OrderType, ebicsPacket.TransactionId);
                                break;

                            case EbicsVersion.V3_0:
                                throw new NotImplementedException("Ebics 3.0 is not yet implemented. It will be in Banking v7.0");
                        }
                    }
                } catch (Exception e)
                {
                    e.Handle(config);
                }

                // The true only gives the lambda a result type; callers receive a plain Task.
                return true;
            }, token);
        }

        public Task<bool> UploadPaymentFile(IUserConfig       config,
                                            ILoginSession     session,
                                            string            orderType,
                                            IFile             file,
                                            CancellationToken token)
        {
            return Task.Run(() =>
            {
                session.Check();

                try
                {
                    var ebicsSession = session as EbicsLoginSession;
                    var signingService = ebicsSession.BankSigningService;
                    // The nullable cast lets ?? apply: without a signing service the attribute
                    // defaults to OZHNN, and otherwise the service's OrderAttribute is used.
                    Quanotra.Ebics.OrderAttribute attribute = (Quanotra.Ebics.OrderAttribute?)signingService?.OrderAttribute ?? Quanotra.Ebics.OrderAttribute.OZHNN;

                    InterfaceProvider
                        .Provide<Storage.Log.ILogger>()
                        .WriteLine(config, "Tranmission::EbicsTramsmitter - ({4}) Sending upload request for partner id {0}, user id {1} with order type {2} and order attribute {3}", ebicsSession.Partner.Partner.Identification, ebicsSession.User.Identification, orderType, attribute, ebicsSession.EbicsVersion);

                    switch (ebicsSession.EbicsVersion.ToEbicsVersion())
                    {
                        case EbicsVersion.V2_4:
                            // The whole file content is passed as one byte array.
                            EbicsExtensions.CreateEbicsClientV2_4(config).Send(ebicsSession.ToEbicsCoreSession(config), new Quanotra.Ebics.OrderType(orderType), attribute, file.Content);
                            break;

                        case EbicsVersion.V2_5:
                            EbicsExtensions.CreateEbicsClientV2_5(config).Send((Quanotra.Ebics.Core.EbicsCoreSession)ebicsSession.ToEbicsCoreSession(config), new Quanotra.Ebics.OrderType(orderType), attribute, file.Content);
                            break;

                        case EbicsVersion.V3_0:
                            throw new NotImplementedException("Ebics 3.0 is not yet implemented. It will be in Banking v7.0");
                    }
                } catch (Exception e)
                {
                    e.Handle(config);
                }

                // True is returned whenever Handle returns instead of throwing, so on its own it
                // does not show that the bank accepted the file.
                return true;
            }, token);
        }

    }
}
