/*
 * Keeps the upload step of a one-way case: sends the stored upload request to a web service, keeps
 * the parsed response and the SOAP request and response files, and moves the case to its next
 * state. Both constructors end with the same three optional files; the second rebuilds them from
 * the name/value pairs that GetData writes, so the two must read and write in the same order.
 * UploadData fills in the request, calls the service, saves both messages, sets state and error
 * flag, and then calls Write. Subclasses decide how a response is parsed and which states follow
 * upload and data release.
 */
using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.Engine.Message;
using Quanotra.Brirelio3.ToolBox;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using System.Xml.Linq;


namespace Quanotra.Brirelio3.Engine.Case
{
	public abstract class AbstractOneWayCase : AbstractCase
	{
		internal AbstractOneWayCase(DirectoryInfo folder, DateTime startTime, MessageSaver<AbstractUploadRequest> uploadRequest)
			: base (folder, startTime, uploadRequest)
		{
		}

		/// <summary>
		/// Reads, after the base entries, three groups in fixed order: a boolean flag and, only
		/// when it is true, a file name entry. This is the reverse of GetData, so changing the
		/// order in one place breaks the other.
		/// </summary>
		internal AbstractOneWayCase(DirectoryInfo folder, IEnumerator<Tuple<string, string>> data)
			: base(folder, data)
		{
			bool _hasUploadRequestSoapFile = data.ParseNextBool(Strings.UploadRequestSoapFileExists);
			FileInfo uploadRequestSoapFile = null;
			if (_hasUploadRequestSoapFile)
			{
				string uploadRequestSoapFileName = data.ParseNextString(Strings.UploadRequestSoapFile);
				uploadRequestSoapFile = folder.GetFileInfo(uploadRequestSoapFileName);
			}

			bool _uploadResponseFileExists = data.ParseNextBool(Strings.UploadResponseFileExists);
			MessageSaver<AbstractUploadResponse> uploadResponse = null;
			if (_uploadResponseFileExists)
			{
				string uploadResponseFileName = data.ParseNextString(Strings.UploadResponseFile);
				FileInfo uploadResponseFile = folder.GetFileInfo(uploadResponseFileName);
				// The subclass parser is kept by the saver so the response file can be parsed
				// again on Load.
				var uploadResponseInstanceCreator = this.GetUploadResponseInstanceCreator();
				uploadResponse = new MessageSaver<AbstractUploadResponse>(uploadResponseInstanceCreator, uploadResponseFile);
			}

			bool _uploadResponseSoapFileExists = data.ParseNextBool(Strings.UploadResponseSoapFileExists);
			FileInfo uploadResponseSoapFile = null;
			if (_uploadResponseSoapFileExists)
			{
				string uploadResponseSoapFileName = data.ParseNextString(Strings.UploadResponseSoapFile);
				uploadResponseSoapFile = folder.GetFileInfo(uploadResponseSoapFileName);
			}

			this.uploadRequestSoapFile = uploadRequestSoapFile;
			this.UploadResponse = uploadResponse;
			this.uploadResponseSoapFile = uploadResponseSoapFile;
		}

		/// <summary>
		/// Keys of the serialized entries; changing a value makes existing case data unreadable.
		/// </summary>
		private static class Strings
		{
			public static readonly string UploadRequestSoapFileExists = "Upload request soap file exists";
			public static readonly string UploadRequestSoapFile = "Upload request soap file";
			public static readonly string UploadResponseFileExists = "Upload response file exists";
			public static readonly string UploadResponseFile = "Upload response file";
			public static readonly string UploadResponseSoapFileExists = "Upload response soap file exists";
			public static readonly string UploadResponseSoapFile = "Upload response soap file";
		}

		protected abstract Func<XDocument, AbstractUploadResponse> GetUploadResponseInstanceCreator();


		#region Data files

