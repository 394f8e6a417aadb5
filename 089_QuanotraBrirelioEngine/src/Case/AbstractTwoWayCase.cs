/*
 * Adds a download stage to the one-way case. After upload, it fetches one salary result per
 * receiver and saves each request and response. It then either integrates the last result into
 * manager output or writes a summary file. Four lists hold the download attempts in parallel, so
 * index i in each refers to the same attempt. The constructor that reads saved data rebuilds those
 * lists from tuples in the same order GetSerializationDataHelper writes them. Calls must follow
 * the case states: DownloadData needs DataReleased, IntegrateData needs DataDownloaded and moves
 * the case to DataIntegrated, and ReintegrateData and GenerateSummaryFile work at or beyond those
 * states.
 */
using Quanotra.Brirelio.Engine.Message;
using Quanotra.Brirelio.Model;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;


namespace Quanotra.Brirelio.Engine.Case
{
    public abstract class AbstractTwoWayCase : AbstractOneWayCase
    {
        /// <summary>
        /// Request savers, request soap files, response savers and response soap files grow
        /// together, one entry per download attempt, and methods index them by the same i, so any
        /// add must touch all four lists.
        /// </summary>
        private readonly List<MessageSaver<DownloadRequest>> downloadRequestSavers;
        private readonly List<MessageSaver<DownloadResponse>> downloadResponseSavers;
        private readonly List<FileInfo> downloadRequestSoapFiles;
        private readonly List<FileInfo> downloadResponseSoapFiles;

        /// <summary>
        /// Rebuilds a saved case. The base constructor consumes its own tuples from data first;
        /// then this reads a count followed by four entries per attempt. For example, a count of 2
        /// reads eight entries: request file, request soap file, response file and response soap
        /// file, twice over.
        /// </summary>
        internal AbstractTwoWayCase(
            IBrirelioEngineFactory engineFactory,
            DirectoryInfo folder,
            IEnumerator<Tuple<string, string>> data,
            int? revision)
            : base(engineFactory, folder, data, revision)
        {
            downloadRequestSavers = new List<MessageSaver<DownloadRequest>>();
            downloadRequestSoapFiles = new List<FileInfo>();
            downloadResponseSavers = new List<MessageSaver<DownloadResponse>>();
            downloadResponseSoapFiles = new List<FileInfo>();

            // The factories are handed to each deserialized saver so its stored XML can become a
            // typed message again.
            var requestFactory = GetDownloadRequestFactory();
            var responseFactory = GetDownloadResponseFactory();

            var nbDownloadAttempts = TupleSerialization.ParseInt(data, Strings.NbDownloadAttempts);
            for (var i = 0; i < nbDownloadAttempts; i++)
            {
                var requestSaver = Helper.DeserializeMessageSaver(folder, Strings.DownloadRequestFile, data, requestFactory);
                downloadRequestSavers.Add(requestSaver);

                var requestSoapFile = Helper.DeserializeFileInfo(folder, Strings.DownloadRequestSoapFile, data);
                downloadRequestSoapFiles.Add(requestSoapFile);

                var responseSaver = Helper.DeserializeMessageSaver(folder, Strings.DownloadResponseFile, data, responseFactory);
                downloadResponseSavers.Add(responseSaver);

                var responseSoapFile = Helper.DeserializeFileInfo(folder, Strings.DownloadResponseSoapFile, data);
                downloadResponseSoapFiles.Add(responseSoapFile);
            }
        }


        /// <summary>
        /// Subclasses supply how an XML document becomes a typed download request or response; the
        /// response factory is also used by DownloadData to parse the live web service answer.
        /// </summary>
        protected abstract Func<XDocument, DownloadRequest> GetDownloadRequestFactory();

        protected abstract Func<XDocument, DownloadResponse> GetDownloadResponseFactory();


        /// <summary>
        /// Base tuples come first and these follow, matching the order in which the reading
        /// constructor consumes them.
        /// </summary>
        protected override IEnumerable<Tuple<string, string>> GetSerializationData()
        {
            return base.GetSerializationData().Concat(GetSerializationDataHelper());
        }

