using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.Engine.Message;
using Quanotra.Brirelio3.ToolBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

namespace Quanotra.Brirelio3.Engine.Case
{
	/// <summary>
	/// This class deals with all cases made by Brirelio Engine.
	/// A case is define as a process done between the engine and one of the responder with which the
	/// engine is able to communicate. Currently, a case consist of
	/// 
	/// 	1. an EIV declaration or
	/// 	2. a one way PIV declaration (w/o result polling) or
	/// 	3. a two way PIV declaration (w/ result polling) or
	/// 	4. a two way PIV notification for employees (w/ result polling).
	/// </summary>
	public sealed class BrirelioCaseManager
	{
		/// <summary>
		/// Every case folder found directly under the folder is read here, so an unreadable one is
		/// moved to the corrupted subfolder while the manager is being built.
		/// </summary>
		public BrirelioCaseManager(DirectoryInfo folder)
		{
			this.folder = folder;
			this.failureFolder = new DirectoryInfo (Path.Combine (folder.FullName, "failures"));
			this.corruptedFolder = new DirectoryInfo (Path.Combine (folder.FullName, "corrupted"));

			// The list is materialised at once so that the lazy read, and the moves it triggers,
			// finish before any case is returned; cases start in StartTime order and new ones are
			// appended at the end.
			this.cases = this.ReadCases ().OrderBy (c => c.StartTime).ToList ();
		}

		/// <summary>
		/// Gets the folder.
		/// </summary>
		public DirectoryInfo Folder
		{
			get
			{
				return this.folder;
			}
		}

		/// <summary>
		/// Gets or sets the main output folder.
		/// </summary>
		public DirectoryInfo OutputFolder
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the default output file.
		/// </summary>
		public FileInfo OutputFile
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the summary file.
		/// </summary>
		public FileInfo SummaryFile
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the current cases.
		/// </summary>
		public ReadOnlyCollection<AbstractCase> GetCases()
		{
			return this.cases.AsReadOnly ();
		}

		/// <summary>
		/// Gets the case from the case identifier.
		/// </summary>
		public AbstractCase GetCaseFromCaseId(string id)
		{
			// The case identifier is the name of the case folder, which is a fresh GUID string;
			// null is returned when no case has that name.
			return this.cases.FirstOrDefault (c => c.Folder.Name == id);
		}

		/// <summary>
		/// Gets the case identifier.
		/// </summary>
		public string GetCaseId(AbstractCase brirelioCase)
		{
			return brirelioCase.Folder.Name;
		}

		/// <summary>
		/// Creates a new <see cref="EivDeclarationCase"/>.
		/// </summary>
		public EivDeclarationCase CreateEivDeclarationCase(BrirelioEngine engine, SalaryDeclarationRequest request, Substitution substitution)
		{
			var caseFolder = this.GetNewCaseFolder ();
			var newCase = EivDeclarationCase.CreateCase (engine, caseFolder, request, substitution);
			this.cases.Add (newCase);
			return newCase;
		}

		/// <summary>
		/// Creates a new <see cref="OneWayPivDeclarationCase"/>.
		/// </summary>
		public OneWayPivDeclarationCase CreateOnePivDeclarationCase(BrirelioEngine engine, SalaryDeclarationRequest request, Substitution substitution)
		{
			var caseFolder = this.GetNewCaseFolder ();
			var newCase = OneWayPivDeclarationCase.CreateCase (engine, caseFolder, request, substitution);
			this.cases.Add (newCase);
			return newCase;
		}

		/// <summary>
		/// Creates a new <see cref="TwoWayPivDeclarationCase"/>.
		/// </summary>
		public TwoWayPivDeclarationCase CreateTwoWayDeclarationCase(BrirelioEngine engine, SalaryDeclarationRequest request, Substitution substitution)
		{
			var caseFolder = this.GetNewCaseFolder ();
			var newCase = TwoWayPivDeclarationCase.CreateCase (engine, caseFolder, request, substitution);
			this.cases.Add (newCase);
			return newCase;
		}

		/// <summary>
		/// Creates a new <see cref="TwoWayPivSynchronizationCase"/>.
		/// </summary>
		public TwoWayPivSynchronizationCase CreateTwoWaySynchronizationCase(BrirelioEngine engine, ContractSynchronizationRequest request)
		{
			var caseFolder = this.GetNewCaseFolder ();
			var newCase = TwoWayPivSynchronizationCase.CreateCase (engine, caseFolder, request);
			this.cases.Add (newCase);
			return newCase;
		}

		/// <summary>
		/// Gets a new case folder.
		/// </summary>
		private DirectoryInfo GetNewCaseFolder()
		{
			// The folder is created right after its name is picked, so a later call sees it as
			// existing and picks another name.
			var caseFolder = this.GetNewFolder (this.folder);
			caseFolder.Create ();
			return caseFolder;
		}

		/// <summary>
		/// Marks the case as failure.
		/// </summary>
		public void MarkAsFailure(AbstractCase abstractCase, FileInfo originalInputFile)
		{
			Log.Instance.Write(() => "Case " + abstractCase.BrirelioId + " has failed.");
			// A case that was already removed, or never belonged to this manager, is ignored, so
			// calling this twice moves nothing the second time.
			if (this.cases.Contains (abstractCase))
			{
				this.cases.Remove (abstractCase);
				var caseFolder = abstractCase.Folder;
				// Refresh is needed because DirectoryInfo caches Exists; without it a folder
				// deleted since it was read could still look present.
				caseFolder.Refresh ();
				if (caseFolder.Exists)
				{
					Tools.EnsureExistence (this.failureFolder);
					var newCaseFolder = this.GetNewFolder (this.failureFolder);
					var newOrginalInputFile = Path.Combine (newCaseFolder.FullName, "originalInputFile.xml");
					// The folder is moved before the input copy, since MoveTo needs the target
					// path to be absent and CopyTo needs the target folder to exist.
					caseFolder.MoveTo (newCaseFolder.FullName);
					Log.Instance.Write(() => "Case " + abstractCase.BrirelioId + " moved to failure folder.");
					originalInputFile.CopyTo (newOrginalInputFile);
					Log.Instance.Write(() => "Input file for case " + abstractCase.BrirelioId + " copied to failure folder.");
				}
			}
		}