		private FileInfo uploadRequestSoapFile;
		protected override FileInfo UploadRequestSoapFile
		{
			get { return this.uploadRequestSoapFile; }
		}

		/// <summary>
		/// Stays null until an upload has happened or a response file was recorded.
		/// </summary>
		internal MessageSaver<AbstractUploadResponse> UploadResponse { get; set; }

		#endregion



		public override void Load()
		{
			base.Load();

			// The response is optional, so cases that were never uploaded load without it.
			if (this.UploadResponse != null)
			{
				this.UploadResponse.Load();
			}
		}

		public override void ClearCache()
		{
			base.ClearCache();

			if (this.UploadResponse != null)
			{
				this.UploadResponse.ClearCache();
			}
		}


		/// <summary>
		/// Emits base entries first, then one flag per file with its name only when set. Example:
		/// with only a request SOAP file, the four entries after the base ones are (request soap
		/// exists, true), (request soap file, name), (response exists, false), (response soap
		/// exists, false).
		/// </summary>
		protected override IEnumerable<Tuple<string, string>> GetData()
		{
			foreach (var x in base.GetData())
			{
				yield return x;
			}

			bool _hasUploadRequestSoapFile = this.uploadRequestSoapFile != null;
			yield return TupleSerialization.CreateTupleForBool(Strings.UploadRequestSoapFileExists, _hasUploadRequestSoapFile);
			if (_hasUploadRequestSoapFile)
			{
				string uploadRequestSoapFileName = this.uploadRequestSoapFile.Name;
				yield return TupleSerialization.CreateTupleForString(Strings.UploadRequestSoapFile, uploadRequestSoapFileName);
			}

			bool uploadResponseFileExists = this.UploadResponse != null;
			yield return TupleSerialization.CreateTupleForBool(Strings.UploadResponseFileExists, uploadResponseFileExists);
			if (uploadResponseFileExists)
			{
				string uploadResponseFileName = this.UploadResponse.File.Name;
				yield return TupleSerialization.CreateTupleForString(Strings.UploadResponseFile, uploadResponseFileName);
			}

			bool _hasUploadResponseSoapFile = this.uploadResponseSoapFile != null;
			yield return TupleSerialization.CreateTupleForBool(Strings.UploadResponseSoapFileExists, _hasUploadResponseSoapFile);
			if (_hasUploadResponseSoapFile)
			{
				string uploadResponseSoapFileName = this.uploadResponseSoapFile.Name;
				yield return TupleSerialization.CreateTupleForString(Strings.UploadResponseSoapFile, uploadResponseSoapFileName);
			}
		}


		#region Upload

		private FileInfo uploadResponseSoapFile;

