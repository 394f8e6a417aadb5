/*
 * Talks to the e-finance file service through form POSTs: it lists and downloads files, uploads a
 * payment file and acknowledges a downloaded file. Each request carries the session id as
 * p_sess_id and is sent through RequestSubmitter. Its reply is passed to ResponseStatusChecker,
 * which throws on any non-Ok status before the DATA or FILE content is read. DownloadFiles fetches
 * the list first, then downloads each listed file and wraps it in a PostFinanceTransmissionPacket;
 * AckFile expects such a packet because it reads its FileId. Sessions must be EFinanceLoginSession
 * instances, since they are cast with as and then dereferenced.
 */
namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
	using Quanotra.Banking.Base.Config;
	using Quanotra.Banking.Base.Extensions;
	using Quanotra.Banking.Base.Json;
	using Quanotra.Banking.Base.Utils;
	using Quanotra.Banking.Storage.Log;
	using Quanotra.Banking.Transmission.Communication;
	using Quanotra.Banking.Transmission.Login;
	using Quanotra.Banking.Transmission.PostFinance;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net.Http;
	using System.Security.Authentication;
	using System.Threading;
	using System.Threading.Tasks;

	using InterfaceProvider = Quanotra.Banking.Base.InterfaceProvider;

	class EFinanceTransmitter : IEFinanceTransmitter
	{
		/// <summary>
		/// Cannot be cancelled, since both inner calls get CancellationToken.None. Files are
		/// fetched one after another, and a failure on any file throws and discards the packets
		/// built so far.
		/// </summary>
		public async Task<IEnumerable<ITransmissionPacket>> DownloadFiles(IUserConfig config, ILoginSession session, FileType fileType, bool downloadArchived)
		{
			var fileFactory = InterfaceProvider.Provide<IFileFactory>();
			var packets = new List<ITransmissionPacket>();

			InterfaceProvider.Provide<ILogger>().WriteLine(config, "Tranmission::EFinanceTramsmitter - Sending an GetFiles request with file type {0}", fileType);
			var fileDefs = await GetFileDefinitions(config, session as EFinanceLoginSession, fileType, downloadArchived, CancellationToken.None);
			int fileNo = 1;
			foreach (var fileDef in fileDefs)
			{
				var content = await GetFile(config, session as EFinanceLoginSession, fileDef, CancellationToken.None);
				var file = fileFactory.Create(fileDef.FileName, content);
				// Progression is the share of files done: with 3 files it is 1/3, 2/3, then 1.0.
				// An empty list yields no packets and no division.
				var packet = new PostFinanceTransmissionPacket(fileDef.Identification, file, fileNo / (double)fileDefs.Count());
				packets.Add(packet);
				fileNo++;
			}

			return packets;
		}
        /// <summary>
        /// Tells the server a downloaded file was handled, identified by its file name and by the
        /// FileId of the PostFinanceTransmissionPacket. Any other packet type gives null from the
        /// cast, and reading FileId then fails.
        /// </summary>
        public async Task AckFile(IUserConfig config, ILoginSession session, ITransmissionPacket packet, CancellationToken token)
		{
			InterfaceProvider.Provide<ILogger>().WriteLine(config, "Tranmission::EFinanceTramsmitter - Sending an Ack request with file name {0}", packet.File.FileName);
			var formEntries = new Dictionary<string, string>
			{
				{ "p_sess_id", (session as EFinanceLoginSession).SessionId },
				{ "p_filename", packet.File.FileName },
				{ "p_aunr", (packet as PostFinanceTransmissionPacket).FileId },
				{ "p_sess_exit", "0" }
			};

			var postData = DataFormEncoder.Instance.EncodeAsUrl(formEntries);
			var response = await RequestSubmitter.Instance.PostAsync(config, AckFileUrl, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), postData, token);
			ResponseStatusChecker.Instance.CheckResponseStatus(config, response.ToUTF8String());
		}

        public async Task<bool> UploadPaymentFile(IUserConfig config, ILoginSession session, IFile file, string label, CancellationToken token)
		{
			// The file name serves as both identification and name, with an empty type and format
			// "5"; only the name and the format are sent.
			var fileDef = new FileDefinition(file.FileName, file.FileName, "", "5");

			var formItems = new List<FormItem>();

			InterfaceProvider.Provide<ILogger>().WriteLine(config, "Tranmission::EFinanceTramsmitter - Sending an Upload request with file name {0} and format {1}", file.FileName, fileDef.Format);
			// The only item given a file name, so this part carries the file content as UTF-8
			// text.
			formItems.Add(new FormItem("p_kd_file_name", file.Content.ToUTF8String(), fileDef.FileName));
			// The reference is cut to its first 20 characters, e.g. a 25-character label loses its
			// last 5.
			formItems.Add(new FormItem("p_file_ref", label.Count() > 20 ? label.Substring(0,20) : label));
			formItems.Add(new FormItem("p_sess_id", (session as EFinanceLoginSession).SessionId));	
			formItems.Add(new FormItem("p_file_format", fileDef.Format));
			formItems.Add(new FormItem("p_ursprung", VendorId));
			formItems.Add(new FormItem("p_ursprung_vers", Version));
			formItems.Add(new FormItem("p_sess_exit", "0"));

			// Dashes plus the current tick count in hex, so the boundary changes from call to
			// call. The same value goes to the encoder and the content type so that the two agree.
			var boundary = "---------------" + DateTime.Now.Ticks.ToString("x", System.Globalization.CultureInfo.InvariantCulture);		

			var postData = DataFormEncoder.Instance.EncodeAsMultipartFormData(boundary, formItems);

			var response = await RequestSubmitter.Instance.PostAsync(config, UploadFileUrl, DataFormEncoder.Instance.GetContentTypeMultipartFormData(boundary), postData, token);
			var responseStr = response.ToUTF8String();
			ResponseStatusChecker.Instance.CheckResponseStatus(config, responseStr);

			// Status errors have already thrown, so false means the reply was Ok but its DATA text
			// is not FILE_ACCEPTED.
			return DataExtractor.Instance.ExtractTextElement(responseStr, "DATA") == "FILE_ACCEPTED";
		}

		private async Task<IEnumerable<FileDefinition>> GetFileDefinitions(IUserConfig config, EFinanceLoginSession session, FileType fileType, bool archive, CancellationToken token)
		{
			// An archived listing sends status "0", otherwise "1".
			var fileStatus = archive ? "0" : "1";
			var formData = new Dictionary<string, string>
			{
				{ "p_sess_id", session.SessionId },
				{ "p_file_type", ConvertFileType(fileType) },
				{ "p_file_status", fileStatus }
			};

			var postData = DataFormEncoder.Instance.EncodeAsUrl(formData);
			var response = await RequestSubmitter.Instance.PostAsync(config, GetFilesListUrl, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), postData, token);
			var responseAsStr = response.ToUTF8String();
			ResponseStatusChecker.Instance.CheckResponseStatus(config, responseAsStr);

			// StatusReport, which shares its value with Notification, drops format "3"; every
			// other type keeps all files.
			return (DataExtractor.Instance.ExtractTextElements(responseAsStr, "DATA", "FILE")
				.Select(f => ExtractFileDefinition(f))
				.Where(def => fileType == FileType.StatusReport ? def.Format != "3" : true)).ToList();
		}

		/// <summary>
		/// The reply is checked as UTF-8 text, then the file bytes are taken from the FILE element
		/// of the raw reply.
		/// </summary>
		private async Task<byte[]> GetFile(IUserConfig config, EFinanceLoginSession session, FileDefinition fileDef, CancellationToken token)
		{
			InterfaceProvider.Provide<ILogger>().WriteLine(config, "Tranmission::EFinanceTramsmitter - Sending a GetFile request with file name {0}", fileDef.FileName);
			var formEntries = new Dictionary<string, string>
			{
				{ "p_sess_id", session.SessionId },
				{ "p_filename", fileDef.FileName },
				{ "p_aunr", fileDef.Identification },
				{ "p_file_typ", fileDef.Type }
			};

			var postData = DataFormEncoder.Instance.EncodeAsUrl(formEntries);
			var response = await RequestSubmitter.Instance.PostAsync(config, GetFileUrl, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), postData, token);
			ResponseStatusChecker.Instance.CheckResponseStatus(config, response.ToUTF8String());

			return DataExtractor.Instance.ExtractBytes(response, "FILE");
		}

		/// <summary>
		/// Reads the four fields of one FILE element; AUNR becomes the identification that is later
		/// sent back as p_aunr.
		/// </summary>
		private FileDefinition ExtractFileDefinition(string fileText)
		{
			var identification = DataExtractor.Instance.ExtractTextElement(fileText, "AUNR");
			var fileName = DataExtractor.Instance.ExtractTextElement(fileText, "FILE_NAME");
			var type = DataExtractor.Instance.ExtractTextElement(fileText, "FILETYP");
			var format = DataExtractor.Instance.ExtractTextElement(fileText, "FILE_FORMAT");
			return new FileDefinition(identification, fileName, type, format);
		}

		/// <summary>
		/// Writes the enum's integer value in binary, left-padded with zeros to 10 digits: 5 gives
		/// "0000000101". Values above 1023 produce more than 10 digits, because PadLeft never
		/// truncates.
		/// </summary>
		private string ConvertFileType(FileType fileType)
		{
			return Convert.ToString((int)fileType, 2).PadLeft(10, '0');
		}

		/// <summary>
		/// Sent as p_ursprung and p_ursprung_vers with every upload.
		/// </summary>
		private readonly string VendorId = "558";
		private readonly string Version = "1.0.0";
		private readonly string GetFilesListUrl = EFinanceHost.Root + "/ap/ba/ef/fsw/onl_kdl_file.sw_file_list_get";
		private readonly string GetFileUrl = EFinanceHost.Root + "/ap/ba/ef/fsw/appl/download/file";
		private readonly string UploadFileUrl = EFinanceHost.Root + "/ap/ba/ef/fsw/appl/upload/xmlfile";
		private readonly string AckFileUrl = EFinanceHost.Root + "/ap/ba/ef/fsw/onl_kdl_file.sw_file_ok";
	}
}
