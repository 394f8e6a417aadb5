/*
 * Runs a one-way upload case: it sends an upload request once, then polls a status service on a
 * one-shot timer until the job reports finished, moving CurrentState through DataSent,
 * DataProcessing, DataUploaded and DataReleased. Each web call records its SOAP request/response
 * files and XML message savers in the case folder. Those file references are serialized as
 * key/value tuples, so the first constructor can rebuild a case from them. Calls must follow the
 * order UploadData, AcceptData (which starts polling), then ReleaseData once polling reaches
 * DataUploaded; cases below V4 carry only an upload request SOAP file and a status response pair,
 * and cannot upload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Case
{
    public abstract class AbstractOneWayCase : AbstractCase
    {
        /// <summary>
        /// Rebuilds a saved case; the keys are read in the same order GetDataSets writes them for
        /// each version branch, so the two methods must be changed in step.
        /// </summary>
        internal AbstractOneWayCase(IBrirelioEngineFactory engineFactory, DirectoryInfo folder, IEnumerator<Tuple<string, string>> data, int? revision)
            : base(engineFactory, folder, data, revision)
        {
            // Below V4 the entry stored under UploadResponseFile is parsed as a status response,
            // and UploadResponseSoapFile fills uploadStatusResponseSoapFile; UploadResponseSaver
            // and the status request fields stay null.
            if (Version < BrirelioVersion.V4)
            {
                this.uploadRequestSoapFile = Helper.DeserializeOptionalFileInfo(folder, Strings.UploadRequestSoapFile, data);
                this.UploadStatusResponseSaver = Helper.DeserializeOptionalMessageSaver(folder, Strings.UploadResponseFile, data, this.GetUploadStatusResponseFactory());
                this.uploadStatusResponseSoapFile = Helper.DeserializeOptionalFileInfo(folder, Strings.UploadResponseSoapFile, data);
            }
            else
            {
                this.uploadRequestSoapFile = Helper.DeserializeOptionalFileInfo(folder, Strings.UploadRequestSoapFile, data);
                this.UploadResponseSaver = Helper.DeserializeOptionalMessageSaver(folder, Strings.UploadResponseFile, data, this.GetUploadResponseFactory());
                this.uploadResponseSoapFile = Helper.DeserializeOptionalFileInfo(folder, Strings.UploadResponseSoapFile, data);
                this.UploadStatusRequestSaver = Helper.DeserializeOptionalMessageSaver(folder, Strings.UploadStatusRequestFile, data, this.GetUploadStatusRequestFactory());
                this.uploadStatusRequestSoapFile = Helper.DeserializeOptionalFileInfo(folder, Strings.UploadStatusRequestSoapFile, data);
                this.UploadStatusResponseSaver = Helper.DeserializeOptionalMessageSaver(folder, Strings.UploadStatusResponseFile, data, this.GetUploadStatusResponseFactory());
                this.uploadStatusResponseSoapFile = Helper.DeserializeOptionalFileInfo(folder, Strings.UploadStatusResponseSoapFile, data);
            }
        }

        /// <summary>
        /// Starts a fresh case: every saver and SOAP file field stays null until UploadData and
        /// GetStatus fill them.
        /// </summary>
        internal AbstractOneWayCase(IBrirelioEngineFactory engineFactory, DirectoryInfo folder, DateTime startTime, Model.UploadRequest request, Data.ISubstitution substitution)
            : base(engineFactory, folder, startTime, request, substitution)
        {
        }

        /// <summary>
        /// Derived classes supply the parsers that turn response XML into model objects; they are
        /// used both when reloading saved files and right after live web calls.
        /// </summary>
        protected abstract Func<XDocument, Model.UploadResponse> GetUploadResponseFactory();
        protected abstract Func<XDocument, Model.UploadStatusRequest> GetUploadStatusRequestFactory();
        protected abstract Func<XDocument, Model.UploadStatusResponse> GetUploadStatusResponseFactory();
        /// <summary>
        /// Builds the status request from the original upload request and its response; GetStatus
        /// calls it again on every poll.
        /// </summary>
        protected abstract Func<Model.UploadRequest, Model.UploadResponse, Model.UploadStatusRequest> GetUploadStatusRequestBuilder();

        internal Quanotra.Brirelio.Engine.Message.MessageSaver<Model.UploadResponse> UploadResponseSaver
        {
            get;
            set;
        }

        internal Quanotra.Brirelio.Engine.Message.MessageSaver<Model.UploadStatusRequest> UploadStatusRequestSaver
        {
            get;
            set;
        }

        internal Quanotra.Brirelio.Engine.Message.MessageSaver<Model.UploadStatusResponse> UploadStatusResponseSaver
        {
            get;
            set;
        }

        /// <summary>
        /// This class's entries are appended after the base entries, so the base data always comes
        /// first in the serialized sequence.
        /// </summary>
        protected override IEnumerable<Tuple<string, string>> GetSerializationData()
        {
            return base.GetSerializationData().Concat(this.GetSerializationDataHelper());
        }

        private IEnumerable<Tuple<string, string>> GetSerializationDataHelper()
        {
            foreach (var data in this.GetDataSets().SelectMany(x => x))
            {
                yield return data;
            }
        }

        /// <summary>
        /// Each GetData call yields one group of tuples; below V4 the status response saver is
        /// written under the UploadResponseFile key, mirroring the constructor.
        /// </summary>
        private IEnumerable<IEnumerable<Tuple<string, string>>> GetDataSets()
        {
            if (Version < BrirelioVersion.V4)
            {
                yield return Helper.GetData(Strings.UploadRequestSoapFile, this.uploadRequestSoapFile);
                yield return Helper.GetData(Strings.UploadResponseFile, this.UploadStatusResponseSaver);
                yield return Helper.GetData(Strings.UploadResponseSoapFile, this.uploadStatusResponseSoapFile);
            }
            else
            {
                yield return Helper.GetData(Strings.UploadRequestSoapFile, this.uploadRequestSoapFile);
                yield return Helper.GetData(Strings.UploadResponseFile, this.UploadResponseSaver);
                yield return Helper.GetData(Strings.UploadResponseSoapFile, this.uploadResponseSoapFile);
                yield return Helper.GetData(Strings.UploadStatusRequestFile, this.UploadStatusRequestSaver);
                yield return Helper.GetData(Strings.UploadStatusRequestSoapFile, this.uploadStatusRequestSoapFile);
                yield return Helper.GetData(Strings.UploadStatusResponseFile, this.UploadStatusResponseSaver);
                yield return Helper.GetData(Strings.UploadStatusResponseSoapFile, this.uploadStatusResponseSoapFile);
            }
        }

        #region boolean state checking

        /// <summary>
        /// Upload is allowed only from the initial state, so a case is sent at most once unless its
        /// state is reset elsewhere.
        /// </summary>
        public override bool IsStateValidForUpload()
        {
            return !this.IsError && IsInitialState();
        }

        /// <summary>
        /// Accepting is allowed while sent or still processing, because GetStatus moves the case to
        /// DataProcessing on its first poll.
        /// </summary>
        public override bool IsStateValidForDataAccept()
        {
            return !this.IsError && (this.CurrentState == CaseState.DataSent || this.CurrentState == CaseState.DataProcessing);
        }

        public override bool IsStateValidForDataRelease()
        {
            return !this.IsError && this.CurrentState == CaseState.DataUploaded;
        }

        public override bool IsStateValidForSubstitution()
        {
            // Substitution is allowed from DataProcessing onwards, relying on the ordinal
            // ordering of the CaseState values.
            return !this.IsError && !this.IsSubstituted && this.CurrentState >= CaseState.DataProcessing;
        }

        /// <summary>
        /// DataReleased is reached either by ReleaseData or directly by GetStatus when no states
        /// remain to complete.
        /// </summary>
        public override bool IsStateValidForFinish()
        {
            return !this.IsError && !this.IsSubstituted && this.CurrentState == CaseState.DataReleased;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Null until a saver exists, i.e. before upload, or always for cases below V4.
        /// </summary>
        public Model.UploadResponse UploadResponse
        {
            get { return this.UploadResponseSaver == null ? null : this.UploadResponseSaver.GetMessage(); }
        }

        public Model.UploadStatusRequest UploadStatusRequest
        {
            get { return this.UploadStatusRequestSaver == null ? null : this.UploadStatusRequestSaver.GetMessage(); }
        }

        public Model.UploadStatusResponse UploadStatusResponse
        {
            get { return this.UploadStatusResponseSaver == null ? null : this.UploadStatusResponseSaver.GetMessage(); }
        }

        public FileInfo UploadStatusResponseSoapFile
        {
            get { return this.uploadStatusResponseSoapFile; }
        }

        /// <summary>
        /// Keys off the saver rather than the message, and passes the stored upload response SOAP
        /// file along with the model.
        /// </summary>
        public Data.UploadResponse GetUploadResponseData()
        {
            if (this.UploadResponseSaver != null)
            {
                return Data.UploadResponse.FromModel(this.UploadResponse, this.uploadResponseSoapFile);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Combines the latest status response with the base UploadRequest and the SOAP file of the
        /// most recent poll.
        /// </summary>
        public Data.UploadStatusResponse GetStatusResponseData()
        {
            var model = this.UploadStatusResponse;

            if (model != null)
            {
                return Data.UploadStatusResponse.FromModel(model, this.UploadRequest, this.uploadStatusResponseSoapFile);
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region Web service request methods

        /// <summary>
        /// The state becomes DataSent and is serialized only after the send returns; if UploadData
        /// throws, the case keeps its initial state and nothing is saved by this method.
        /// </summary>
        public void UploadData()
        {
            if (!IsStateValidForUpload())
            {
                throw new InvalidOperationException("Invalid state");
            }

            var request = this.UploadRequest;
            var engine = this.EngineFactory.CreateEngine(request.Version);

            this.UploadData(engine, request);
            this.CurrentState = CaseState.DataSent;

            this.Serialize();
        }

        /// <summary>
        /// The unlocked check skips the lock once a timer exists; the else branch is reached only
        /// when another thread created the timer between that check and the lock. After the field
        /// is set, later calls return without doing anything.
        /// </summary>
        public void AcceptData()
        {
            if (IsStateValidForDataAccept() && this.getStatusTimer == null)
            {
                //	Die non-liner case state machine sorgt für die Aktualisierung der
                //	einzelnen Teilschritte (siehe GetStatus)
                lock (this)
                {
                    if (this.getStatusTimer == null)
                    {
                        this.getStatusTimer = this.CreateGetStatusTimer();
                    }
                    else
                    {
                        this.PulseStatusTimer();
                    }
                }
            }
        }

        /// <summary>
        /// Only flips the state and saves it; no web call is made here.
        /// </summary>
        public void ReleaseData()
        {
            if (!IsStateValidForDataRelease())
            {
                throw new InvalidOperationException("Invalid state");
            }

            this.CurrentState = CaseState.DataReleased;
            this.Serialize();
        }

        #endregion

        #region Loading and Saving

        /// <summary>
        /// After the base class loads its data, the status response message is reloaded as well.
        /// </summary>
        public override void Load()
        {
            base.Load();

            if (this.UploadStatusResponseSaver != null)
            {
                this.UploadStatusResponseSaver.Load();
            }
        }

        /// <summary>
        /// Mirrors Load: the base cache is cleared first, then the status response saver's cache.
        /// </summary>
        public override void ClearCache()
        {
            base.ClearCache();

            if (this.UploadStatusResponseSaver != null)
            {
                this.UploadStatusResponseSaver.ClearCache();
            }
        }

        #endregion

        #region Sets

        /// <summary>
        /// Reads ResponseContext from UploadResponse without a null check, so this needs a
        /// completed V4 upload.
        /// </summary>
        public override Data.ISubstitution CreateSubstitution()
        {
            var response = this.UploadResponse;

            Model.ISubstitution model = response.ResponseContext.CreateSubstitution();

            return Data.Substitution.FromModel(model);
        }

        #endregion

        /// <summary>
        /// Exposes the request SOAP file recorded by UploadData, or by the constructor when
        /// loading.
        /// </summary>
        protected override FileInfo UploadRequestSoapFile { get { return this.uploadRequestSoapFile; } }

        #region File names

        /// <summary>
        /// SOAP files get a ticks-stamped name through GetFileNameWithTicks, while the XML message
        /// files below use fixed names, so each poll reuses the same upload_status_*.xml names.
        /// </summary>
        protected FileInfo GetUploadRequestSoapFile()
        {
            return AbstractCase.GetFileNameWithTicks(this.Folder, "upload_request_", ".soap.xml");
        }

        private FileInfo GetUploadResponseSoapFile()
        {
            return AbstractCase.GetFileNameWithTicks(this.Folder, "upload_response_", ".soap.xml");
        }

        private FileInfo GetUploadResponseXmlFile()
        {
            return Quanotra.DirectoryInfoExtensions.GetFile(this.Folder, "upload_response.xml");
        }

        private FileInfo GetUploadStatusRequestSoapFile()
        {
            return AbstractCase.GetFileNameWithTicks(this.Folder, "upload_status_request_", ".soap.xml");
        }

        private FileInfo GetUploadStatusRequestXmlFile()
        {
            return Quanotra.DirectoryInfoExtensions.GetFile(this.Folder, "upload_status_request.xml");
        }

        private FileInfo GetUploadStatusResponseSoapFile()
        {
            return AbstractCase.GetFileNameWithTicks(this.Folder, "upload_status_response_", ".soap.xml");
        }

        private FileInfo GetUploadStatusResponseXmlFile()
        {
            return Quanotra.DirectoryInfoExtensions.GetFile(this.Folder, "upload_status_response.xml");
        }

        #endregion

        #region Timer Methods

        /// <summary>
        /// The timer is created without a schedule and then fired once at due time 0 with an
        /// infinite period, making it one-shot; GetStatus re-arms it through ArmStatusTimer after
        /// each pending poll.
        /// </summary>
        private System.Threading.Timer CreateGetStatusTimer()
        {
            var timer = new System.Threading.Timer(_ => this.GetStatus());

            //	Warte nicht auf time-out, sondern gib's sofort ein mal aus.
            timer.Change(0, System.Threading.Timeout.Infinite);

            return timer;
        }

        private void PulseStatusTimer()
        {
            // Jetzt gleich erledigen
            this.getStatusTimer.Change(0, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Schedules a single further callback after StatusTimerPeriod (10000 ms); the infinite
        /// period keeps it from repeating by itself.
        /// </summary>
        private void ArmStatusTimer()
        {
            this.getStatusTimer.Change(Constants.StatusTimerPeriod, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Called from GetStatus when the job finishes or a poll throws; the field keeps its
        /// reference, so AcceptData will not create a new timer afterwards.
        /// </summary>
        private void DisposeStatusTimer()
        {
            this.getStatusTimer.Dispose();
        }

        #endregion

        /// <summary>
        /// Below V4 this throws NotSupportedException before any file name is created or any
        /// service is built.
        /// </summary>
        private Model.UploadResponse UploadData(IBrirelioEngine engine, Model.UploadRequest request)
        {
            if (Version < BrirelioVersion.V4)
            {
                throw new NotSupportedException();
            }

            {
				//	Versuche, die Daten an die Brirelio-Anlieferungsdienste zu senden:

                var requestFile = this.GetUploadRequestSoapFile();
                var responseFile = this.GetUploadResponseSoapFile();

                var service = engine.BuildSecuredWebService(requestFile, responseFile);
                var xml = request.GetResponseDocument(service, true);

                // The response is parsed before any field is touched, so a failed send or parse
                // leaves the stored files and savers unchanged.
                var response = this.GetUploadResponseFactory()(xml);

                //	Verbindung mit UploadResponse/ResponseContext ID

                this.DeclarationId = response.ResponseContext.DeclarationId;

                //	Speichere die Anfrage und Antwort auf dem Disk, damit wir die Antwort zu
                //	einem späteren Zeitpunkt verarbeiten können :

                //	Speichere die uploadRequestSoapFile (Request) und uploadResponseSoapFile (Response)

                this.uploadRequestSoapFile = requestFile;
                this.uploadResponseSoapFile = responseFile;

                // UploadRequestSaver comes from the base class; both messages are saved after the
                // fields are set, and the caller then serializes the new references.
                this.UploadResponseSaver = new Quanotra.Brirelio.Engine.Message.MessageSaver<Model.UploadResponse>(this.GetUploadResponseXmlFile(), response);

                this.UploadRequestSaver.Save();
                this.UploadResponseSaver.Save();

                return response;
            }
        }

        /// <summary>
        /// Timer callback, run on a thread-pool thread. Each poll sets DataProcessing first.
        /// Finished with valid data and no states left gives DataReleased; finished with states
        /// left gives DataUploaded; a finished job that fails validation stays DataProcessing with
        /// IsSuccess false and no further polls.
        /// </summary>
        private Model.UploadStatusResponse GetStatus()
        {
            try
            {
                //	Aktualisiere den aktuellen Zustand aller versendeten Requests:

                var uploadRequest = this.UploadRequest;
                var uploadResponse = this.UploadResponse;
                var engine = this.EngineFactory.CreateEngine(uploadRequest.Version);
                var request = this.GetUploadStatusRequestBuilder()(uploadRequest, uploadResponse);
                var response = this.GetStatus(engine, request);

                // Set on every poll, so AcceptData stays valid while the job is pending.
                this.CurrentState = CaseState.DataProcessing;

                // Polling stops here: the timer is disposed before the result is validated, so no
                // further callback follows.
                if (response.JobFinished)
                {
                    this.DisposeStatusTimer();

                    var isValidSdoneMessage = response.ValidateJobFinished();

                    this.IsSuccess = isValidSdoneMessage;

                    if (this.IsSuccess)
                    {
                        if (this.ShouldSkipDataRelease(response) == true)
                        {
                            // Process already completed => no need for manual data release
                            this.CurrentState = CaseState.DataReleased;
                        }
                        else
                        {

                            this.CurrentState = CaseState.DataUploaded;
                        }
                    }
                }
                else
                {
                    var isValidPendingMessage = response.ValidateJobPending();

                    this.IsSuccess = isValidPendingMessage;

                    // Re-armed even when pending validation fails, so polling goes on with
                    // IsSuccess false.
                    this.ArmStatusTimer();
                }

                // Saves the new state and the SOAP/XML references that GetStatus(engine, request)
                // just replaced.
                this.Serialize();

                return response;
            }
            catch (Exception e)
            {
                // Any failure, including a parse error or a missing UploadResponse, stops polling
                // and marks the case as errored; the catch does not call Serialize.
                this.DisposeStatusTimer();

                this.IsError = true;
                this.Exception = e;
                return null;
            }
        }

        /// <summary>
        /// Determines whether the data release step can be skipped.
        /// </summary>
        /// <returns><c>true</c> if there are no states left to complete, <c>false</c> otherwise.</returns>
        /// <param name="response">Response.</param>
        private bool ShouldSkipDataRelease(Model.UploadStatusResponse response)
        {
            var statesToComplete = response.StatesToComplete;
            return statesToComplete.Any() == false;
        }

        /// <summary>
        /// Like UploadData but with false passed to GetResponseDocument; each poll replaces the
        /// status SOAP files and savers, so only the latest status exchange is referenced and
        /// serialized.
        /// </summary>
        private Model.UploadStatusResponse GetStatus(IBrirelioEngine engine, Model.UploadStatusRequest request)
        {
            var uploadRequestSoapFile = this.GetUploadStatusRequestSoapFile();
            var uploadResponseSoapFile = this.GetUploadStatusResponseSoapFile();

            var service = engine.BuildSecuredWebService(uploadRequestSoapFile, uploadResponseSoapFile);
            var xml = request.GetResponseDocument(service, false);

            var response = this.GetUploadStatusResponseFactory()(xml);

            //	Speichere die Anfrage und Antwort auf dem Disk, damit wir die Antwort zu
            //	einem späteren Zeitpunkt verarbeiten können :

            this.uploadStatusRequestSoapFile = uploadRequestSoapFile;
            this.uploadStatusResponseSoapFile = uploadResponseSoapFile;

            this.UploadStatusRequestSaver = new Quanotra.Brirelio.Engine.Message.MessageSaver<Model.UploadStatusRequest>(this.GetUploadStatusRequestXmlFile(), request);
            this.UploadStatusResponseSaver = new Quanotra.Brirelio.Engine.Message.MessageSaver<Model.UploadStatusResponse>(this.GetUploadStatusResponseXmlFile(), response);

            this.UploadStatusRequestSaver.Save();
            this.UploadStatusResponseSaver.Save();

            return response;
        }

        /// <summary>
        /// The lock matches the one in AcceptData, so disposal cannot interleave with timer
        /// creation.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (this)
                {
                    if (this.getStatusTimer != null)
                    {
                        this.getStatusTimer.Dispose();
                    }
                }
            }

            base.Dispose(disposing);
        }

        private static class Constants
        {
            /// <summary>
            /// Milliseconds between status polls, i.e. 10 seconds.
            /// </summary>
            public const int StatusTimerPeriod = 10000;
        }

        /// <summary>
        /// Keys for the serialized tuples; the same constants are used for writing and reading, so
        /// renaming one changes what existing saved data is looked up under.
        /// </summary>
        private static class Strings
        {
            public const string UploadRequestSoapFile = "Upload request soap file";

            public const string UploadResponseFile = "Upload response file";
            public const string UploadResponseSoapFile = "Upload response soap file";

            public const string UploadStatusRequestFile = "Upload status request file";
            public const string UploadStatusRequestSoapFile = "Upload status request soap file";

            public const string UploadStatusResponseFile = "Upload status response file";
            public const string UploadStatusResponseSoapFile = "Upload status response soap file";
        }

        /// <summary>
        /// Null until the first AcceptData; guarded by lock(this) in AcceptData and Dispose.
        /// </summary>
        private System.Threading.Timer getStatusTimer;
        private FileInfo uploadRequestSoapFile;
        private FileInfo uploadResponseSoapFile;
        private FileInfo uploadStatusRequestSoapFile;
        private FileInfo uploadStatusResponseSoapFile;
    }
}