        private IEnumerable<Tuple<string, string>> GetSerializationDataHelper()
        {
            // The count is taken from the request savers alone; the other three lists are read at
            // the same indices, since DownloadData and the reading constructor add to all four for
            // each attempt.
            var nbDownloadAttempts = downloadRequestSavers.Count;
            yield return TupleSerialization.CreateTupleForInt(Strings.NbDownloadAttempts, nbDownloadAttempts);
            for (var i = 0; i < nbDownloadAttempts; i++)
            {
                yield return TupleSerialization.CreateTupleForString(Strings.DownloadRequestFile, downloadRequestSavers[i].File.Name);
                yield return TupleSerialization.CreateTupleForString(Strings.DownloadRequestSoapFile, downloadRequestSoapFiles[i].Name);
                yield return TupleSerialization.CreateTupleForString(Strings.DownloadResponseFile, downloadResponseSavers[i].File.Name);
                yield return TupleSerialization.CreateTupleForString(Strings.DownloadResponseSoapFile, downloadResponseSoapFiles[i].Name);
            }
        }


        /// <summary>
        /// Download is allowed only directly after data release, on a case that is neither in error
        /// nor substituted.
        /// </summary>
        public bool IsStateValidForDownload()
        {
            return (!IsError && !IsSubstituted && CurrentState == CaseState.DataReleased);
        }

        /// <summary>
        /// Uses &gt;= on CaseState, so summary generation stays allowed in DataDownloaded and in
        /// any later state, such as after integration.
        /// </summary>
        public bool IsStateValidForSummaryFileGeneration()
        {
            return (!IsError && !IsSubstituted && CurrentState >= CaseState.DataDownloaded);
        }

        /// <summary>
        /// Integration needs exactly DataDownloaded, so it succeeds once; afterwards the state is
        /// DataIntegrated and only ReintegrateData applies.
        /// </summary>
        public bool IsStateValidForIntegration()
        {
            return (!IsError && !IsSubstituted && CurrentState == CaseState.DataDownloaded);
        }

        public bool IsStateValidForReintegration()
        {
            // Reintegration is allowed from DataIntegrated onward, so it can be repeated.
            return (!IsError && !IsSubstituted && CurrentState >= CaseState.DataIntegrated);
        }

        public override bool IsStateValidForFinish()
        {
            return (!IsError && !IsSubstituted && CurrentState == CaseState.DataIntegrated);
        }

        /// <summary>
        /// A subclass can return false to forbid summary files, which makes GenerateSummaryFile
        /// throw.
        /// </summary>
        public virtual bool IsCaseTypeValidForSummaryFileGeneration()
        {
            return true;
        }


        /// <summary>
        /// Creates a new case from an upload request; no download attempt exists yet, so all four
        /// lists start empty.
        /// </summary>
        internal AbstractTwoWayCase(
            IBrirelioEngineFactory engineFactory,
            DirectoryInfo folder,
            DateTime startTime,
            UploadRequest request,
            Data.ISubstitution substitution)
            : base(engineFactory, folder, startTime, request, substitution)
        {
            downloadRequestSavers = new List<MessageSaver<DownloadRequest>>();
            downloadResponseSavers = new List<MessageSaver<DownloadResponse>>();
            downloadRequestSoapFiles = new List<FileInfo>();
            downloadResponseSoapFiles = new List<FileInfo>();
        }


        /// <summary>
        /// Pairs each saved request message with the soap file at the same index and converts both
        /// into a data object, keeping attempt order.
        /// </summary>
        public ReadOnlyCollection<Data.DownloadRequest> GetDownloadRequestData()
        {
            var list = new List<Data.DownloadRequest>();
            for (var i = 0; i < downloadRequestSavers.Count; i++)
            {
                var file = downloadRequestSoapFiles[i];
                var request = downloadRequestSavers[i].GetMessage();
                var data = Data.DownloadRequest.FromModel(request, file);
                list.Add(data);
            }
            return list.AsReadOnly();
        }

        /// <summary>
        /// Same pairing as for requests, using the response savers and response soap files.
        /// </summary>
        public ReadOnlyCollection<Data.DownloadResponse> GetDownloadResponseData()
        {
            var list = new List<Data.DownloadResponse>();
            for (var i = 0; i < downloadResponseSavers.Count; i++)
            {
                var file = downloadResponseSoapFiles[i];
                var response = downloadResponseSavers[i].GetMessage();
                var data = Data.DownloadResponse.FromModel(response, file);
                list.Add(data);
            }
            return list.AsReadOnly();
        }