		/// <summary>
		/// Writes the file with all the failure.
		/// </summary>
		public void WriteFailure(string content)
		{
			Tools.EnsureExistence (this.failureFolder);
			var now = DateTime.Now;
			// Names carry only second precision, for example "failure 2024-03-05 14-07-09.log";
			// two writes in the same second target the same file and the second overwrites the
			// first.
			var template = "failure {0:0000}-{1:00}-{2:00} {3:00}-{4:00}-{5:00}.log";
			var fileName = string.Format (template, now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);

			var path = Path.Combine (this.failureFolder.FullName, fileName);
			File.WriteAllText (path, content);
		}

		/// <summary>
		/// Mars as corrupted.
		/// </summary>
		public void MarAsCorrupted(AbstractCase abstractCase)
		{
			Log.Instance.Write(() => "Case " + abstractCase.BrirelioId + " is corrupted");
			
			// A case not in the list is ignored, so only cases this manager knows about are moved.
			if (this.cases.Contains (abstractCase))
			{
				this.cases.Remove (abstractCase);
				var caseFolder = abstractCase.Folder;
				Log.Instance.Write(() => "Moving case " + abstractCase.BrirelioId + " to corrupted folder");
				this.MarkAsCorrupted (caseFolder);
				Log.Instance.Write(() => "Case " + abstractCase.BrirelioId + " moved to corrupted folder");
			}
		}

		/// <summary>
		/// Marks as corrupted.
		/// </summary>
		private void MarkAsCorrupted(DirectoryInfo caseFolder)
		{
			Log.Instance.Write(() => "Case in folder " + caseFolder + " is corrupted");
			// Exists is refreshed because a folder may have been removed since the DirectoryInfo
			// was made; a folder that is gone is left alone.
			caseFolder.Refresh ();
			if (caseFolder.Exists)
			{
				Tools.EnsureExistence (this.corruptedFolder);
				var corruptedCaseFolder = this.GetNewFolder (this.corruptedFolder);
				Log.Instance.Write(() => "Moving case in folder " + caseFolder + " to corrupted folder");
				caseFolder.MoveTo (corruptedCaseFolder.FullName);
				Log.Instance.Write(() => "Case in folder " + caseFolder + " moved to corrupted folder");
			}
		}

		/// <summary>
		/// Gets a new unused folder name within the <paramref name="rootFolder"/>.
		/// </summary>
		private DirectoryInfo GetNewFolder(DirectoryInfo rootFolder)
		{
			DirectoryInfo result = null;
			// Guid collisions are not expected, so the loop almost always runs once; it only
			// checks that nothing with that name exists at this moment.
			while (result == null)
			{
				var name = rootFolder.FullName;
				var guid = Guid.NewGuid ().ToString ();
				var path = Path.Combine (name, guid);
				var candidateFolder = new DirectoryInfo (path);
				if (!candidateFolder.Exists)
				{
					result = candidateFolder;
				}
			}
			return result;
		}



		/// <summary>
		/// Gets a new unused file name within the output folder.
		/// </summary>
		internal FileInfo GetNewOutputFile()
		{
			FileInfo result = null;
			// OutputFolder must be set before this is called. The file is not created here, so the
			// name is only free when checked.
			while (result == null)
			{
				var name = this.OutputFolder.FullName;
				var guid = Guid.NewGuid ().ToString ();
				var path = Path.Combine (name, guid);
				var candidateFile = new FileInfo (path);
				if (!candidateFile.Exists)
				{
					result = candidateFile;
				}
			}
			return result;
		}

		/// <summary>
		/// Reads all cases. Also gets rid of corrupted cases.
		/// </summary>
		private IEnumerable<AbstractCase> ReadCases()
		{
			// This is an iterator, so folders are read and corrupted ones moved only while the
			// result is being enumerated.
			foreach (var caseFolder in this.GetCaseFolders ())
			{
				AbstractCase brirelioCase;
				try
				{
					brirelioCase = AbstractCase.Read (caseFolder);
				}
				catch
				{
					// Any exception from reading counts as corruption, and the folder is moved
					// aside so it is not read again at the next start.
					this.MarkAsCorrupted (caseFolder);
					brirelioCase = null;
				}

				if (brirelioCase != null)
				{
					yield return brirelioCase;
				}
			}
		}

		/// <summary>
		/// Gets all case folders.
		/// </summary>
		private IEnumerable<DirectoryInfo> GetCaseFolders()
		{
			// The failures and corrupted subfolders live inside the same root, so they are
			// excluded here or they would be read as cases.
			return this.folder
				.GetDirectories ()
				.Where (folder => !Tools.AreDirectoryEqual (folder, this.failureFolder))
				.Where (folder => !Tools.AreDirectoryEqual (folder, this.corruptedFolder));
		}

		private readonly DirectoryInfo folder;
		private readonly DirectoryInfo failureFolder;
		private readonly DirectoryInfo corruptedFolder;

		private readonly List<AbstractCase> cases;

	}

}
