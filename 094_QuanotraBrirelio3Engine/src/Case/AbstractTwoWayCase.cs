/*
 * Extends a one-way case with a series of download attempts. Each attempt is four entries at the
 * same index of four lists: a saved request message, its SOAP file, a saved response message and
 * its SOAP file. A case is either built fresh, with no attempts, or rebuilt from key/value tuples
 * that GetData later writes back in the same order. DownloadData calls the web service, records
 * one attempt and moves the state. IntegrateData, ReintegrateData and GenerateSummaryFile all read
 * the last download response and cast its result to a success.
 */
using System;
using System.Xml.Linq;
using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.Engine.Message;
using Quanotra.Brirelio3.ToolBox;
using System.Collections.ObjectModel;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Quanotra.Brirelio3.Engine.Case
{
	public abstract class AbstractTwoWayCase
		: AbstractOneWayCase
	{
		/// <summary>
		/// A fresh case starts with no attempts, so the first generated file names use number 1
		/// (Count 0 + 1).
		/// </summary>
		internal AbstractTwoWayCase(DirectoryInfo folder, DateTime startTime, MessageSaver<AbstractUploadRequest> request)
			: base(folder, startTime, request)
		{
			this.downloadRequests = new List<MessageSaver<AbstractDownloadRequest>> ();
			this.downloadRequestSoapFiles = new List<FileInfo> ();

			this.downloadResponses = new List<MessageSaver<AbstractDownloadResponse>> ();
			this.downloadResponseSoapFiles = new List<FileInfo> ();
		}

		/// <summary>
		/// Rebuilds the attempts from serialized tuples. It reads the count, then four strings per
		/// attempt in a fixed order: request file, request SOAP file, response file, response SOAP
		/// file. This order must match GetData exactly. For example, a count of 2 consumes one
		/// count tuple plus eight name tuples. The lists are filled in locals and only then
		/// assigned to the readonly fields.
		/// </summary>
		internal AbstractTwoWayCase(DirectoryInfo folder, IEnumerator<Tuple<String, String>> data)
			: base (folder, data)
		{
			var downloadRequests = new List<MessageSaver<AbstractDownloadRequest>>();
			var downloadRequestSoapFiles = new List<FileInfo>();
			var downloadResponses = new List<MessageSaver<AbstractDownloadResponse>>();
			var downloadResponseSoapFiles = new List<FileInfo>();

			// These abstract methods run while the base constructor is still executing. Overrides
			// must therefore not rely on fields that the subclass constructor sets.
			var downloadRequestCreator = GetDownloadRequestInstanceCreator();
			var downloadResponseCreator = GetDownloadResponseInstanceCreator();

			var nbDownloadAttempts = data.ParseNextInt(Strings.NbDownloadAttempts);

			for (int i = 0; i < nbDownloadAttempts; i++)
			{
				var downloadRequestFileName = data.ParseNextString(Strings.DownloadRequestFile);
				// Only a name is stored, so each file is resolved against the case folder.
				var downloadRequestFile = Tools.GetFileInfo (folder, downloadRequestFileName);
				var downloadRequest = new MessageSaver<AbstractDownloadRequest>(downloadRequestCreator, downloadRequestFile);
				downloadRequests.Add(downloadRequest);

				var downloadRequestSoapFileName = data.ParseNextString(Strings.DownloadRequestSoapFile);
				var downloadRequestSoapFile = Tools.GetFileInfo (folder, downloadRequestSoapFileName);
				downloadRequestSoapFiles.Add(downloadRequestSoapFile);

				var downloadResponseFileName = data.ParseNextString(Strings.DownloadResponseFile);
				var downloadResponseFile = Tools.GetFileInfo (folder, downloadResponseFileName);
				var downloadResponse = new MessageSaver<AbstractDownloadResponse>(downloadResponseCreator, downloadResponseFile);
				downloadResponses.Add(downloadResponse);

				var downloadResponseSoapFileName = data.ParseNextString(Strings.DownloadResponseSoapFile);
				var downloadResponseSoapFile = Tools.GetFileInfo (folder, downloadResponseSoapFileName);
				downloadResponseSoapFiles.Add(downloadResponseSoapFile);
			}

			this.downloadRequests = downloadRequests;
			this.downloadRequestSoapFiles = downloadRequestSoapFiles;
			this.downloadResponses = downloadResponses;
			this.downloadResponseSoapFiles = downloadResponseSoapFiles;
		}

		/// <summary>
		/// Wraps the live list, so the count seen here grows as DownloadData adds attempts. The
		/// file-name helpers rely on this.
		/// </summary>
		internal ReadOnlyCollection<MessageSaver<AbstractDownloadRequest>> DownloadRequests
		{
			get
			{
				return this.downloadRequests.AsReadOnly();
			}
		}

		internal ReadOnlyCollection<MessageSaver<AbstractDownloadResponse>> DownloadResponses
		{
			get
			{
				return this.downloadResponses.AsReadOnly();
			}
		}

		/// <summary>
		/// Loads the base data first, then every request, then every response.
		/// </summary>
		public override void Load()
		{
			base.Load();

			foreach (var downloadRequest in this.downloadRequests)
			{
				downloadRequest.Load();
			}

			foreach (var downloadResponse in this.downloadResponses)
			{
				downloadResponse.Load();
			}
		}

		/// <summary>
		/// Clears the base cache, then the cache of every saved download message.
		/// </summary>
		public override void ClearCache()
		{
			base.ClearCache();

			foreach (var downloadRequest in this.downloadRequests)
			{
				downloadRequest.ClearCache();
			}

			foreach (var downloadResponse in this.downloadResponses)
			{
				downloadResponse.ClearCache();
			}
		}

		/// <summary>
		/// Yields the base tuples first, then the attempt count, then four names per attempt in the
		/// order the reading constructor expects. Only File.Name is written, not the full path, so
		/// a reloaded case resolves the files against its own folder.
		/// </summary>
		protected override IEnumerable<Tuple<String, String>> GetData()
		{
			foreach (var tuple in base.GetData())
			{
				yield return tuple;
			}

			var nbDownloadAttempts = downloadRequests.Count;
			yield return TupleSerialization.CreateTupleForInt(Strings.NbDownloadAttempts, nbDownloadAttempts);

			for (int i = 0; i < nbDownloadAttempts; i++)
			{
				var downloadRequest = downloadRequests[i];
				var downloadRequestFileName = downloadRequest.File.Name;
				yield return TupleSerialization.CreateTupleForString(Strings.DownloadRequestFile, downloadRequestFileName);
				
				var downloadRequestSoapFile = downloadRequestSoapFiles[i];
				var downloadRequestSoapFileName = downloadRequestSoapFile.Name;
				yield return TupleSerialization.CreateTupleForString(Strings.DownloadRequestSoapFile, downloadRequestSoapFileName);

				var downloadResponse = downloadResponses[i];
				var downloadResponseFileName = downloadResponse.File.Name;
				yield return TupleSerialization.CreateTupleForString(Strings.DownloadResponseFile, downloadResponseFileName);

				var downloadResponseSoapFile = downloadResponseSoapFiles[i];
				var downloadResponseSoapFileName = downloadResponseSoapFile.Name;
				yield return TupleSerialization.CreateTupleForString(Strings.DownloadResponseSoapFile, downloadResponseSoapFileName);
			}
		}

		/// <summary>
		/// The request is built from a copy of the upload request's XML context, a new request id
		/// from the engine, the local current time, credential data taken from the upload response,
		/// and the insurance from the upload request. The SOAP file names are fixed before the
		/// call, because the secured web service is built with them.
		/// </summary>
		public void DownloadData(BrirelioEngine engine)
		{
			if (!IsStateValidForDownload()) throw new InvalidOperationException("Invalid state");

			var uploadRequest = UploadRequest.GetMessage();
			var uploadResponse = UploadResponse.GetMessage();

			var xml = uploadRequest.GetXmlRequestContextCopy();
			var requestId = engine.GenerateNewRequestId();
			var requestTimeStamp = DateTime.Now;
			var bvgLppcredentialData = uploadResponse.GetBvgLppCredentialData();
			var insurance = uploadRequest.GetBvgLppInsurance();
			var downloadRequestBuilderFunction = GetDownloadRequestBuilder();
			var downloadRequest = downloadRequestBuilderFunction(xml, requestId, requestTimeStamp, bvgLppcredentialData, insurance);
			var downloadRequestSoapFile = GetDownloadRequestSoapFile();
			var downloadResponseSoapFile = GetDownloadResponseSoapFile();

			var downloadRequestMessageCreator = GetDownloadRequestInstanceCreator();
			var downloadResponseMessageCreator = GetDownloadResponseInstanceCreator();

			var downloadBrirelioWebService = engine.BuildSecuredWebService(downloadRequestSoapFile, downloadResponseSoapFile);
			
			XDocument downloadResponseSoapMessage;
			
			try
			{
				// If the call throws, nothing below runs and the four lists stay unchanged, so a
				// failed call leaves no attempt recorded.
				downloadResponseSoapMessage = downloadBrirelioWebService.Call(downloadRequest.AsText()).ToXDocument();
			}
			catch (SoapFaultException ex)
			{
				if (ex.Detail != null)
				{
					// A fault detail can be turned into a more specific salary-declaration
					// exception. Otherwise the original fault is rethrown unchanged.
					ex.Detail.ThrowIfSalaryDeclarationFault();
				}

				throw;
			}

			var downloadResponseMessage = downloadResponseMessageCreator(downloadResponseSoapMessage);


			// Both XML names use the old Count + 1. The request name is computed before its add,
			// and the response name is computed before the response is added. For example, after
			// one attempt both files are numbered 2.
			var downloadRequestFile = GetDownloadRequestXmlFile();
			var newDownloadRequest = new MessageSaver<AbstractDownloadRequest>(downloadRequestMessageCreator, downloadRequestFile, downloadRequest);
			newDownloadRequest.Save();
			downloadRequests.Add(newDownloadRequest);
			downloadRequestSoapFiles.Add(downloadRequestSoapFile);
			
			var downloadResponseFile = GetDownloadResponseXmlFile();
			var newDownloadResponse = new MessageSaver<AbstractDownloadResponse>(downloadResponseMessageCreator, downloadResponseFile, downloadResponseMessage);
			newDownloadResponse.Save();
			downloadResponses.Add(newDownloadResponse);
			downloadResponseSoapFiles.Add(downloadResponseSoapFile);
			
			// On success the subclass chooses the next state. On error IsError blocks any later
			// download or integration. If neither holds, the attempt is still recorded and the
			// state is unchanged, so DownloadData can be called again.
			if (downloadResponseMessage.IsSuccess())
			{
				GoToStateAfterDownload();
			}
			else if (downloadResponseMessage.IsError())
			{
				IsError = true;
			}

			// Write runs only after the lists and flags have been updated.
			Write();
		}

		/// <summary>
		/// Virtual so that subclasses can add their own state conditions.
		/// </summary>
		public virtual bool IsStateValidForDownload()
		{
			return !IsError && !IsSubstituted;
		}

		/// <summary>
		/// Pairs the message at each index with the SOAP file at the same index.
		/// </summary>
		public ReadOnlyCollection<DownloadRequest> GetDownloadRequestData()
		{
			List<DownloadRequest> res = new List<DownloadRequest>();
			for (int i = 0; i < downloadRequests.Count; i++)
			{
				var uploadRequestSoapFile = downloadRequestSoapFiles[i];
				var downloadRequest = downloadRequests[i].GetMessage();
				var downloadRequestData = downloadRequest.GetDownloadRequest(uploadRequestSoapFile);
				res.Add(downloadRequestData);
			}

			return res.AsReadOnly();
		}

		public ReadOnlyCollection<DownloadResponse> GetDownloadResponseData()
		{
			List<DownloadResponse> res = new List<DownloadResponse>();
			for (int i = 0; i < downloadResponses.Count; i++)
			{
				var uploadResponseSoapFile = downloadResponseSoapFiles[i];
				var downloadResponse = downloadResponses[i].GetMessage();
				var downloadResponseData = downloadResponse.GetDownloadResponse(uploadResponseSoapFile);
				res.Add(downloadResponseData);
			}

			return res.AsReadOnly();
		}

		/// <summary>
		/// Test cases skip writing the integration file but are still marked done, timestamped and
		/// moved to the next state. If Integrate throws, IsDone stays false and Write is not
		/// called.
		/// </summary>
		public void IntegrateData(BrirelioCaseManager manager)
		{
			if (!IsStateValidForIntegration()) throw new InvalidOperationException("Invalid state");

			var uploadRequestData = GetUploadRequestData();
			if (!uploadRequestData.IsTestCase)
			{
				Integrate(manager);
			}

			IsDone = true;
			EndTime = DateTime.Now;

			GoToStateAfterIntegration();

			Write();
		}

		public virtual bool IsStateValidForIntegration()
		{
			return 
				!IsError && 
				!IsSubstituted;
		}

		/// <summary>
		/// GetDownloadResponseData().Last() throws if there are no attempts. The cast throws if the
		/// last result is not a SalaryResultSuccess.
		/// </summary>
		void Integrate(BrirelioCaseManager manager)
		{
			var integrationdir = manager.GetNewOutputFile();
			var caseid = manager.GetCaseId(this);

			var lastDownloadResponseData = GetDownloadResponseData().Last();
			SalaryResultSuccess salaryResultSuccess = (SalaryResultSuccess)lastDownloadResponseData.SalaryResult;

			try
			{
				IntegrationFileWriter.WriteIntegrationFile(integrationdir, caseid, salaryResultSuccess);
			}
			catch (Exception)
			{
				// Tries to remove a partial output file, ignores any error from that cleanup, and
				// then rethrows the original writing exception.
				try
				{
					if (integrationdir.Exists)
					{
						integrationdir.Delete();
					}
				}
				catch (Exception)
				{

				}
				throw;
			}
		}

		/// <summary>
		/// Unlike IntegrateData, this does not touch IsDone, EndTime or the state, and it does not
		/// call Write.
		/// </summary>
		public void ReintegrateData(BrirelioCaseManager manager)
		{
			if (!IsStateValidForReintegration()) throw new InvalidOperationException("Invalid state");

			var uploadRequestData = this.GetUploadRequestData();
			if (!uploadRequestData.IsTestCase)
			{
				Integrate(manager);
			}
		}

		public virtual bool IsStateValidForReintegration()
		{
			return
				!IsError &&
				!IsSubstituted;
		}

		public virtual bool IsStateValidForSummaryFileGeneration()
		{
			return
				!IsError &&
				!IsSubstituted;
		}

		public virtual bool IsCaseTypeValidForSummaryFileGeneration()
		{
			return true;
		}

		/// <summary>
		/// Both the state check and the case-type check must pass. The summary file combines the
		/// last successful salary result with the upload request's company and employees and the
		/// caller's software employees.
		/// </summary>
		public void GenerateSummaryFile(BrirelioCaseManager brirelioCaseManager, IEnumerable<Data.Employee> softwareEmployees)
		{
			if (!IsStateValidForSummaryFileGeneration()) throw new InvalidOperationException("Invalid state");
			if (!IsCaseTypeValidForSummaryFileGeneration()) throw new InvalidOperationException("Invalid case type");

			var file = brirelioCaseManager.SummaryFile;
			var uploadRequest = UploadRequest.GetMessage();
			var lastDownloadResponseData = GetDownloadResponseData().Last();
			var caseType = this.Type;
			var company = uploadRequest.GetCompany();
			var salaryResultSuccess = (SalaryResultSuccess)lastDownloadResponseData.SalaryResult;
			var uploadRequestEmployees = uploadRequest.GetEmployees();
			SummaryFileWriter.WriteSummaryFile(file, caseType, company, salaryResultSuccess, uploadRequestEmployees, softwareEmployees);
		}

		/// <summary>
		/// Produces "download_request_&lt;n&gt;.xml", with n formatted in the invariant culture and
		/// equal to the current count + 1.
		/// </summary>
		FileInfo GetDownloadRequestXmlFile()
		{
			return AbstractTwoWayCase.GetFileName(Folder, "download_request_", DownloadRequests.Count + 1, ".xml");
		}

		FileInfo GetDownloadResponseXmlFile()
		{
			return AbstractTwoWayCase.GetFileName(Folder, "download_response_", DownloadResponses.Count + 1, ".xml");
		}

		FileInfo GetDownloadRequestSoapFile()
		{
			return AbstractTwoWayCase.GetFileNameWithTicks(Folder, "download_request_", DownloadRequests.Count + 1, ".soap.xml");
		}

		FileInfo GetDownloadResponseSoapFile()
		{
			return AbstractTwoWayCase.GetFileNameWithTicks(Folder, "download_response_", DownloadResponses.Count + 1, ".soap.xml");
		}

		static FileInfo GetFileName(DirectoryInfo folder, String prefix, Int32 nb, string suffix)
		{
			var filename = prefix + nb.ToString(CultureInfo.InvariantCulture) + suffix;
			return Tools.GetFileInfo(folder, filename);
		}

		/// <summary>
		/// Appends an underscore after the number, for example "download_request_2_", and leaves
		/// the rest of the name to AbstractCase.GetFileNameWithTicks.
		/// </summary>
		static FileInfo GetFileNameWithTicks(DirectoryInfo folder, String prefix, Int32 nb, string suffix)
		{
			var filename = prefix + nb.ToString(CultureInfo.InvariantCulture) + "_";
			return AbstractCase.GetFileNameWithTicks(folder, filename, suffix);
		}

		/// <summary>
		/// These four lists are parallel by index and are only ever appended together.
		/// </summary>
		private readonly List<MessageSaver<AbstractDownloadRequest>> downloadRequests;
		private readonly List<FileInfo> downloadRequestSoapFiles;
		private readonly List<MessageSaver<AbstractDownloadResponse>> downloadResponses;
		private readonly List<FileInfo> downloadResponseSoapFiles;

		protected abstract Func<XDocument, AbstractDownloadRequest> GetDownloadRequestInstanceCreator();
		protected abstract Func<XDocument, AbstractDownloadResponse> GetDownloadResponseInstanceCreator();
		protected abstract Func<XElement, String, DateTime, CredentialData, Insurance, AbstractDownloadRequest> GetDownloadRequestBuilder();
		protected abstract void GoToStateAfterDownload();
		protected abstract void GoToStateAfterIntegration();

		/// <summary>
		/// Keys for the tuple serialization. Changing any text here stops existing case data from
		/// being read back.
		/// </summary>
		private static class Strings
		{
			public static readonly String NbDownloadAttempts = "Nb download attempts";
			public static readonly String DownloadRequestFile = "Download request file";
			public static readonly String DownloadRequestSoapFile = "Download request soap file";
			public static readonly String DownloadResponseFile = "Download response file";
			public static readonly String DownloadResponseSoapFile = "Download request soap file";
		}

	}
}