        /// <summary>
        /// Loads the base messages first, then every download request saver and every download
        /// response saver.
        /// </summary>
        public override void Load()
        {
            base.Load();

            foreach (var e in downloadRequestSavers)
            {
                e.Load();
            }

            foreach (var e in downloadResponseSavers)
            {
                e.Load();
            }
        }

        /// <summary>
        /// Clears the base cache first, then the cache of every download saver.
        /// </summary>
        public override void ClearCache()
        {
            base.ClearCache();

            foreach (var e in downloadRequestSavers)
            {
                e.ClearCache();
            }

            foreach (var e in downloadResponseSavers)
            {
                e.ClearCache();
            }
        }

        /// <summary>
        /// Sends one download request per domain identification built from the plausible job state
        /// and the company's institutions, saving request and response for each and updating the
        /// state after every response.
        /// </summary>
        public void DownloadData()
        {
            if (!IsStateValidForDownload())
            {
                throw new InvalidOperationException("Invalid state");
            }

            var request = UploadRequest; // the original upload request
            var status = UploadStatusResponse;
            var engine = EngineFactory.CreateEngine(request.Version);

            var requestContext = request.RequestContext;
            var companyInstitutions = request.SalaryDeclaration.Company.Institutions;
            var jobState = status.PlausibilityState.Plausible.JobState;

            // The state is not rechecked inside the loop, so every receiver is handled even after
            // an earlier one moved the case to DataDownloaded or set IsError.
            foreach (var downloadDomainIdentification in jobState.CreateDomainIdentifications(companyInstitutions))
            {
                var receiver = downloadDomainIdentification.Single;

                // File names are numbered by the saver count plus one, taken before this attempt
                // is added. With two attempts already saved, the request XML becomes
                // download_request_, the receiver's path part, then _3.xml.
                var downloadRequestSoapFile = GetDownloadRequestSoapFile(receiver);
                var downloadResponseSoapFile = GetDownloadResponseSoapFile(receiver);
                var webService = engine.BuildSecuredWebService(downloadRequestSoapFile, downloadResponseSoapFile);

                var downloadRequest = GetDownloadRequestBuilder().Invoke(requestContext, downloadDomainIdentification);
                var downloadDocument = downloadRequest.GetResponseDocument(webService, false);
                // The answer document is parsed with the same response factory that later reloads
                // saved responses.
                var downloadResponse = GetDownloadResponseFactory().Invoke(downloadDocument);

                // Both XML names are computed before their savers are added, so the request and
                // the response of one attempt share the same number.
                var downloadRequestXmlFile = GetDownloadRequestXmlFile(receiver);
                var downloadRequestSaver = new MessageSaver<DownloadRequest>(downloadRequestXmlFile, downloadRequest);
                downloadRequestSaver.Save();
                downloadRequestSavers.Add(downloadRequestSaver);
                downloadRequestSoapFiles.Add(downloadRequestSoapFile);

                var downloadResponseXmlFile = GetDownloadResponseXmlFile(receiver);
                var downloadResponseSaver = new MessageSaver<DownloadResponse>(downloadResponseXmlFile, downloadResponse);
                downloadResponseSaver.Save();
                downloadResponseSavers.Add(downloadResponseSaver);
                downloadResponseSoapFiles.Add(downloadResponseSoapFile);

                // A success moves the case to DataDownloaded and an error sets IsError; a result
                // with neither leaves state and flag unchanged.
                if (downloadResponse.SalaryResult.Success != null)
                {
                    CurrentState = CaseState.DataDownloaded;
                }
                else if (downloadResponse.SalaryResult.Error != null)
                {
                    IsError = true;
                }

                // Serializing per receiver persists each attempt's file names and the current
                // state before the next request is sent.
                Serialize();
            }
        }

        public void IntegrateData(BrirelioCaseManager manager)
        {
            if (!IsStateValidForIntegration())
            {
                throw new InvalidOperationException("Invalid state");
            }

            // Test cases skip the actual integration but still end as done, with the end time set
            // and the state DataIntegrated.
            if (!IsTestCase)
            {
                Integrate(manager);
            }

            IsDone = true;
            EndTime = DateTime.Now;
            CurrentState = CaseState.DataIntegrated;
            Serialize();
        }

