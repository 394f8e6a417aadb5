/*
 * Stores a case on disk as an ordered list of key/value string pairs in the case's folder, next to
 * the upload request XML held by a message saver. Deserialize reads the revision and type, picks
 * the matching subclass constructor and hands it the shared enumerator. The restoring constructor
 * here reads the base pairs in a fixed order and infers version and revision for older files.
 * GetSerializationData writes the pairs in that same order. Finish and
 * NotifyThatCaseHasBeenSubstituted check the subclass state predicates before they change flags
 * and re-serialize, and flag changes raise PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.ComponentModel;
using System.Threading;
using System.Globalization;
using Quanotra.Brirelio.Model;
using Quanotra.Brirelio.Engine.Message;
using Quanotra.Brirelio.Engine.Data;
using ISubstitution = Quanotra.Brirelio.Engine.Data.ISubstitution;
using UploadRequest = Quanotra.Brirelio.Model.UploadRequest;

namespace Quanotra.Brirelio.Engine.Case
{
	/// <summary>
	/// The <c>AbstractCase</c> is the base class of every case.
	/// It can be serialized, deserialized and moved to anoter directory.
	/// </summary>
	public abstract class AbstractCase : INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Written as the first pair on every Serialize; files without a Revision key get a
		/// revision inferred in Deserialize or in the restoring constructor.
		/// </summary>
		public const int CurrentSerializationRevision = 4;

		/// <summary>
		/// These keys are what stored case files are matched against, so changing a value makes
		/// existing files unreadable.
		/// </summary>
		private static class Strings
		{
			public const string Revision = "Revision";
			public const string Version = "Version";
			public const string Type = "Type";
			public const string StartTime = "Start time";
			public const string State = "State";
			public const string HasDeclarationId = "Has brirelio id";
			public const string DeclarationId = "Brirelio id";
			public const string IsDone = "Is done";
			public const string EndTime = "End time";
			public const string IsError = "Is error";
			public const string IsSubstituted = "Is substituted";
			public const string UploadRequestFile = "Upload request file";
		}

		/// <summary>
		/// Subclasses decide which CaseState values allow each operation; Finish and
		/// NotifyThatCaseHasBeenSubstituted throw InvalidOperationException when their predicate
		/// returns false.
		/// </summary>
		public abstract bool IsStateValidForUpload();
		public abstract bool IsStateValidForDataAccept();
		public abstract bool IsStateValidForDataRelease();
		public abstract bool IsStateValidForSubstitution();
		public abstract bool IsStateValidForFinish();

		public abstract CaseType Type
		{
			get;
		}

		public abstract ISubstitution CreateSubstitution();

		/// <summary>
		/// Passed to Data.UploadRequest.FromModel by GetUploadRequestData.
		/// </summary>
		protected abstract FileInfo UploadRequestSoapFile
		{
			get;
		}

		#region Factory

		/// <summary>
		/// Reads case.txt from the folder and rebuilds the concrete subclass named by the Type
		/// pair; strict makes leftover pairs count as an error via EnsureIsAtEnd.
		/// </summary>
		public static AbstractCase Deserialize(IBrirelioEngineFactory engineFactory, DirectoryInfo folder, bool strict = true)
		{
			var fileInfo = GetCaseFile(folder);

			IEnumerable<Tuple<string, string>> enumerable = TupleSerialization.Deserialize(fileInfo);
			using (var data = enumerable.GetEnumerator())
			{
				// Positions the enumerator on the first pair, because every reader below inspects
				// data.Current before parsing.
				data.MoveNext();
				var revision = Helper.TryGetSerializationRevision(data);
				CaseType type = TupleSerialization.ParseEnum<CaseType>(data, "Type");
				// A file without a Revision key whose type is OneWayPivDeclarationCase or later in
				// enum order is read as revision 3; earlier types stay null, so the constructor
				// derives the revision from the version.
				if (!revision.HasValue && type >= CaseType.OneWayPivDeclarationCase)
				{
					revision = 3;
				}
				var c = GetCaseConstructor(type);

				var instance = c(engineFactory, folder, data, revision);
				// Older files put State after all other pairs, including those the subclass reads,
				// so this second check picks it up once the constructor chain has finished.
				instance.V3Compat_TryDeserializeState(data);

				if (strict)
				{
				TupleSerialization.EnsureIsAtEnd(data);
				}
				return instance;
			}
		}

		public int SerializationRevision
		{
			get
			{
				// Restored cases always have a value set by the constructor, so the fallback only
				// applies to newly created cases, which write the current revision anyway.
				return this.serializationRevision ?? AbstractCase.CurrentSerializationRevision;
			}
		}

		public void Serialize()
		{
			// Overwrites case.txt with the full current pair list, so every call persists all
			// state, not just the last change.
			var fileInfo = GetCaseFile(this.Folder);
			var data = this.GetSerializationData();
			TupleSerialization.Serialize(fileInfo, data);
		}

		/// <summary>
		/// Restores a case from its serialized data.
		/// </summary>
		protected AbstractCase(IBrirelioEngineFactory engineFactory, DirectoryInfo folder, IEnumerator<Tuple<string, string>> data, int? revision)
		{
			this.engineFactory = engineFactory;
			this.folder = folder;
			this.serializationRevision = revision;
			this.version = Helper.TryGetBrirelioVersion(data);
			this.startTime = TupleSerialization.ParseDateTime(data, AbstractCase.Strings.StartTime);

			// A State pair right after StartTime marks the newer layout, so a file that has no
			// Version but has State here is taken as V4.
			if (data.Current.Item1 == AbstractCase.Strings.State)
			{
				if (!this.version.HasValue)
				{
					this.version = BrirelioVersion.V4;
				}
				this.currentState = (int)TupleSerialization.ParseEnum<CaseState>(data, AbstractCase.Strings.State);
			}
			// Example: no Version and no State pair gives V3 and revision 1; no Version but a
			// State pair gives V4 and revision 2, unless a Revision pair was already read.
			if (!this.version.HasValue)
			{
				this.version = BrirelioVersion.V3;
			}
			if (!this.serializationRevision.HasValue)
			{
				this.serializationRevision = this.version < BrirelioVersion.V4 ? 1 : 2;
			}

			// The end receiver's pair format depends on the version, which is why the version must
			// be settled first.
			this.endReceiver = Data.EndReceiver.Deserialize(this.Version, data);

			var hasDeclarationId = TupleSerialization.ParseBool(data, AbstractCase.Strings.HasDeclarationId);
			if (hasDeclarationId)
			{
				// The DeclarationId pair is present only when the preceding flag is true,
				// mirroring GetSerializationData.
				this.DeclarationId = TupleSerialization.ParseString(data, AbstractCase.Strings.DeclarationId);
			}
			this.IsDone = TupleSerialization.ParseBool(data, AbstractCase.Strings.IsDone);
			if (this.IsDone)
			{
				// EndTime is stored only for finished cases, so a case that is not done restores
				// with a null EndTime.
				this.EndTime = TupleSerialization.ParseDateTime(data, AbstractCase.Strings.EndTime);
			}
			this.IsError = TupleSerialization.ParseBool(data, AbstractCase.Strings.IsError);
			this.IsSubstituted = TupleSerialization.ParseBool(data, AbstractCase.Strings.IsSubstituted);
			// Only a file name is stored; it is resolved against the current folder, so a moved
			// case still finds its request XML.
			this.uploadRequestSaver = Helper.DeserializeMessageSaver(folder, AbstractCase.Strings.UploadRequestFile, data, this.GetUploadRequestFactory());

			// Single throws unless the upload request yields exactly one processed receiver, so a
			// case always belongs to one receiver.
			this.receiver = this.uploadRequestSaver.GetMessage().ProcessedReceivers().Single();
			// Must follow the receiver assignment, because the replacement end receiver is built
			// from this.receiver.
			this.endReceiver = this.FixEndReceiver();
			this.V3Compat_TryDeserializeState(data);
		}

		/// <summary>
		/// The order must match the restoring constructor: Revision and Type come first because
		/// Deserialize reads them before any constructor runs, and State follows StartTime so the
		/// reader recognises the newer layout.
		/// </summary>
		protected virtual IEnumerable<Tuple<string, string>> GetSerializationData()
		{
			yield return TupleSerialization.CreateTupleForEnum<int>(AbstractCase.Strings.Revision, AbstractCase.CurrentSerializationRevision);
			yield return TupleSerialization.CreateTupleForEnum<CaseType>(AbstractCase.Strings.Type, this.Type);
			yield return TupleSerialization.CreateTupleForEnum<BrirelioVersion>(AbstractCase.Strings.Version, this.Version);
			yield return TupleSerialization.CreateTupleForDateTime(AbstractCase.Strings.StartTime, this.StartTime);
			yield return TupleSerialization.CreateTupleForEnum<CaseState>(AbstractCase.Strings.State, this.CurrentState);

			foreach (var item in this.endReceiver.GetData(this.Version))
			{
				yield return item;
			}

			yield return TupleSerialization.CreateTupleForBool(AbstractCase.Strings.HasDeclarationId, this.DeclarationId != null);
			if (this.DeclarationId != null)
			{
				yield return TupleSerialization.CreateTupleForString(AbstractCase.Strings.DeclarationId, this.DeclarationId);
			}
			yield return TupleSerialization.CreateTupleForBool(AbstractCase.Strings.IsDone, this.IsDone);
			if (this.IsDone)
			{
				yield return TupleSerialization.CreateTupleForDateTime(AbstractCase.Strings.EndTime, this.EndTime.Value);
			}
			yield return TupleSerialization.CreateTupleForBool(AbstractCase.Strings.IsError, this.IsError);
			yield return TupleSerialization.CreateTupleForBool(AbstractCase.Strings.IsSubstituted, this.IsSubstituted);
			// Only the file name is written, so the folder can be renamed or moved without
			// rewriting this pair.
			yield return TupleSerialization.CreateTupleForString(AbstractCase.Strings.UploadRequestFile, this.UploadRequestSaver.File.Name);
		}

		private static FileInfo GetCaseFile(DirectoryInfo folder)
		{
			return folder.GetFile("case.txt");
		}

		/// <summary>
		/// Maps the stored type to a constructor of the restoring form; a type with no case here
		/// raises NotImplementedException.
		/// </summary>
		private static Func<IBrirelioEngineFactory, DirectoryInfo, IEnumerator<Tuple<string, string>>, int?, AbstractCase> GetCaseConstructor(CaseType caseType)
		{
			switch (caseType)
			{
				case CaseType.EivDeclarationCase:
					return (engineFactory, folder, data, rev) => new EivDeclarationCase(engineFactory, folder, data, rev);
				case CaseType.OneWayPivDeclarationCase:
					return (engineFactory, folder, data, rev) => new OneWayPivDeclarationCase(engineFactory, folder, data, rev);
				case CaseType.TwoWayPivDeclarationCase:
					return (engineFactory, folder, data, rev) => new TwoWayPivDeclarationCase(engineFactory, folder, data, rev);
				case CaseType.TwoWayPivSynchronizationCase:
					return (engineFactory, folder, data, rev) => new TwoWayPivSynchronizationCase(engineFactory, folder, data, rev);
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Does nothing when the current pair is not State, so calling it twice is harmless once
		/// State has been consumed.
		/// </summary>
		private void V3Compat_TryDeserializeState(IEnumerator<Tuple<string, string>> data)
		{
			//in the elder serialization protocoll these tuples came last, so we try to read them, when the normal serialization is at end...
			if (data.Current.Item1 == AbstractCase.Strings.State)
			{
				this.currentState = (int)TupleSerialization.ParseEnum<CaseState>(data, AbstractCase.Strings.State);
			}
		}

		Brirelio.Engine.Data.EndReceiver FixEndReceiver()
		{
			// The as-cast yields null for non-tax end receivers, and those are returned unchanged.
			var taxEndReceiver = this.endReceiver as EndReceiverTax;
			// A tax end receiver lacking a canton is rebuilt from the receiver model rather than
			// kept as stored.
			bool mustReplaceEndReceiver = (taxEndReceiver != null && taxEndReceiver.Canton == null);
			if (mustReplaceEndReceiver)
			{
				return Data.EndReceiver.FromModel(this.receiver);
			}
			return this.endReceiver;
		}

		#endregion

		#region State

		public CaseState CurrentState
		{
			get
			{
				return (CaseState)this.currentState;
			}
			protected set
			{
				// Interlocked.Exchange swaps the value and returns the previous one in a single
				// atomic step, so concurrent setters each see a consistent old state.
				var oldState = (CaseState)Interlocked.Exchange(ref this.currentState, (int)value);
				// DataProcessing raises the notification even when unchanged, so listeners get
				// repeated updates while processing continues.
				if (oldState != value || value == CaseState.DataProcessing/*mostly status display update*/)
				{
					this.NotifyPropertyChanged("CurrentState");
				}
			}
		}

		/// <summary>
		/// Returns true when this state is the initial (=not processed -and possibly not processing) state.
		/// </summary>
		public bool IsInitialState()
		{
			return this.CurrentState == CaseState.InitialState;
		}

		#endregion

		private int currentState;

		#region Factory

		/// <summary>
		/// Creates a new instance of the case and serilazes it to the folder.
		/// </summary>
		public static T CreateCase<T>(IBrirelioEngineFactory engineFactory, DirectoryInfo folder, DateTime startTime, UploadRequest uploadRequest, ISubstitution substitution) where T : AbstractCase
		{
			// NonPublic binding lets this reach the protected creating constructor; the argument
			// array must match that constructor's parameter order.
			var caseInstance = Activator.CreateInstance(typeof (T),
			                                            System.Reflection.BindingFlags.Instance
			                                            | System.Reflection.BindingFlags.Public
			                                            | System.Reflection.BindingFlags.NonPublic
			                                            | System.Reflection.BindingFlags.CreateInstance
			                                            | System.Reflection.BindingFlags.OptionalParamBinding,
			                                            null,
														new object[] { engineFactory, folder, startTime, uploadRequest, substitution },
			                                            null) as T;

			// The new case is persisted immediately, so its folder holds case.txt as soon as this
			// returns.
			caseInstance.Serialize();
			return caseInstance;
		}

		/// <summary>
		/// Creates a new instance of the case and serilazes it to the folder.
		/// The current state is set to the initial state.
		/// </summary>
		protected AbstractCase(IBrirelioEngineFactory engineFactory, DirectoryInfo caseFolder, DateTime startTime, UploadRequest uploadRequest, ISubstitution substitution)
		{
			this.currentState = 0; //cannot call CurrentState property, because of virtual invoke from constructor compiler warning
			this.engineFactory = engineFactory;
			this.folder = caseFolder;
			// Refresh discards cached file-system info so Exists reflects the disk now.
			this.folder.Refresh();
			if (!this.folder.Exists)
			{
				Directory.CreateDirectory(this.folder.FullName);
			}
			this.startTime = startTime;

			// Runs before the request is saved, so the stored XML already carries the engine
			// factory's language code, monitoring id and substitution model.
			UpdateRequestContext(engineFactory, uploadRequest, substitution);
			this.uploadRequestSaver = SerializeRequest(caseFolder, uploadRequest);

			this.receiver = uploadRequest.ProcessedReceivers().Single();
			this.endReceiver = Data.EndReceiver.FromModel(this.receiver);
			// Read through the saver, so it must come after uploadRequestSaver is assigned.
			this.version = this.UploadRequest.Version;
		}

		#endregion

		public string Id
		{
			// Tied to the folder name, so a case returned by MoveTo has the destination folder's
			// name as its Id.
			get { return this.Folder.Name; }
		}

		public BrirelioVersion Version {
			get { return this.version.Value; }
		}

		public DirectoryInfo Folder
		{
			get { return this.folder; }
		}

		public DateTime StartTime
		{
			get
			{
				return this.startTime;
			}
		}

		public DateTime? EndTime
		{
			get
			{
				return this.endTime;
			}
			protected set
			{
				if (this.endTime != value)
				{
					this.endTime = value;
					this.NotifyPropertyChanged("EndTime");
				}
			}
		}

		public UploadRequest UploadRequest
		{
			get
			{
				// Null only while no saver exists; otherwise the message is taken from the saver
				// each time.
				return this.uploadRequestSaver == null ? null : this.uploadRequestSaver.GetMessage();
			}
		}

		public AccountingPeriod AccountingPeriod
		{
			get
			{
				// Looks up the period for this case's single receiver within the shared salary
				// declaration.
				return this.UploadRequest.SalaryDeclaration.AccountingPeriod(this.receiver.ReceiverId);
			}
		}

		public Receiver Receiver
		{
			get { return this.receiver; }
		}

		public bool IsTestCase
		{
			get
			{
				// A request context without a TestCase value counts as not a test case.
				return this.UploadRequest.RequestContext.TestCase ?? false;
			}
		}

		/// <summary>
		/// Gets or sets the declaration id
		/// </summary>
		public string DeclarationId
		{
			get
			{
				return this.declarationId;
			}
			protected set
			{
				// Atomic swap like CurrentState; string inequality compares content, so setting
				// the same text raises no notification.
				var oldValue = Interlocked.Exchange(ref this.declarationId, value);
				if (oldValue != value)
				{
					this.NotifyPropertyChanged("DeclarationId");
				}
			}
		}

		public bool IsSuccess
		{
			get
			{
				return !this.IsError;
			}
			protected set
			{
				// Routed through IsError, so both IsError and IsSuccess notifications fire when
				// the value changes.
				this.IsError = !value;
			}
		}

		public bool IsError
		{
			get
			{
				return this.isError;
			}
			protected set
			{
				if (this.isError != value)
				{
					this.isError = value;
					this.NotifyPropertyChanged("IsError");
					this.NotifyPropertyChanged("IsSuccess");
				}
			}
		}

		public bool IsSubstituted
		{
			get
			{
				return this.isSubstituted;
			}
			private set
			{
				if (this.isSubstituted != value)
				{
					this.isSubstituted = value;
					this.NotifyPropertyChanged("IsSubstituted");
				}
			}
		}

		public bool IsDone
		{
			get
			{
				return this.isDone;
			}
			protected set
			{
				if (this.isDone != value)
				{
					this.isDone = value;
					this.NotifyPropertyChanged("IsDone");
				}
			}
		}

		public Exception Exception
		{
			get
			{
				return this.exception;
			}
			protected set
			{
				this.exception = value;
				this.NotifyPropertyChanged("Exception");
			}
		}

		public Data.UploadRequest GetUploadRequestData()
		{
			var message = this.UploadRequest;
			return message == null
				? null
				: Data.UploadRequest.FromModel(message, this.UploadRequestSoapFile);
		}

		public void NotifyThatCaseHasBeenSubstituted()
		{
			if (!this.IsStateValidForSubstitution())
			{
				throw new InvalidOperationException("Invalid state");
			}
			// The flag is persisted at once, so a restored case keeps IsSubstituted.
			this.IsSubstituted = true;
			this.Serialize();
		}

		public void Finish()
		{
			if (!this.IsStateValidForFinish())
			{
				throw new InvalidOperationException("Invalid state");
			}

			// IsDone is set before Serialize so the EndTime pair is written; DateTime.Now records
			// local time.
			this.IsDone = true;
			this.EndTime = DateTime.Now;
			this.CurrentState = CaseState.FinalState;
			this.Serialize();
		}

		public void WriteFailureFile(string content)
		{
			// The tick count in the name keeps failure files from different moments apart, for
			// example failure_ followed by the ticks and .txt.
			var fileInfo = GetFileNameWithTicks(this.Folder, "failure_", ".txt");
			File.WriteAllText(fileInfo.FullName, content);
		}

		public AbstractCase MoveTo(DirectoryInfo destinationFolder, bool strict = true)
		{
			// After the move this instance still points at the old folder; callers should use the
			// returned case.
			this.Folder.MoveSafe(destinationFolder);
			var newCase = Deserialize(this.EngineFactory, destinationFolder, strict);
			// In non-strict mode leftover pairs were tolerated, so rewriting the file stores it in
			// the current layout with the current revision.
			if (!strict)
			{
				newCase.Serialize();
			}
			return newCase;
		}

		public virtual void Load()
		{
			// Both Load and ClearCache skip quietly when no saver exists; subclasses may override
			// them.
			if (this.uploadRequestSaver != null)
			{
				this.uploadRequestSaver.Load();
			}
		}

		public virtual void ClearCache()
		{
			if (this.uploadRequestSaver != null)
			{
				this.uploadRequestSaver.ClearCache();
			}
		}

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region IDisposable

		public void Dispose()
		{
			// Finalization is suppressed before Dispose(true) runs, so subclasses release
			// resources in their Dispose(bool) override.
			GC.SuppressFinalize(this);
			this.Dispose(true);
		}

		#endregion

		protected static FileInfo GetFileNameWithTicks(DirectoryInfo folder, string prefix, string suffix)
		{
			var ticks = DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture);
			string fileName = prefix + ticks + suffix;
			return folder.GetFile(fileName);
		}

		protected IBrirelioEngineFactory EngineFactory
		{
			get
			{
				return this.engineFactory;
			}
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		protected Func<XDocument, UploadRequest> GetUploadRequestFactory()
		{
			// Passed to MessageSaver in the restoring constructor so the saver can build the model
			// from the XML.
			return doc => Quanotra.Brirelio.Model.UploadRequest.Create(doc);
		}

		protected void NotifyPropertyChanged(string propertyName)
		{
			// Copying the delegate to a local first means a handler removed on another thread
			// between the check and the call cannot cause a null invocation.
			var eh = this.PropertyChanged;
			if (eh != null)
			{
				eh(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private readonly IBrirelioEngineFactory engineFactory;
		private readonly DirectoryInfo folder;

		private readonly DateTime startTime;
		private readonly Receiver receiver;
		private readonly EndReceiver endReceiver;
		private readonly MessageSaver<UploadRequest> uploadRequestSaver;
		private  readonly BrirelioVersion? version;
		/// <summary>
		/// Null for newly created cases, which makes SerializationRevision report the current
		/// revision.
		/// </summary>
		private int? serializationRevision;

		private bool isError;
		private bool isSubstituted;
		private string declarationId;
		private bool isDone;
		private DateTime? endTime;
		private Exception exception;

		internal MessageSaver<UploadRequest> UploadRequestSaver
		{
			get
			{
				return this.uploadRequestSaver;
			}
		}

		private static FileInfo GetUploadRequestXmlFile(DirectoryInfo folder)
		{
			return folder.GetFile("upload_request.xml");
		}

		private static void UpdateRequestContext(IBrirelioEngineFactory engineFactory, UploadRequest request, ISubstitution substitution)
		{
			// The engine factory itself supplies the request configuration values.
			IRequestConfiguration configuration = engineFactory;
			var requestContext = request.RequestContext;
			// Only the language code and monitoring id positions receive values; the remaining
			// positions are passed null.
			requestContext.Modify(null, null, null, null, configuration.LanguageCode, null, configuration.MonitoringId, null);
			Data.UploadRequest.SetSubstitutionModel(request, substitution);
		}

		private static MessageSaver<UploadRequest> SerializeRequest(DirectoryInfo folder, UploadRequest request)
		{
			var uploadRequestXmlFile = GetUploadRequestXmlFile(folder);
			var requestSaver = new MessageSaver<UploadRequest>(uploadRequestXmlFile, request);
			// Writes upload_request.xml at once, before any case.txt exists for the folder.
			requestSaver.Save();
			return requestSaver;
		}

		internal static class Helper
		{
			/// <summary>
			/// An optional file is stored as a boolean under the key plus " exists", followed by
			/// the name pair only when true; for example "Upload request file exists" then "Upload
			/// request file".
			/// </summary>
			public static FileInfo DeserializeOptionalFileInfo(DirectoryInfo folder, string nameKey, IEnumerator<Tuple<string, string>> data)
			{
				var hasFile = TupleSerialization.ParseBool(data, ExistsKey(nameKey));
				if (!hasFile)
				{
					return null;
				}
				// Reads the name pair that GetData writes only when the flag is true.
				return DeserializeFileInfo(folder, nameKey, data);
			}

			public static MessageSaver<T> DeserializeOptionalMessageSaver<T>(DirectoryInfo folder, string nameKey, IEnumerator<Tuple<string, string>> data, Func<XDocument, T> factory) where T : SdService
			{
				var hasFile = TupleSerialization.ParseBool(data, ExistsKey(nameKey));
				if (!hasFile)
				{
					return null;
				}
				return DeserializeMessageSaver(folder, nameKey, data, factory);
			}

			public static FileInfo DeserializeFileInfo(DirectoryInfo folder, string nameKey, IEnumerator<Tuple<string, string>> data)
			{
				var name = TupleSerialization.ParseString(data, nameKey);
				return folder.GetFile(name);
			}

			public static MessageSaver<T> DeserializeMessageSaver<T>(DirectoryInfo folder, string nameKey, IEnumerator<Tuple<string, string>> data, Func<XDocument, T> factory) where T : SdService
			{
				var name = TupleSerialization.ParseString(data, nameKey);
				var fileInfo = folder.GetFile(name);
				// Builds a saver from the file path and the model factory, without the model
				// object that SerializeRequest supplies.
				return new MessageSaver<T>(fileInfo, factory);
			}

			public static IEnumerable<Tuple<string, string>> GetData(string nameKey, FileInfo fileInfo)
			{
				// A null file is written as a false flag with no name pair, which
				// DeserializeOptionalFileInfo reads back as null.
				var exists = fileInfo != null;
				yield return TupleSerialization.CreateTupleForBool(ExistsKey(nameKey), exists);
				if (exists)
				{
					yield return TupleSerialization.CreateTupleForString(nameKey, fileInfo.Name);
				}
			}

			public static IEnumerable<Tuple<string, string>> GetData<T>(string nameKey, MessageSaver<T> saver) where T : SdService
			{
				var exists = saver != null;
				yield return TupleSerialization.CreateTupleForBool(ExistsKey(nameKey), exists);
				if (exists)
				{
					yield return TupleSerialization.CreateTupleForString(nameKey, saver.File.Name);
				}
			}

			public static string ExistsKey(string nameKey)
			{
				return nameKey + " exists";
			}

			public static int? TryGetSerializationRevision(IEnumerator<Tuple<string, string>> data)
			{
				// Reads only when the current key matches, so files without a Revision pair leave
				// the enumerator where it was.
				if (data.Current.Item1 == AbstractCase.Strings.Revision)
				{
					return TupleSerialization.ParseInt(data, AbstractCase.Strings.Revision);
				}
				return null;
			}

			public static BrirelioVersion? TryGetBrirelioVersion(IEnumerator<Tuple<string, string>> data)
			{
				// Same peek-then-parse pattern; a missing Version pair returns null and the
				// constructor falls back to State presence.
				if (data.Current.Item1 == AbstractCase.Strings.Version)
				{
					return TupleSerialization.ParseEnum<BrirelioVersion>(data, AbstractCase.Strings.Version);
				}
				return null;
			}
		}
	}
}
