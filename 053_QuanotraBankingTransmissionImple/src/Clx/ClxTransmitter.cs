/*
 * Moves bank files between the user and the CLX API: it downloads camt account reports or pain.002
 * status reports, uploads a payment order and records acknowledgements. Each public download first
 * fetches the user's accounts sorted by IBAN. Recursive helpers then walk the accounts or IBANs
 * one at a time, passing the possibly renewed ClxLoginSession from call to call and scaling each
 * packet's progression into that item's share. An IClxAccess store is the shared state: uploads
 * add report ids, camt downloads read and advance per-IBAN synchronization dates, and AckFile
 * commits a packet's date or removes its report id. Packets are expected to be acknowledged after
 * download; without that, the same date range or report is fetched again on the next call.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Base.Utils.Archive;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Clx;
using Quanotra.Banking.Model.Clx.Factories;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using Quanotra.Banking.Transmission.Clx;
using Quanotra.Banking.Transmission.Communication;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Banking.Transmission.Login;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Banking.Transmission.Implementation.Clx
{
    /// <summary>
    /// Holds no instance state; every call receives its configuration, session, credentials and
    /// IClxAccess store as arguments.
    /// </summary>
    internal class ClxTransmitter : IClxTransmitter
    {

        public ClxTransmitter()
        {

        }

        // Methods

        public async Task<IEnumerable<Tuple<ITransmissionPacket, ILoginSession?>>> DownloadAllFiles (
            IUserConfig config,
            ILoginSession session,
            string? contractNumber,
            ServiceType serviceType,
            bool downloadArchived,
            string clientId,
            string publicClientSecret,
            IClxAccess access,
            string? softwareVersion
        )
        {
            // An upload service type is refused before any request or secret conversion happens.
            if (serviceType == ServiceType.UploadPaymentOrders)
            {
                throw new UnauthorizedOperationException("Unauthorized download", null);
            }

            // ToPrivate converts the client secret passed in, and every helper below receives only
            // the converted value.
            var clientSecret = publicClientSecret.ToPrivate();

            // Step 0001: Convert session to a clx session as it should be.

            var xSession = session as ClxLoginSession;

            // Step 0005: Recover accounts of user.

            var result = await SendGetAccountsRequest(config, xSession, contractNumber, clientId, clientSecret, softwareVersion);
            // The accounts call can return a renewed session, so from here on only xSession1 is
            // passed on, never the original session.
            var xSession1 = result.Item1;
            var accounts = result.Item2;

            // Step 0100: If the user wants pain files, we recover them, if not, we recover camt files.

            if (serviceType == ServiceType.DownloadStatusReports)
            {
                // Status reports are keyed by IBAN in IClxAccess, so only the IBANs are passed on,
                // in the IBAN-ascending order requested by the accounts search.
                var ibans = accounts.Select(account => account.iban).ToArray();
                return await DownloadIbanPain002Files(config, xSession1, contractNumber, clientId, clientSecret, access, softwareVersion, ibans);
            }
            // Camt downloads need the account id for the route and the IBAN for synchronization
            // dates, so whole account records are passed on.
            return await DownloadAccountIdCamtFiles(config, xSession1, contractNumber, serviceType, downloadArchived, clientId, clientSecret, access, softwareVersion, accounts.ToArray());
        }

        /// <summary>
        /// Same flow as DownloadAllFiles, restricted to the given IBANs. An IBAN missing from the
        /// user's account list is dropped without notice, a duplicate in ibans causes no duplicate
        /// work, and processing follows account-list order rather than argument order. With no
        /// match the result is a single tuple with a null packet.
        /// </summary>
        public async Task<IEnumerable<Tuple<ITransmissionPacket, ILoginSession?>>> DownloadIbansFiles (
            IUserConfig config,
            ILoginSession session,
            string? contractNumber,
            ServiceType serviceType,
            bool downloadArchived,
            string clientId,
            string publicClientSecret,
            IClxAccess access,
            string? softwareVersion,
            params string[] ibans)
        {
            // Checked before the accounts request, so a refused call sends nothing over the
            // network.
            if (serviceType == ServiceType.UploadPaymentOrders)
            {
                throw new UnauthorizedOperationException("Unauthorized download", null);
            }

            var clientSecret = publicClientSecret.ToPrivate();

            // Step 0001: Convert session to a clx session as it should be.

            var xSession = session as ClxLoginSession;

            // Step 0005: Recover accounts of user.

            var result = await SendGetAccountsRequest(config, xSession, contractNumber, clientId, clientSecret, softwareVersion);
            var xSession1 = result.Item1;
            var allAccounts = result.Item2;

            // Step 0100: If the user wants pain files, we recover them, if not, we recover camt files.

            if (serviceType == ServiceType.DownloadStatusReports)
            {
                var accounts = allAccounts.Where(account => ibans.Contains(account.iban)).ToArray();
                var ibans2 = accounts.Select(account => account.iban).ToArray();
                return await DownloadIbanPain002Files(config, xSession1, contractNumber, clientId, clientSecret, access, softwareVersion, ibans2);
            }
            var accounts2 = allAccounts.Where(account => ibans.Contains(account.iban)).ToArray();
            return await DownloadAccountIdCamtFiles(config, xSession1, contractNumber, serviceType, downloadArchived, clientId, clientSecret, access, softwareVersion, accounts2);
        }

        /// <summary>
        /// Sends one payment file and records its report id, so a later status-report download can
        /// fetch the pain.002 answer. The returned bool is true only for state IN_PROCESS or READY.
        /// Any other state except ERROR still stores the report id but returns false.
        /// </summary>
        public async Task<Tuple<ILoginSession, bool>> UploadPaymentFile (
            IUserConfig config,
            ILoginSession session,
            string? contractNumber,
            string? iban,
            IFile file,
            IClxAccess access,
            string clientId,
            string publicClientSecret,
            string? softwareVersion,
            CancellationToken token
        )
        {
            // Step 0010: Convert account ClxLoginSession to a clx session as it should be

            var xSession = session as ClxLoginSession;

            // Step 0015: Recover required utils first, then exchange

            var idFactory = InterfaceProvider.Provide<IClxReportIdFactory>();
            var clientSecret = publicClientSecret.ToPrivate();
            // The file content is base64 encoded into a JSON object with a single file property
            // and posted to the credit-transfer route under the PaymentPain API version.
            var result = await xSession.PostJson(config, contractNumber, xSession.ApiVersions.PaymentPain, CreditTransferRoute, JsonConvert.SerializeObject(new
            {
                file = file.Content.ToBase64()
            }), clientId, clientSecret, softwareVersion);
            var res = result.Item1;
            var resultBytes = result.Item2;
            var initResult = JsonConvert.DeserializeObject<ClxInitiationResponse>(resultBytes.ToUTF8String());
            // On ERROR no report id is stored, so later status-report downloads never poll for it.
            // The delete href passes through null-conditionals, so a response without _links
            // stores null for it.
            if (initResult.state != "ERROR")
            {
                access.AddReportId(iban, idFactory.Create(initResult.reportId, initResult._links?.delete?.href));
            }

            return new Tuple<ILoginSession, bool>(res, initResult.state == "IN_PROCESS" || initResult.state == "READY");
        }

        /// <summary>
        /// Commits a downloaded packet. A camt packet moves its IBAN's synchronization date to the
        /// date stamped at download, and a status-report packet drops its report id. A packet
        /// without an IBAN changes nothing, and the session comes back unchanged because no request
        /// is made.
        /// </summary>
        public async Task<ILoginSession> AckFile (
            IUserConfig config,
            ILoginSession session,
            IClxAccess access,
            ITransmissionPacket packet,
            string clientId,
            string publicClientSecret,
            string? softwareVersion,
            CancellationToken token
        )
        {
            // Step 0001: Convert session to a clx session as it should be.

            var xSession = session as ClxLoginSession;

            // Step 0005: Convert packet to a clx packet as it should be.

            var xPacket = packet as ClxTransmissionPacket;

            // Step 0050: Remove Ids

            var renewedSession = xSession;
            if (!string.IsNullOrWhiteSpace(xPacket.Iban))
            {
                // Camt packets carry a service type and a date, while pain.002 packets carry
                // neither but hold a report id; that difference is how the two kinds are told
                // apart here. For example, a statements packet downloaded today sets the
                // statements date for its IBAN to today.
                if (xPacket.CamtServiceType != null && xPacket.CamtLastSynchronizationDate != null)
                {
                    access.SetSynchronizationDate(xPacket.Iban, (ServiceType)xPacket.CamtServiceType, (DateTime)xPacket.CamtLastSynchronizationDate);
                }
                else if (xPacket.Pain002ReportId != null)
                {
                    access.RemoveReportIds(xPacket.Iban, new IClxReportId[] { xPacket.Pain002ReportId });
                }
            }

            // Nothing is awaited on the network; Task.FromResult only keeps the async signature.
            return await Task.FromResult(renewedSession);
        }

        /// <summary>
        /// Entry point of the camt recursion. It splits the 0 to 1 progress range evenly across
        /// accounts, so 4 accounts get a 0.25 share each. Every packet is then paired with the
        /// session left after the last request.
        /// </summary>
        private async Task<IEnumerable<Tuple<ITransmissionPacket, ILoginSession?>>> DownloadAccountIdCamtFiles (
            IUserConfig config,
            ClxLoginSession session,
            string? contractNumber,
            ServiceType serviceType,
            bool downloadArchived,
            string clientId,
            string clientSecret,
            IClxAccess access,
            string? softwareVersion,
            ClxAccountsResponseAccount[] accounts
        )
        {
            if (!accounts.Any())
            {
                // An empty account list still yields one tuple with a null packet, so callers
                // always get back a session to reuse.
                return new List<Tuple<ITransmissionPacket, ILoginSession?>> { new Tuple<ITransmissionPacket, ILoginSession?>(null, session) };
            }

            var progressionPart = 1.0 / accounts.Count();
            var result = await DownloadAccountIdCamtFiles(config, session, contractNumber, serviceType, downloadArchived, clientId, clientSecret, access, softwareVersion, accounts, 0.0, progressionPart);
            var (session1, packets) = result;

            if (packets.Any())
            {
                return packets.Select(packet => new Tuple<ITransmissionPacket, ILoginSession?>(packet, session1)).ToList();
            }
            else
            {
                // This returns session1, not the incoming session, so a session renewed during the
                // calls is kept when no packet was produced.
                return new List<Tuple<ITransmissionPacket, ILoginSession?>> { new Tuple<ITransmissionPacket, ILoginSession?>(null, session1) };
            }
        }

        /// <summary>
        /// Handles the first account, then recurses on the rest with the start moved on by one
        /// share. The session is passed along so each request uses the session the previous one
        /// returned. Recursion depth equals the number of accounts.
        /// </summary>
        private async Task<Tuple<ClxLoginSession, IEnumerable<ClxTransmissionPacket>>> DownloadAccountIdCamtFiles (
            IUserConfig config,
            ClxLoginSession session,
            string? contractNumber,
            ServiceType serviceType,
            bool downloadArchived,
            string clientId,
            string clientSecret,
            IClxAccess access,
            string? softwareVersion,
            ClxAccountsResponseAccount[] accounts,
            double startProgression,
            double progressionRange
        )
        {
            if (!accounts.Any())
            {
                return new Tuple<ClxLoginSession, IEnumerable<ClxTransmissionPacket>>(session, new List<ClxTransmissionPacket>());
            }

            var account = accounts.First();
            // DateTime.Now.Date is the local calendar day. It sets the range limits, and it is
            // also the date stamped into packets for AckFile.
            var currDate = DateTime.Now.Date;
            var lastSynchronizationDate = access.GetSynchronizationDate(account.iban, serviceType);
            // Archived downloads always cover the last 365 days. Otherwise the range starts at the
            // stored synchronization date, or 90 days back for an IBAN never synchronized. The end
            // is yesterday, so the current day is never requested.
            var start = downloadArchived ? currDate.Subtract(TimeSpan.FromDays(365)) : lastSynchronizationDate == null ? currDate.Subtract(TimeSpan.FromDays(90)) : (DateTime)lastSynchronizationDate;
            var end = currDate.Subtract(TimeSpan.FromDays(1));
            var result = new Tuple<ClxLoginSession, IEnumerable<ClxTransmissionPacket>>(session, new List<ClxTransmissionPacket>());
            // Outside archive mode nothing is requested once start has reached today. For example,
            // an IBAN acknowledged today gives start equal to currDate, CompareTo returns 0, and
            // the account is skipped with no packets and no date change. A stored date of
            // yesterday gives a one-day range from yesterday to yesterday.
            if (downloadArchived || currDate.CompareTo(start) > 0)
            {
                result = await DownloadCamtFiles(config, session, contractNumber, serviceType, account.id, account.iban, clientId, clientSecret, start, end, currDate, softwareVersion);
                // With no files, the range is marked done at once because no packet exists whose
                // acknowledgement would advance the date. When files do arrive, the date moves
                // only through AckFile.
                if (!result.Item2.Any())
                {
                    access.SetSynchronizationDate(account.iban, serviceType, currDate);
                }
            }
            var other = result.Item1;
            var packets = result.Item2.Select(packet =>
            {
                // Maps a packet's own 0 to 1 progression into this account's share. With 4
                // accounts the second starts at 0.25, so a packet at 0.5 becomes 0.25 + 0.5 × 0.25
                // = 0.375, and its final packet at 1.0 becomes 0.5.
                var progression = startProgression + (packet.Progression) * progressionRange;
                return packet.WithProgression(progression);
            }).ToList();
          
            var result1 = await DownloadAccountIdCamtFiles(config, other, contractNumber, serviceType, downloadArchived, clientId, clientSecret, access, softwareVersion, accounts.Skip(1).ToArray(), startProgression + progressionRange, progressionRange);
            var (res, packets2) = result1;

            return new Tuple<ClxLoginSession, IEnumerable<ClxTransmissionPacket>>(res, packets.Concat(packets2).ToList());
        }

        /// <summary>
        /// Requests one account's camt data for a date range as a single zip and turns each
        /// archived file into a packet for that IBAN. The session returned by GetBytes goes back to
        /// the caller. GetRelativeRoute throws for any service type other than notifications and
        /// statements, so those fail here before any request is sent.
        /// </summary>
        private async Task<Tuple<ClxLoginSession, IEnumerable<ClxTransmissionPacket>>> DownloadCamtFiles (
            IUserConfig config,
            ClxLoginSession session,
            string? contractNumber,
            ServiceType serviceType,
            string accountId,
            string iban,
            string clientId,
            string clientSecret,
            DateTime startDate,
            DateTime endDate,
            DateTime lastSynchronizationDate,
            string? softwareVersion
        )
        {
            // Step 0010: Recover utils first then all the camt file from clx servers for a given account id

            var fileFactory = InterfaceProvider.Provide<IFileFactory>();
            var fs = InterfaceProvider.Provide<IFileSystem>();
            // Dates are formatted as yyyy-MM-dd with the invariant culture so the query does not
            // depend on machine settings. The same strings are appended to the file names below.
            var startDateStr = startDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            var endDateStr = endDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            // The isoType parameter comes from the service type, while camtDetailType is fixed to
            // WDETAIL.
            var relativeRoute = GetRelativeRoute(session.TenantId, accountId, serviceType) + "?startDate=" + startDateStr + "&endDate=" + endDateStr + "&isoType=" + serviceType.GetIsoType() + "&camtDetailType=WDETAIL";
            var result = await session.GetBytes(config, contractNumber, session.ApiVersions.AssetsAccounts, relativeRoute, clientId, clientSecret, softwareVersion);
            var clxSession = result.Item1;
            var bytes = result.Item2;

            // Step 0015: Zip the camt files in our meta file for future formating

            var unArchiver = InterfaceProvider.Provide<IArchiverFactory>().Create(ArchiveFormats.Zip);
            // A null body counts as no files. Otherwise the bytes are unpacked as a zip archive
            // under the name report.zip.
            var files = bytes != null ? unArchiver.Unarchive(fileFactory.Create("report.zip", bytes)).ToList() : new List<IFile>();
            if (!files.Any())
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Tranmission::ClxTramsmitter - No files available");
            }

            // Step 0020: Set all the files name
            return new Tuple<ClxLoginSession, IEnumerable<ClxTransmissionPacket>>(clxSession, files
               .Select((file, i) =>
               {
                   InterfaceProvider.Provide<ILogger>().WriteLine(config, "Tranmission::ClxTramsmitter - Received (in archive) file {0}", file.FileName);
                   // The archived name's own extension is kept, and the service type's extension
                   // is used whenever EnsureNull yields null.
                   var extension = fs.GetExtension(file.FileName).EnsureNull() ?? serviceType.GetFileExtension();
                   // Appending the range keeps files from different ranges apart, so a.xml becomes
                   // a_<start>_<end>.xml.
                   var fileName = fs.GetFileNameWithoutExtension(file.FileName) + "_" + startDateStr + "_" + endDateStr + "." + extension;
                   // Per-file progression: with 3 files the packets get 1/3, 2/3 and 1.0, and the
                   // last one is set to 1.0 explicitly.
                   var progression = ((i + 1) / (double)files.Count);
                   // lastSynchronizationDate here is the caller's current day, not the range end.
                   // Once AckFile stores it, the next day's download starts at the day that was
                   // still excluded here.
                   return new ClxTransmissionPacket(fileFactory.Create(fileName, file.Content), iban, serviceType, lastSynchronizationDate, null, i == files.Count - 1 ? 1.0 : progression);
               }).ToList());
        }

        /// <summary>
        /// Same wrapper as the camt one, keyed by IBAN. Progress is split evenly across IBANs, and
        /// an empty result still returns one null-packet tuple with the latest session.
        /// </summary>
        private async Task<IEnumerable<Tuple<ITransmissionPacket, ILoginSession?>>> DownloadIbanPain002Files (
                            IUserConfig config,
            ClxLoginSession session,
            string? contractNumber,
            string clientId,
            string clientSecret,
            IClxAccess access,
            string? softwareVersion,
            string[] ibans
        )
        {
            if (!ibans.Any())
            {
                return new List<Tuple<ITransmissionPacket, ILoginSession?>> { new Tuple<ITransmissionPacket, ILoginSession?>(null, session) };
            }

            var progressionPart = 1.0 / ibans.Count();
            var result = await DownloadIbanPain002Files(config, session, contractNumber, clientId, clientSecret, access, softwareVersion, ibans, 0.0, progressionPart);
            var (session1, packets) = result;

            if (packets.Any())
            {
                return packets.Select(packet => new Tuple<ITransmissionPacket, ILoginSession?>(packet, session1)).ToList();
            }
            else
            {
                return new List<Tuple<ITransmissionPacket, ILoginSession?>> { new Tuple<ITransmissionPacket, ILoginSession?>(null, session1) };
            }
        }

        /// <summary>
        /// Fetches status reports for the first IBAN's stored report ids, then recurses on the
        /// remaining IBANs while passing the session along. Report ids are only read here and leave
        /// the store through AckFile, so an unacknowledged report is requested again on the next
        /// call.
        /// </summary>
        private async Task<Tuple<ClxLoginSession, IEnumerable<ClxTransmissionPacket>>> DownloadIbanPain002Files (
            IUserConfig config,
            ClxLoginSession session,
            string? contractNumber,
            string clientId,
            string clientSecret,
            IClxAccess access,
            string? softwareVersion,
            string[] ibans,
            double startProgression,
            double progressionRange
        )
        {
            if (!ibans.Any())
            {
                return new Tuple<ClxLoginSession, IEnumerable<ClxTransmissionPacket>>(session, new List<ClxTransmissionPacket>());
            }

            var iban = ibans.First();
            var reportIds = access.GetReportIds(iban);
            var result = await DownloadPain002Files(config, session, contractNumber, iban, reportIds, clientId, clientSecret, softwareVersion);
            var session1 = result.Item1;
            var packets2 = result.Item2.Select(packet =>
            {
                // Same scaling as for camt. The report id that DownloadPain002Files pairs with
                // each packet is dropped here because the packet already carries it.
                var progression = startProgression + (packet.Item2.Progression) * progressionRange;
                return packet.Item2.WithProgression(progression);
            }).ToList();

            var result2 = await DownloadIbanPain002Files(config, session1, contractNumber, clientId, clientSecret, access, softwareVersion, ibans.Skip(1).ToArray(), startProgression + progressionRange, progressionRange);
            var (res, packets3) = result2;
            return new Tuple<ClxLoginSession, IEnumerable<ClxTransmissionPacket>>(res, packets2.Concat(packets3).ToList());
        }

        /// <summary>
        /// Polls one status report per stored report id, one request after another. It builds a
        /// packet only when the state is READY; any other state yields nothing and the id stays
        /// stored for a later call.
        /// </summary>
        private async Task<Tuple<ClxLoginSession, IEnumerable<Tuple<IClxReportId, ClxTransmissionPacket>>>> DownloadPain002Files (
            IUserConfig config,
            ClxLoginSession session,
            string? contractNumber,
            string iban,
            IEnumerable<IClxReportId> reportIds,
            string clientId,
            string clientSecret,
            string? softwareVersion
        )
        {
            // Step 0010: Recover util first then the pain status report file from clx servers

            if (!reportIds.Any())
            {
                return new Tuple<ClxLoginSession, IEnumerable<Tuple<IClxReportId, ClxTransmissionPacket>>>(session, new List<Tuple<IClxReportId, ClxTransmissionPacket>>());
            }
            var fileFactory = InterfaceProvider.Provide<IFileFactory>();
            var clxSession = session;
            var packets = new List<Tuple<IClxReportId, ClxTransmissionPacket>>();
            var i = 0;
            foreach (var reportId in reportIds)
            {
                var relativeRoute = StatusReportRoute + "?reportId=" + reportId.ReportId;
                // Each request uses the session returned by the previous one, and the last session
                // is handed back to the caller.
                var result = await clxSession.GetBytes(config, contractNumber, clxSession.ApiVersions.PaymentPain, relativeRoute, clientId, clientSecret, softwareVersion);
                clxSession = result.Item1;
                var bytes = result.Item2;

                // Step 0015: Set the file name

                if (bytes != null)
                {
                    var json = JsonConvert.DeserializeObject<ClxPaymentStatusResponse>(bytes.ToUTF8String());
                    // Reports that are not READY are skipped but still counted in i, so
                    // progression values can jump. With 4 ids where only the 2nd and 4th are
                    // ready, the packets get 0.5 and 1.0.
                    if (json.state == "READY")
                    {
                        var progression = ((i + 1) / (double)reportIds.Count());
                        // The name is PAIN002_, then the IBAN, then the report id with every
                        // __ID__ removed and cut to its first 16 characters. The content is the
                        // decoded base64 report field. The packet has no service type or date,
                        // which is how AckFile tells it from a camt packet.
                        packets.Add(new Tuple<IClxReportId, ClxTransmissionPacket>(reportId, new ClxTransmissionPacket(fileFactory.Create("PAIN002_" + iban + "_" + string.Join("", reportId.ReportId.Replace("__ID__", "").Take(16)) + "." + ServiceType.DownloadStatusReports.GetFileExtension(), json.report.FromBase64()), iban, null, null, reportId, i == reportIds.Count() - 1 ? 1.0 : progression)));
                    }
                }
                else
                {
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Tranmission::ClxTramsmitter - No report available");
                }

                // Incremented for every report id, ready or not, so the count matches
                // reportIds.Count().
                i++;
            }

            return new Tuple<ClxLoginSession, IEnumerable<Tuple<IClxReportId, ClxTransmissionPacket>>>(clxSession, packets);
        }

        /// <summary>
        /// Fetches every account of the session's tenant with one search call, sorted by IBAN
        /// ascending with an empty filter. A null body or a response without accounts gives an
        /// empty list and a log line, which the callers turn into a single null-packet result.
        /// </summary>
        private async Task<Tuple<ClxLoginSession, IEnumerable<ClxAccountsResponseAccount>>> SendGetAccountsRequest (
            IUserConfig config,
            ClxLoginSession clxSession,
            string? contractNumber,
            string clientId,
            string clientSecret,
            string? softwareVersion
        )
        {
            // Step 0010: Recover all the accounts from clx servers

            var relativeRoute = AccountsRoute(clxSession.TenantId);
            var p = new
            {
                search = new
                {
                    sort = new
                    {
                        field = "IBAN",
                        direction = "ASC"
                    },
                    filter = new { }
                }
            };
            var result = await clxSession.PostJson(config, contractNumber, clxSession.ApiVersions.AssetsAccounts, relativeRoute, JsonConvert.SerializeObject(p), clientId, clientSecret, softwareVersion);
            var clxSession1 = result.Item1;
            var bytes = result.Item2;

            // Step 0020: Recover all ibans

            if (bytes != null)
            {
                var accountsResponse = JsonConvert.DeserializeObject<ClxAccountsResponse>(bytes.ToUTF8String());
                // The null-conditional chain makes this test a nullable bool, which ToValue turns
                // into the bool checked here.
                if (!(accountsResponse?.accountList?.Any()).ToValue())
                {
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Tranmission::ClxTramsmitter - No accounts available");
                }
                return new Tuple<ClxLoginSession, IEnumerable<ClxAccountsResponseAccount>>(clxSession1, accountsResponse?.accountList?.Ensure() ?? new List<ClxAccountsResponseAccount>());
            }
            else
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Tranmission::ClxTramsmitter - No accounts available");
                return new Tuple<ClxLoginSession, IEnumerable<ClxAccountsResponseAccount>>(clxSession1, new List<ClxAccountsResponseAccount>());
            }
        }

        /// <summary>
        /// Only notifications and statements map to the camt transactions route. Every other
        /// service type throws a plain Exception whose message names that type.
        /// </summary>
        private string GetRelativeRoute (string tenantId, string accountId, ServiceType serviceType)
        {
            // Step 0010: Invoke proper camt file command

            if (serviceType == ServiceType.DownloadNotifications
                   || serviceType == ServiceType.DownloadStatements)
            {
                return AccountIdTransactionsRoute(tenantId, accountId);
            }
            else
            {
                throw new Exception(string.Format("Service type {0} is not supported", serviceType));
            }
        }

        /// <summary>
        /// Route of the account search, built from the session's tenant id.
        /// </summary>
        private static string AccountsRoute (string tenantId)
        {
            return $"/assets/api/v2/{tenantId}/accounts/search";
        }

        /// <summary>
        /// Per-account camt route; DownloadCamtFiles appends the date range and type query to it.
        /// </summary>
        private static string AccountIdTransactionsRoute (string tenantId, string accountId)
        {
            return $"/assets/api/v2/{tenantId}/accounts/{accountId}/transactions/camt";
        }

        /// <summary>
        /// Neither pain route takes a tenant id, and the status-report route gets its reportId as a
        /// query parameter in DownloadPain002Files.
        /// </summary>
        private static readonly string CreditTransferRoute = "/payments/pain/v1/credittransfer";

        private static readonly string StatusReportRoute = "/payments/pain/v1/statusreport";
    }
}