        /// <summary>
        /// Repeats the integration of the last response without changing the state, the end time or
        /// the done flag.
        /// </summary>
        public void ReintegrateData(BrirelioCaseManager manager)
        {
            if (!IsStateValidForReintegration())
            {
                throw new InvalidOperationException("Invalid state");
            }

            if (!UploadRequest.IsTestCase)
            {
                Integrate(manager);
            }
        }

        /// <summary>
        /// Writes the summary for the last download response, passing the writer both the employees
        /// taken from the upload request's company and softwareEmployees.
        /// </summary>
        public void GenerateSummaryFile(BrirelioCaseManager manager, IEnumerable<Data.Employee> softwareEmployees)
        {
            if (!IsStateValidForSummaryFileGeneration())
            {
                throw new InvalidOperationException("Invalid state");
            }

            if (!IsCaseTypeValidForSummaryFileGeneration())
            {
                throw new InvalidOperationException("Invalid case type");
            }

            var file = manager.SummaryFile;
            var request = UploadRequest;
            // Only the most recent attempt counts when several receivers were downloaded.
            var response = GetDownloadResponseData().Last();

            var caseType = Type;
            var company = Data.Company.FromModel(request.SalaryDeclaration.Company);
            // The direct cast throws if the last result is not a success.
            var salaryResult = (Data.SalaryResultSuccess) response.SalaryResult;
            var institutionEmployees = Data.Employee.FromCompany(request.SalaryDeclaration.Company);

            SummaryFileWriter.WriteSummaryFile(
                file,
                caseType,
                company,
                salaryResult,
                institutionEmployees,
                softwareEmployees);
        }


        /// <summary>
        /// Keys written beside each serialized value and read back under the same key by the
        /// reading constructor.
        /// </summary>
        private static class Strings
        {
            public const string NbDownloadAttempts = "Nb download attempts";
            public const string DownloadRequestFile = "Download request file";
            public const string DownloadRequestSoapFile = "Download request soap file";
            public const string DownloadResponseFile = "Download response file";
            public const string DownloadResponseSoapFile = "Download request soap file";
        }

        /// <summary>
        /// Read-only views over the live lists; the file-name helpers use their counts to number
        /// the next attempt.
        /// </summary>
        internal ReadOnlyCollection<MessageSaver<DownloadRequest>> DownloadRequestSavers
        {
            get
            {
                return downloadRequestSavers.AsReadOnly();
            }
        }

        internal ReadOnlyCollection<MessageSaver<DownloadResponse>> DownloadResponseSavers
        {
            get
            {
                return downloadResponseSavers.AsReadOnly();
            }
        }

        /// <summary>
        /// Subclasses build the download request for one receiver from the upload's request context
        /// and that receiver's domain identification.
        /// </summary>
        protected abstract Func<RequestContext, DomainIdentification, DownloadRequest> GetDownloadRequestBuilder();

        /// <summary>
        /// Joins prefix, number and suffix, formatting the number in invariant culture so the
        /// digits never depend on the machine culture; prefix download_response_ plus receiver
        /// part, nb 3 and suffix .xml give download_response_ plus receiver part followed by 3.xml
        /// inside folder.
        /// </summary>
        private static FileInfo GetFileName(
            DirectoryInfo folder,
            string prefix,
            int nb,
            string suffix)
        {
            var fileName =
                prefix +
                nb.ToString(CultureInfo.InvariantCulture) +
                suffix;

            return folder.GetFile(fileName);
        }

        /// <summary>
        /// Appends the number and an underscore to the prefix and hands the result to the
        /// three-argument overload, which completes the name with suffix.
        /// </summary>
        private static FileInfo GetFileNameWithTicks(
            DirectoryInfo folder,
            string prefix,
            int nb,
            string suffix)
        {
            var prefixWithNb =
                prefix +
                nb.ToString(CultureInfo.InvariantCulture) +
                "_";

            return GetFileNameWithTicks(folder, prefixWithNb, suffix);
        }