		/// <summary>
		/// Throws InvalidOperationException when IsStateValidForUpload is false, before any request
		/// field is changed.
		/// </summary>
		public void UploadData(BrirelioEngine engine)
		{
			if (!this.IsStateValidForUpload())
			{
				throw new InvalidOperationException("Invalid state");
			}

			AbstractUploadRequest request = this.UploadRequest.GetMessage();
			string requestId = engine.GenerateNewRequestId();
			request.SetRequestId(requestId);

			DateTime uploadTime = DateTime.Now;
			request.SetTransmissionDate(uploadTime);

			// New tick-based file paths are made for each call, and the web service gets them to
			// record the raw SOAP traffic.
			FileInfo uploadRequestSoapFile = this.GetUploadRequestSoapFile();
			FileInfo uploadResponseSoapFile = this.GetUploadResponseSoapFile();
			var responseInstanceCreator = this.GetUploadResponseInstanceCreator();

			var webService = engine.BuildSecuredWebService(uploadRequestSoapFile, uploadResponseSoapFile);

			XDocument rawResponse;
			try
			{
				rawResponse = webService.Call(request.AsText()).ToXDocument();
			}
			catch (SoapFaultException e)
			{
				// A fault detail gets a chance to throw its own exception; if it does not, the
				// original SOAP fault is rethrown and no case state has changed.
				var instance = e.Detail;
				if (instance != null)
				{
					instance.ThrowIfSalaryDeclarationFault();
				}
				throw;
			}
			AbstractUploadResponse response = responseInstanceCreator(rawResponse);

			FileInfo uploadResponseXmlFile = this.GetUploadResponseXmlFile();
			this.UploadResponse = new MessageSaver<AbstractUploadResponse>(responseInstanceCreator, uploadResponseXmlFile, response);

			// Case fields are updated only after a response was parsed, so a failed call leaves
			// the earlier upload data untouched.
			this.BrirelioId = response.GetDeclarationId();
			this.uploadRequestSoapFile = uploadRequestSoapFile;
			this.uploadResponseSoapFile = uploadResponseSoapFile;

			this.UploadRequest.Save();
			this.UploadResponse.Save();

			this.GoToStateAfterUpload();

			// When the request asks for no completion, the case skips straight past data release.
			bool noCompletionIsWanted = this.UploadRequest.GetMessage().IsCompletionUnwanted();
			if (noCompletionIsWanted)
			{
				this.GoToStateAfterDataRelease();
			}

			// Runs after the state changes, so a case can end up in its post-upload state and
			// still be flagged as an error.
			this.GoToErrorIfUploadResponseIsInvalid();

			this.Write();
		}

		private void GoToErrorIfUploadResponseIsInvalid()
		{
			// Any result other than Success sets IsError. If every result is Success, or there are
			// none, IsError is reset to false.
			bool isError = this.GetUploadResponseData()
				.PlausibilityResults
				.Any(r => r.Type != PlausibilityResultType.Success);

			this.IsError = isError;
		}

		#endregion


		#region Data release

		public virtual bool IsStateValidForUpload()
		{
			return !this.IsError;
		}

		/// <summary>
		/// Needs UploadResponse to be set, which happens after an upload or when a response file
		/// was recorded.
		/// </summary>
		public UploadResponse GetUploadResponseData()
		{
			AbstractUploadRequest request = this.UploadRequest.GetMessage();
			AbstractUploadResponse response = this.UploadResponse.GetMessage();
			FileInfo uploadResponseSoapFile = this.uploadResponseSoapFile;
			return response.GetUploadResponse(request, uploadResponseSoapFile);
		}

		/// <summary>
		/// Throws InvalidOperationException when the case is in error, unless a subclass overrides
		/// IsStateValidForDataRelease.
		/// </summary>
		public void NotifyThatDataHasBeenReleased()
		{
			if (!this.IsStateValidForDataRelease())
			{
				throw new InvalidOperationException("Invalid state");
			}

			this.GoToStateAfterDataRelease();

			this.Write();
		}

		public virtual bool IsStateValidForDataRelease()
		{
			return !this.IsError;
		}

		#endregion


		#region Done

		/// <summary>
		/// A substituted case can't be finished even if the base checks pass.
		/// </summary>
		public override bool IsStateIsValidForFinish()
		{
			return base.IsStateIsValidForFinish() && !this.IsSubstituted;
		}

		#endregion


		#region Paths

		/// <summary>
		/// Fixed name, so each upload replaces the earlier response XML, while the SOAP files get a
		/// new name each time.
		/// </summary>
		private FileInfo GetUploadResponseXmlFile()
		{
			return this.Folder.GetFileInfo("upload_response.xml");
		}

		protected FileInfo GetUploadRequestSoapFile()
		{
			return AbstractCase.GetFileNameWithTicks(this.Folder, "upload_request_", ".soap.xml");
		}

		private FileInfo GetUploadResponseSoapFile()
		{
			return AbstractCase.GetFileNameWithTicks(this.Folder, "upload_response_", ".soap.xml");
		}

		#endregion


		protected abstract void GoToStateAfterUpload();
		protected abstract void GoToStateAfterDataRelease();

	}
}
