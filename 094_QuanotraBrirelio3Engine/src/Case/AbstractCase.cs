/*
 * Keeps the saved state of one case folder: its start time, its end receiver, a set of flags and
 * an upload request stored as XML. A new case comes from CreateCase, which stamps the request,
 * saves upload_request.xml and then writes case.txt. An existing case comes from Read, which
 * parses case.txt as ordered key/value tuples and picks the subclass from the leading Type field;
 * that subclass then runs the reading constructor. Finish and NotifyThatCaseHasBeenSubstituted
 * check a virtual precondition, change the flags and rewrite case.txt through GetData. Subclasses
 * supply the type, the request factory, the SOAP file and the state after finishing.
 */
using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.Engine.Message;
using Quanotra.Brirelio3.ToolBox;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Case
{
    public abstract class AbstractCase
    {
        private readonly DirectoryInfo folder;

        private readonly DateTime startTime;

        private readonly EndReceiver endReceiver;

        private readonly MessageSaver<AbstractUploadRequest> uploadRequest;

        /// <summary>
        /// Builds a brand-new case. All flags start cleared, and a null BrirelioId means no id has
        /// been assigned yet.
        /// </summary>
        internal AbstractCase(DirectoryInfo folder, DateTime startTime, MessageSaver<AbstractUploadRequest> uploadRequest)
        {
            this.folder = folder;
            this.startTime = startTime;
            this.uploadRequest = uploadRequest;

            // Single() throws unless the stored upload request names exactly one end receiver, so
            // a request with zero or several receivers cannot become a case.
            this.endReceiver = this.uploadRequest.GetMessage().GetEndReceivers().Single();
            this.BrirelioId = null;
            this.IsSubstituted = false;
            this.IsDone = false;
            this.EndTime = null;
            this.IsError = false;
        }

        /// <summary>
        /// Rebuilds a case from case.txt. Read has already consumed the Type tuple, so parsing
        /// starts at the start time. Each ParseNext call receives the key that GetData wrote at
        /// that position, so the two methods must keep the same field order.
        /// </summary>
        internal AbstractCase(DirectoryInfo folder, IEnumerator<Tuple<string, string>> data)
        {
            var startTime = data.ParseNextDateTime(Strings.StartTime);

            var endReceiverType = data.ParseNextEnum<EndReceiverType>(Strings.EndReceiverType);
            EndReceiver endReceiver;
            switch (endReceiverType)
            {
                case EndReceiverType.CantonalTaxAdministration:
                    // Optional values are stored as a flag followed by the value only when the
                    // flag is true. For example, a receiver without a canton produces just "End
                    // receiver has canton" false and no canton tuple.
                    Canton? canton = null;
                    var hasCanton = data.ParseNextBool(Strings.EndReceiverHasCanton);
                    if (hasCanton)
                    {
                        canton = data.ParseNextEnum<Canton>(Strings.EndReceiverCanton);
                    }
                    endReceiver = new EndReceiverCantonalTaxAdministration(canton);
                    break;
                case EndReceiverType.Insurance:
                    var kind = data.ParseNextEnum<EndReceiverInsuranceKind>(Strings.EndReceiverKind);
                    string name = null;
                    var hasName = data.ParseNextBool(Strings.EndReceiverHasName);
                    if (hasName)
                    {
                        name = data.ParseNextString(Strings.EndReceiverName);
                    }
                    endReceiver = new EndReceiverInsurance(name, kind);
                    break;
                case EndReceiverType.SwissFederalStatisticalOffice:
                    endReceiver = new EndReceiverSwissFederalStatisticalOffice();
                    break;
                // A receiver type without a case here cannot be loaded, and GetData cannot write
                // it either.
                default:
                    throw new NotImplementedException();
            }

            var hasBrirelioId = data.ParseNextBool(Strings.HasBrirelioId);
            String brirelioId = null;
            if (hasBrirelioId)
            {
                brirelioId = data.ParseNextString(Strings.BrirelioId);
            }

            // The end time tuple appears only when the case is done, mirroring the IsDone branch
            // in GetData.
            var isDone = data.ParseNextBool(Strings.IsDone);
            DateTime? endTime = null;
            if (isDone)
            {
                endTime = data.ParseNextDateTime(Strings.EndTime);
            }

            var isError = data.ParseNextBool(Strings.IsError);

            var isSubstituted = data.ParseNextBool(Strings.IsSubstituted);

            // Only the file name is saved, and it is resolved against the folder passed in here.
            var uploadRequestFileName = data.ParseNextString(Strings.UploadRequestFile);
            var uploadRequestFile = Tools.GetFileInfo(folder, uploadRequestFileName);
            // This virtual call runs before the subclass constructor body, so an override must not
            // rely on fields that its own constructor sets.
            Func<XDocument, AbstractUploadRequest> uploadRequestInstanceCreator = GetUploadRequestInstanceCreator();
            var uploadRequest = new MessageSaver<AbstractUploadRequest>(uploadRequestInstanceCreator, uploadRequestFile);

            this.folder = folder;
            this.startTime = startTime;
            this.endReceiver = endReceiver;
            this.BrirelioId = brirelioId;
            this.IsDone = isDone;
            this.EndTime = endTime;
            this.IsError = isError;
            this.IsSubstituted = isSubstituted;
            this.uploadRequest = uploadRequest;
        }

        public DirectoryInfo Folder
        {
            get { return this.folder; }
        }

        public DateTime StartTime
        {
            get { return this.startTime; }
        }

        public EndReceiver EndReceiver
        {
            get { return this.endReceiver; }
        }

        /// <summary>
        /// Null means no id. GetData writes a presence flag so that null survives a round trip.
        /// </summary>
        public string BrirelioId { get; protected set; }

        public bool IsDone { get; protected set; }

        /// <summary>
        /// Set together with IsDone by Finish and by the reading constructor. GetData relies on it
        /// being non-null whenever IsDone is true.
        /// </summary>
        public DateTime? EndTime { get; protected set; }

        public bool IsError { get; protected set; }

        /// <summary>
        /// Private setter: the flag changes only through NotifyThatCaseHasBeenSubstituted.
        /// </summary>
        public bool IsSubstituted { get; private set; }

        internal MessageSaver<AbstractUploadRequest> UploadRequest
        {
            get { return this.uploadRequest; }
        }

        public abstract CaseType Type { get; }

        protected abstract Func<XDocument, AbstractUploadRequest> GetUploadRequestInstanceCreator();

        /// <summary>
        /// GetUploadRequestData combines this SOAP file with the stored message.
        /// </summary>
        protected abstract FileInfo UploadRequestSoapFile { get; }

        public abstract bool IsInitialState();

        /// <summary>
        /// Forwards loading to the upload request saver; subclasses extend this for their own
        /// stored messages.
        /// </summary>
        public virtual void Load()
        {
            if (this.uploadRequest != null)
            {
                this.uploadRequest.Load();
            }
        }

        public virtual void ClearCache()
        {
            if (this.uploadRequest != null)
            {
                this.uploadRequest.ClearCache();
            }
        }

        /// <summary>
        /// Asks the stored request message to build its UploadRequest from the subclass's SOAP
        /// file.
        /// </summary>
        public UploadRequest GetUploadRequestData()
        {
            var uploadRequestFile = this.UploadRequestSoapFile;
            var uploadRequest = this.UploadRequest.GetMessage().GetUploadRequest(uploadRequestFile);
            return uploadRequest;
        }

        /// <summary>
        /// Checks first, then sets the flag and persists it. In the base class, a second call
        /// throws because the case is already substituted; overrides may add further conditions.
        /// </summary>
        public void NotifyThatCaseHasBeenSubstituted()
        {
            if (!this.IsStateValidForSubstitution())
            {
                throw new InvalidOperationException("Invalid state");
            }

            this.IsSubstituted = true;
            this.Write();
        }

        public virtual bool IsStateValidForSubstitution()
        {
            return !this.IsSubstituted;
        }

        /// <summary>
        /// Base rule: a case marked as error cannot be finished. The completion data is set first
        /// and saved last, so one write records everything.
        /// </summary>
        public void Finish()
        {
            if (!this.IsStateIsValidForFinish())
            {
                throw new InvalidOperationException("Invalid state");
            }

            this.IsDone = true;
            // Local time is used here, the same clock as the start time taken in CreateCase.
            this.EndTime = DateTime.Now;
            // Runs before Write, so any state the subclass changes here is saved in the same
            // case.txt.
            this.GoToStateAfterFinish();
            this.Write();
        }

        /// <summary>
        /// Overrides may tighten this, and Finish throws InvalidOperationException whenever it
        /// returns false.
        /// </summary>
        public virtual bool IsStateIsValidForFinish()
        {
            return !this.IsError;
        }

        /// <summary>
        /// Overwrites case.txt with the full current field list. Every state change calls this, so
        /// the file always holds the latest state.
        /// </summary>
        protected void Write()
        {
            var outputFile = GetCaseFile(this.Folder);
            var data = this.GetData();
            data.Serialize(outputFile);
        }

        protected abstract void GoToStateAfterFinish();

        /// <summary>
        /// Field order is the file format: Type, start time, end receiver with its optional canton
        /// or name, optional Brirelio id, done flag with optional end time, error, substitution and
        /// upload request file name. Overrides must append after these, because the reading
        /// constructor parses the base fields first.
        /// </summary>
        protected virtual IEnumerable<Tuple<string, string>> GetData()
        {
            // Type comes first because Read reads it before choosing which constructor parses the
            // rest.
            yield return TupleSerialization.CreateTupleForEnum(Strings.Type, this.Type);
            yield return TupleSerialization.CreateTupleForDateTime(Strings.StartTime, this.StartTime);

            var endReceiverType = this.endReceiver.Type;
            yield return TupleSerialization.CreateTupleForEnum(Strings.EndReceiverType, endReceiverType);
            switch (endReceiverType)
            {
                case EndReceiverType.CantonalTaxAdministration:
                    // These casts depend on each receiver class reporting the Type that matches
                    // its class.
                    var castedEndReceiver = (EndReceiverCantonalTaxAdministration)this.endReceiver;
                    var hasCanton = castedEndReceiver.Canton.HasValue;
                    yield return TupleSerialization.CreateTupleForBool(Strings.EndReceiverHasCanton, hasCanton);
                    if (hasCanton)
                    {
                        var canton = castedEndReceiver.Canton.Value;
                        yield return TupleSerialization.CreateTupleForEnum(Strings.EndReceiverCanton, canton);
                    }
                    break;
                case EndReceiverType.Insurance:
                    var endReceiver = (EndReceiverInsurance)this.endReceiver;
                    var kind = endReceiver.Kind;
                    yield return TupleSerialization.CreateTupleForEnum(Strings.EndReceiverKind, kind);
                    var hasName = endReceiver.Name != null;
                    yield return TupleSerialization.CreateTupleForBool(Strings.EndReceiverHasName, hasName);
                    if (hasName)
                    {
                        var name = endReceiver.Name;
                        yield return TupleSerialization.CreateTupleForString(Strings.EndReceiverName, name);
                    }
                    break;
                case EndReceiverType.SwissFederalStatisticalOffice:
                    break;
                default:
                    throw new NotImplementedException();
            }

            var hasBrirelioId = this.BrirelioId != null;
            yield return TupleSerialization.CreateTupleForBool(Strings.HasBrirelioId, hasBrirelioId);
            if (hasBrirelioId)
            {
                yield return TupleSerialization.CreateTupleForString(Strings.BrirelioId, this.BrirelioId);
            }

            yield return TupleSerialization.CreateTupleForBool(Strings.IsDone, this.IsDone);
            if (this.IsDone)
            {
                // Safe only while IsDone implies a set EndTime. Finish and the reading constructor
                // both keep that rule.
                yield return TupleSerialization.CreateTupleForDateTime(Strings.EndTime, this.EndTime.Value);
            }

            yield return TupleSerialization.CreateTupleForBool(Strings.IsError, this.IsError);

            yield return TupleSerialization.CreateTupleForBool(Strings.IsSubstituted, this.IsSubstituted);

            // Only the name is written. The reading constructor combines it with the case folder
            // again.
            var requestFileName = this.UploadRequest.File.Name;
            yield return TupleSerialization.CreateTupleForString(Strings.UploadRequestFile, requestFileName);
        }

        /// <summary>
        /// Each call writes a new file instead of appending. For example, a tick count of 123 gives
        /// failure_123.txt in the case folder.
        /// </summary>
        public void WriteFailureFile(string content)
        {
            var outputFile = GetFileNameWithTicks(this.Folder, "failure_", ".txt");
            File.WriteAllText(outputFile.FullName, content);
        }

        /// <summary>
        /// Loads case.txt from the folder and returns the matching subclass instance.
        /// </summary>
        public static AbstractCase Read(DirectoryInfo folder)
        {
            var caseFile = GetCaseFile(folder);
            var data = caseFile.Deserialize();
            AbstractCase result;
            using (var dataEnumerator = data.GetEnumerator())
            {
                // Consumed here, so the subclass constructor never sees the Type tuple.
                var caseType = dataEnumerator.ParseNextEnum<CaseType>(Strings.Type);
                var constructor = GetCaseConstructor(caseType);

                result = constructor(folder, dataEnumerator);
                // Called after the subclass has parsed all its fields, so tuples left over from a
                // format mismatch are caught at load time.
                dataEnumerator.EnsureIsAtEnd();
            }
            return result;
        }

        /// <summary>
        /// Every CaseType needs a line here. Without one, Read throws NotImplementedException for
        /// that folder.
        /// </summary>
        private static Func<DirectoryInfo, IEnumerator<Tuple<String, String>>, AbstractCase> GetCaseConstructor(CaseType caseType)
        {
            switch (caseType)
            {
                case CaseType.EivDeclarationCase:
                    return (folder, data) => new EivDeclarationCase(folder, data);
                case CaseType.OneWayPivDeclarationCase:
                    return (folder, data) => new OneWayPivDeclarationCase(folder, data);
                case CaseType.TwoWayPivDeclarationCase:
                    return (folder, data) => new TwoWayPivDeclarationCase(folder, data);
                case CaseType.TwoWayPivSynchronizationCase:
                    return (folder, data) => new TwoWayPivSynchronizationCase(folder, data);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Stamps the request with the engine's monitoring id, language code and substitution
        /// before saving it. The XML file must exist before the constructor runs, because the
        /// constructor reads the end receiver from the saved message.
        /// </summary>
        internal static AbstractCase CreateCase(BrirelioEngine engine, DirectoryInfo folder, AbstractUploadRequest request, Substitution substitution, Func<XDocument, AbstractUploadRequest> uploadRequestInstanceCreator, Func<DirectoryInfo, DateTime, MessageSaver<AbstractUploadRequest>, AbstractCase> constructor)
        {
            var monitoringId = engine.MonitoringId;
            request.SetMonitoringId(monitoringId);
            var languageCode = engine.LanguageCode;
            request.SetLanguageCode(languageCode);
            request.SetSubstitution(substitution);
            // Captured before any file work and used as the case start time.
            var dateTimeOfCase = DateTime.Now;

            // Makes sure the folder exists before the two files are written into it.
            if (!folder.Exists)
            {
                Directory.CreateDirectory(folder.FullName);
            }

            var uploadRequestFile = GetUploadRequestXmlFile(folder);
            var uploadRequestSaver = new MessageSaver<AbstractUploadRequest>(uploadRequestInstanceCreator, uploadRequestFile, request);
            // Written before case.txt, so a case file never points at a request file that has not
            // been saved yet.
            uploadRequestSaver.Save();

            var @case = constructor(folder, dateTimeOfCase, uploadRequestSaver);
            // The first write of case.txt, with all flags cleared.
            @case.Write();

            return @case;
        }

        private static FileInfo GetCaseFile(DirectoryInfo folder)
        {
            return Tools.GetFileInfo(folder, "case.txt");
        }

        private static FileInfo GetUploadRequestXmlFile(DirectoryInfo folder)
        {
            return Tools.GetFileInfo(folder, "upload_request.xml");
        }

        protected static FileInfo GetFileNameWithTicks(DirectoryInfo folder, String prefix, String suffix)
        {
            // Invariant culture keeps the tick count as plain digits, whatever the current culture
            // is.
            var ticks = DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture);

            var fileName = prefix + ticks + suffix;

            return Tools.GetFileInfo(folder, fileName);
        }

        /// <summary>
        /// These keys are written into case.txt and checked again when it is read, so renaming any
        /// key makes existing case files unreadable.
        /// </summary>
        private static class Strings
        {
            public static readonly string Type = "Type";
            public static readonly string StartTime = "Start time";
            public static readonly string EndReceiverType = "End receiver type";
            public static readonly string EndReceiverHasCanton = "End receiver has canton";
            public static readonly string EndReceiverCanton = "End receiver canton";
            public static readonly string EndReceiverHasName = "End receiver has name";
            public static readonly string EndReceiverName = "End receiver name";
            public static readonly string EndReceiverKind = "End receiver kind";
            public static readonly string HasBrirelioId = "Has brirelio id";
            public static readonly string BrirelioId = "Brirelio id";
            public static readonly string IsDone = "Is done";
            public static readonly string EndTime = "End time";
            public static readonly string IsError = "Is error";
            public static readonly string UploadRequestFile = "Upload request file";
            public static readonly string IsSubstituted = "Is substituted";
        }
    }
}