        /// <summary>
        /// Putting the receiver id's path form in the prefix keeps the files of different receivers
        /// apart in the same case folder.
        /// </summary>
        private static string GetFileNamePrefixForReceiver(string prefix, IReceiver receiver)
        {
            return prefix + receiver.ReceiverId.ToPathPart() + "_";
        }

        /// <summary>
        /// Integrates only the last download response. A success whose status is BvgLppSuccess is
        /// written as an integration file, any other success is copied as it is, and a non-success
        /// status throws.
        /// </summary>
        private void Integrate(BrirelioCaseManager manager)
        {
            var responseSaver = downloadResponseSavers.Last();
            var response = responseSaver.GetMessage();

            var salaryResult = response.SalaryResult;
            var status = salaryResult.Status;

            var success = status as IResultSuccess;
            if (success != null)
            {
                var bvgSuccess = status as BvgLppSuccess;
                if (bvgSuccess != null)
                {
                    IntegrateBvgLpp(manager, response);
                }
                else
                {
                    IntegrateOther(manager, responseSaver);
                }
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Copies the saver's file to a new output file that the manager names from that file's
        /// path and the receiver id. If copying fails, a partly written output is deleted, any
        /// error from the delete is swallowed, and the original exception is rethrown.
        /// </summary>
        private void IntegrateOther(BrirelioCaseManager manager, MessageSaver<DownloadResponse> responseSaver)
        {
            var soapFile = responseSaver.File;
            var response = responseSaver.GetMessage();

            var receiver = response.SalaryResult.Value;
            var outputFile = manager.GetNewOutputFile(soapFile.FullName, receiver.ReceiverId);

            try
            {
                File.Copy(soapFile.FullName, outputFile.FullName);
            }
            catch (Exception)
            {
                try
                {
                    if (outputFile.Exists)
                    {
                        outputFile.Delete();
                    }
                }
                catch (Exception)
                {
                    // ignored
                }

                throw;
            }
        }

        /// <summary>
        /// Uses the last soap file, which belongs to the last response by index, and writes an
        /// integration file tagged with the case Id. On failure, the output is removed as in
        /// IntegrateOther and the exception rethrown.
        /// </summary>
        private void IntegrateBvgLpp(BrirelioCaseManager manager, DownloadResponse response)
        {
            var soapFile = downloadResponseSoapFiles.Last();

            var data = Data.DownloadResponse.FromModel(response, soapFile);
            var salaryResult = data.SalaryResult;

            var outputFile = manager.GetNewBvgLppOutputFile();

            try
            {
                IntegrationFileWriter.WriteIntegrationFile(outputFile, Id, salaryResult);
            }
            catch (Exception)
            {
                try
                {
                    if (outputFile.Exists)
                    {
                        outputFile.Delete();
                    }
                }
                catch (Exception)
                {
                    // ignored
                }

                throw;
            }
        }

        /// <summary>
        /// Plain numbered name for the saved message XML; the soap files below use the ticks
        /// variant of the naming helper instead.
        /// </summary>
        private FileInfo GetDownloadRequestXmlFile(IReceiver receiver)
        {
            var fileNamePrefix = GetFileNamePrefixForReceiver("download_request_", receiver);
            return GetFileName(Folder, fileNamePrefix, DownloadRequestSavers.Count + 1, ".xml");
        }

        private FileInfo GetDownloadResponseXmlFile(IReceiver receiver)
        {
            var fileNamePrefix = GetFileNamePrefixForReceiver("download_response_", receiver);
            return GetFileName(Folder, fileNamePrefix, DownloadResponseSavers.Count + 1, ".xml");
        }

        private FileInfo GetDownloadRequestSoapFile(IReceiver receiver)
        {
            var fileNamePrefix = GetFileNamePrefixForReceiver("download_request_", receiver);
            return GetFileNameWithTicks(Folder, fileNamePrefix, DownloadRequestSavers.Count + 1, ".soap.xml");
        }

        private FileInfo GetDownloadResponseSoapFile(IReceiver receiver)
        {
            var fileNamePrefix = GetFileNamePrefixForReceiver("download_response_", receiver);
            return GetFileNameWithTicks(Folder, fileNamePrefix, DownloadResponseSavers.Count + 1, ".soap.xml");
        }
    }
}
