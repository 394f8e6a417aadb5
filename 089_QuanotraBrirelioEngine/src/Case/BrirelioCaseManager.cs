/*
 * Keeps an in-memory list of cases, each backed by its own folder under a root directory that is
 * split into "valid", "fail" and "corrupt" drawers. The constructor first runs Upgrade, which
 * moves case folders lying directly under the root into "valid", renames the older "failures" and
 * "corrupted" drawers, and retries the cases in "corrupt" by moving them back to "valid". It then
 * loads every folder in "valid" into the list, ordered by start time. Any folder that throws while
 * being read is moved into "corrupt" and skipped. New cases get a fresh GUID folder and raise
 * NewCase; marking a case as failed or corrupted takes it off the list, raises CaseRemoved and
 * moves its folder into the matching drawer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

using Quanotra.Diagnostics;

using Quanotra.Brirelio;
using Quanotra.Brirelio.Engine;
using Quanotra.Brirelio.Engine.Data;
using Quanotra.Brirelio.Model;

using Quanotra;
using ISubstitution = Quanotra.Brirelio.Engine.Data.ISubstitution;
using UploadRequest = Quanotra.Brirelio.Model.UploadRequest;

namespace Quanotra.Brirelio.Engine.Case
{
	public sealed class BrirelioCaseManager : IDisposable
	{
		private IEnumerable<AbstractCase> DeserializeCases(IEnumerable<DirectoryInfo> caseFolders, bool strict)
		{
			// The sequence is lazy, so each folder is read (and a bad one moved to "corrupt") only
			// when the caller enumerates it, for example through ToList in the constructor or
			// ToArray in MoveCases. The filter drops the nulls that DeserializeCase returns for
			// such folders.
			return DeserializeCasesHelper(caseFolders, strict).Where(c => c != null);
		}

		private IEnumerable<AbstractCase> DeserializeCasesHelper(IEnumerable<DirectoryInfo> caseFolders, bool strict)
		{
			foreach (var caseFolder in caseFolders)
			{
				yield return DeserializeCase(caseFolder, strict);
			}
		}

		private AbstractCase DeserializeCase(DirectoryInfo caseFolder, bool strict)
		{
			try
			{
				var abstractCase = AbstractCase.Deserialize(this.engineFactory, caseFolder, strict);

				// A case stored at any revision other than 4 is written back in the current
				// format. It is then read again with strict set, so the returned object always
				// comes from the rewritten files.
				if (abstractCase.SerializationRevision != 4)
				{
					abstractCase.Serialize();
					abstractCase = AbstractCase.Deserialize(this.engineFactory, caseFolder, strict: true);
				}

				return abstractCase;
			}
			catch
			{
				// Any exception, whether from reading, rewriting or the strict reread, sends the
				// whole folder to "corrupt". The null returned here is removed by
				// DeserializeCases.
				this.MarkAsCorrupted(caseFolder);
				return null;
			}
		}

		public BrirelioCaseManager(IBrirelioEngineFactory engineFactory, string folderName)
			: this(engineFactory, new DirectoryInfo(folderName))
		{

		}

		public BrirelioCaseManager(IBrirelioEngineFactory engineFactory, DirectoryInfo rootFolder)
		{
			this.engineFactory = engineFactory;

			this.rootFolder = rootFolder;
			this.validFolder = new DirectoryInfo(Path.Combine(rootFolder.FullName, "valid"));
			this.failuresFolder = new DirectoryInfo(Path.Combine(rootFolder.FullName, "fail"));
			this.corruptedFolder = new DirectoryInfo(Path.Combine(rootFolder.FullName, "corrupt"));
			
			// Upgrade has to run before loading, because it moves folders into "valid", which
			// GetCaseFolders then reads. Upgrade does not use the case list, which is still
			// unassigned at this point.
			this.Upgrade();
			this.cases = this.DeserializeCases(this.GetCaseFolders(), strict: true).OrderBy(c => c.StartTime).ToList();
		}

		/// <summary>
		/// A new case is added.
		/// </summary>
		public event CaseHandler NewCase;

		/// <summary>
		/// A case has been removed.
		/// </summary>
		public event CaseHandler CaseRemoved;

		public IBrirelioEngineFactory EngineFactory
		{
			get
			{
				return this.engineFactory;
			}
		}

		public DirectoryInfo OutputFolder
		{
			get;
			set;
		}

		public FileInfo OutputFile
		{
			get;
			set;
		}

		public FileInfo SummaryFile
		{
			get;
			set;
		}

		public AbstractCase this[string id]
		{
			get
			{
				// Ids are compared ignoring case, and null is returned when no case matches.
				return this.cases.FirstOrDefault(c => String.Compare(c.Id, id, StringComparison.InvariantCultureIgnoreCase) == 0);
			}
		}

		public IEnumerable<BrirelioVersion> Versions
		{
			get
			{
				// The newest BrirelioVersion is always included, even when there are no cases, and
				// duplicates are removed.
				var lastVersion = EnumEx.GetValues<BrirelioVersion>().Max();

				// Example: cases at versions A, B and A, with C as the highest enum value, give A,
				// B, C.
				return this.GetCases()
						.Select(c => c.Version)
						.Concat(lastVersion.ToEnumerable())
						.Distinct();
			}
		}

		public ReadOnlyCollection<AbstractCase> GetCases()
		{
			return this.cases.AsReadOnly();
		}

		/// <summary>
		/// Returns true when at least one case that is not an EivDeclarationCase is still
		/// unfinished; with no cases it returns false.
		/// </summary>
		public bool UseOnlineConnection()
		{
			return GetCases()
					.Where(c => !(c is EivDeclarationCase))
					.Where(c => !c.IsDone)
					.Any();
		}

		public AbstractCase AddCase(CaseType caseType, DateTime startTime, UploadRequest request, ISubstitution substitution)
		{
			// The request is cast with "as", so a request of the wrong type reaches the case
			// creator as null. A case type not listed here throws NotImplementedException.
			switch (caseType)
			{
				case CaseType.EivDeclarationCase: return this.AddEivDeclarationCase(startTime, request as DeclareSalary, substitution);
				case CaseType.OneWayPivDeclarationCase: return this.AddOnePivDeclarationCase(startTime, request as DeclareSalary, substitution);
				case CaseType.TwoWayPivDeclarationCase: return this.AddTwoWayDeclarationCase(startTime, request as DeclareSalary, substitution);
				case CaseType.TwoWayPivSynchronizationCase: return this.AddTwoWaySynchronizationCase(startTime, request as SynchronizeContract);
				default: throw new NotImplementedException();
			}
		}

		public EivDeclarationCase AddEivDeclarationCase(DateTime startTime, DeclareSalary request, ISubstitution substitution)
		{
			// Each Add method creates a new folder under "valid" before the case is built in it,
			// and then registers the case through the private AddCase, which raises NewCase.
			return AddCase(AbstractCase.CreateCase<EivDeclarationCase>(this.engineFactory, GetNewCaseFolder(), startTime, request, substitution));
		}

		public OneWayPivDeclarationCase AddOnePivDeclarationCase(DateTime startTime, DeclareSalary request, ISubstitution substitution)
		{
			return AddCase(AbstractCase.CreateCase<OneWayPivDeclarationCase>(this.engineFactory, GetNewCaseFolder(), startTime, request, substitution));
		}

		public TwoWayPivDeclarationCase AddTwoWayDeclarationCase(DateTime startTime, DeclareSalary request, ISubstitution substitution)
		{
			return AddCase(AbstractCase.CreateCase<TwoWayPivDeclarationCase>(this.engineFactory, GetNewCaseFolder(), startTime, request, substitution));
		}

		public TwoWayPivSynchronizationCase AddTwoWaySynchronizationCase(DateTime startTime, SynchronizeContract request)
		{
			return AddCase(AbstractCase.CreateCase<TwoWayPivSynchronizationCase>(this.engineFactory, GetNewCaseFolder(), startTime, request, substitution: null));
		}

		public void MarkAsFailure(AbstractCase abstractCase, FileInfo originalInputFile)
		{
			Log.Instance.Write(() => $"Case {abstractCase.DeclarationId} has failed.");

			// Only a case that is still in the list is handled. It is removed first, so
			// CaseRemoved fires even when its folder is already gone.
			if (this.cases.Contains(abstractCase))
			{
				this.RemoveCase(abstractCase);

				var inputFolder = abstractCase.Folder;
				inputFolder.Refresh();
				if (inputFolder.Exists)
				{
					this.failuresFolder.EnsureExists();
					var failureFolder = this.GetNewFolder(this.failuresFolder);
					// The case folder is renamed to a new GUID folder inside "fail". The original
					// input, when one is given, is copied there as originalInputFile.xml.
					inputFolder.MoveTo(failureFolder.FullName);

					Log.Instance.Write(() => $"Case {abstractCase.DeclarationId} moved to failure folder.");

					if (originalInputFile != null)
					{
						var dstPath = Path.Combine(failureFolder.FullName, "originalInputFile.xml");
						originalInputFile.CopyTo(dstPath);
					}

					Log.Instance.Write(() => $"Input file for case {abstractCase.DeclarationId} copied to failure folder.");
				}
			}
		}

		public void WriteFailure(string content)
		{
			this.failuresFolder.EnsureExists();
			var now = DateTime.Now;
			// The name uses zero-padded year-month-day hour-minute-second, so a second call within
			// the same second targets the same file, and WriteAllText replaces its contents.
			var name = $@"failure {now.Year:0000}-{now.Month:00}-{now.Day:00} {now.Hour:00}-{now.Minute:00}-{now.Second:00}.log";
			var logFilePath = Path.Combine(this.failuresFolder.FullName, name);
			File.WriteAllText(logFilePath, content);
		}

		public void MarkAsCorrupted(AbstractCase abstractCase)
		{
			Log.Instance.Write(() => $"Case {abstractCase.DeclarationId} is corrupted");

			if (this.cases.Contains(abstractCase))
			{
				this.RemoveCase(abstractCase);

				Log.Instance.Write(() => $"Moving case {abstractCase.DeclarationId} to corrupted folder");
				this.MarkAsCorrupted(abstractCase.Folder);
				Log.Instance.Write(() => $"Case {abstractCase.DeclarationId} moved to corrupted folder");
			}
		}

		public void Dispose()
		{
			// Each listed case is disposed; the list itself is kept as it is.
			foreach (var useCase in this.cases)
			{
				useCase.Dispose();
			}
		}

		internal FileInfo GetNewBvgLppOutputFile()
		{
			var info = (FileInfo)null;

			// Picks GUID names until one does not exist in OutputFolder; the file gets no
			// extension and is not created here. OutputFolder must be set before this is called.
			while (info == null)
			{
				var path = this.OutputFolder.FullName;
				var name = Guid.NewGuid().ToString();
				var xmlFile = Path.Combine(path, name);
				var fileInfo = new FileInfo(xmlFile);

				if (!fileInfo.Exists)
				{
					info = fileInfo;
				}
			}

			return info;
		}

		internal FileInfo GetNewOutputFile(string sourcePath, ReceiverId receiverId = null)
		{
			var resultDirectory = this.OutputFolder.FullName;
			var fileName = Path.GetFileName(sourcePath);
			var directoryName = Path.GetDirectoryName(sourcePath);
			var parentDirectoryName = Path.GetFileName(directoryName);
			var receiverString = receiverId == null ? String.Empty : receiverId.ToPathPart();
			// Example: source "in/batch1/a.xml" with no receiver gives "#batch1#a.xml", because
			// the empty receiver part still adds its separator.
			var resultName = String.Join("#", receiverString, parentDirectoryName, fileName);
			var filePath = Path.Combine(resultDirectory, resultName);
			var resultFile = new FileInfo(filePath);

			if (resultFile.Exists)
			{
				throw new InvalidOperationException("Results directory should be cleared before calling brirelio transmitter");
			}

			return resultFile;
		}

		/// <summary>
		/// Folders that are not related to cases
		/// </summary>
		private static IEnumerable<string> WellKnownDrawerNames
		{
			get
			{
				// Both the current drawer names and the older "failures"/"corrupted" names are
				// listed, so none of these folders is taken for a case folder during Upgrade.
				yield return "valid";
				yield return "fail";
				yield return "corrupt";

				yield return "failures";
				yield return "corrupted";
			}
		}

		private IEnumerable<DirectoryInfo> ValidRootCaseFolders
		{
			get
			{
				// Case folders from the older layout sat directly under the root; every child
				// there that is not a drawer is treated as one, with names compared ignoring case.
				return this.GetChildrenFolders(this.rootFolder)
					.Where(x => !WellKnownDrawerNames.Contains(x.Name, StringComparer.OrdinalIgnoreCase));
			}
		}

		private IEnumerable<DirectoryInfo> GetCaseFolders()
		{
			// Before the first case is added, "valid" may not exist yet, and then no folders are
			// returned.
			if (this.validFolder.Exists)
			{
				return this.validFolder
					.GetDirectories()
					.Where(folder => !folder.EqualsEx(this.failuresFolder))
					.Where(folder => !folder.EqualsEx(this.corruptedFolder));
			}
			else
			{
				return Enumerable.Empty<DirectoryInfo>();
			}
		}

		private IEnumerable<DirectoryInfo> GetChildrenFolders(DirectoryInfo parent)
		{
			if (parent.Exists)
			{
				return parent.GetDirectories();
			}
			else
			{
				return Enumerable.Empty<DirectoryInfo>();
			}
		}

		private DirectoryInfo GetNewCaseFolder()
		{
			// GetNewFolder only picks a free name, so the folder has to be created here before the
			// case is written into it.
			var folder = this.GetNewFolder(this.validFolder);
			folder.Create();

			return folder;
		}

		private DirectoryInfo GetNewFolder(DirectoryInfo parentFolder)
		{
			var info = (DirectoryInfo)null;

			// GUIDs are retried until the path does not exist; nothing is created, so the caller
			// decides whether to create the folder or move one into it.
			while (info == null)
			{
				var path = parentFolder.FullName;
				var name = Guid.NewGuid().ToString();
				var folderName = Path.Combine(path, name);
				var directoryInfo = new DirectoryInfo(folderName);

				if (!directoryInfo.Exists)
				{
					info = directoryInfo;
				}
			}

			return info;
		}

		private void MarkAsCorrupted(DirectoryInfo caseFolder)
		{
			Log.Instance.Write(() => $"Case in folder {caseFolder} is corrupted");

			// Refresh is needed because DirectoryInfo caches Exists, and the folder may have been
			// moved since this object was made.
			caseFolder.Refresh();
			if (caseFolder.Exists)
			{
				this.corruptedFolder.EnsureExists();

				this.corruptedFolder.Refresh();

				var corruptedFolder = this.GetNewFolder(this.corruptedFolder);

				Log.Instance.Write(() => $"Moving case in folder {caseFolder} to corrupted folder");
				caseFolder.MoveSafe(corruptedFolder, false);
				Log.Instance.Write(() => $"Case in folder {caseFolder} moved to corrupted folder");
			}
		}

		private T AddCase<T>(T useCase)
			where T : AbstractCase
		{
			this.cases.Add(useCase);

			// The case is added to the list before NewCase fires, so handlers already see it in
			// GetCases.
			this.NewCase?.Invoke(this, useCase);
			return useCase;
		}

		private bool RemoveCase(AbstractCase useCase)
		{
			// CaseRemoved fires only when the case was actually in the list; the callers ignore
			// the return value.
			if (this.cases.Remove(useCase))
			{
				this.CaseRemoved?.Invoke(this, useCase);
			}

			return false;
		}

		private void MoveCases(DirectoryInfo sourceDirectory, DirectoryInfo targetDirectory, bool strict = false)
		{

			sourceDirectory.Refresh();
			if (sourceDirectory.Exists)
			{
				// ToArray reads every child before any move starts; unreadable children go to
				// "corrupt" during this step. The source folder is deleted only once all its
				// children are gone.
				var sourceCases = this.DeserializeCases(this.GetChildrenFolders(sourceDirectory), strict).ToArray();
				this.MoveCases(sourceCases, targetDirectory, strict);

				if (sourceDirectory.IsEmpty())
				{
					sourceDirectory.DeleteSafe();
				}
			}
		}

		private void MoveCases(IEnumerable<AbstractCase> sourceCases, DirectoryInfo targetDirectory, bool strict = false)
		{
			foreach (var useCase in sourceCases)
			{
				// Each case is moved into its own new GUID folder under the target.
				useCase.MoveTo(this.GetNewFolder(targetDirectory), strict);
			}
		}

		private void Upgrade()
		{
			// Root-level cases from the older layout are read with strict off and moved into
			// "valid" one at a time as the lazy sequence is enumerated.
			this.MoveCases(this.DeserializeCases(this.ValidRootCaseFolders, false), this.validFolder);

			var failuresFolder = this.rootFolder.GetSubdirectory("failures");
			// The older drawers are moved onto the new names before the retry, so cases from the
			// old "corrupted" drawer are included in the next step.
			failuresFolder.MoveSafe(this.failuresFolder, false);

			var corruptedFolder = this.rootFolder.GetSubdirectory("corrupted");
			corruptedFolder.MoveSafe(this.corruptedFolder, false);
			
			// Every case in "corrupt" is retried on each start, and those that now read
			// successfully go back to "valid".
			this.MoveCases(this.corruptedFolder, this.validFolder);
		}

		public delegate void CaseHandler(BrirelioCaseManager sender, AbstractCase useCase);

		private readonly IBrirelioEngineFactory engineFactory;
		/// <summary>
		/// The single in-memory list behind GetCases, the indexer, UseOnlineConnection and Dispose;
		/// it changes only through AddCase and RemoveCase.
		/// </summary>
		private readonly List<AbstractCase> cases;

		private readonly DirectoryInfo rootFolder;
		private readonly DirectoryInfo validFolder;
		private readonly DirectoryInfo failuresFolder;
		private readonly DirectoryInfo corruptedFolder;
	}
}
