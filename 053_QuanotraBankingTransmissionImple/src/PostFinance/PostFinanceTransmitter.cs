/*
 * Moves files over an established session by posting forms to the e-finance host: it lists the
 * available files, downloads each one, acknowledges single packets and uploads payment files.
 * DownloadFiles drives the download path. It calls GetFileDefinitions once, then GetFile for each
 * entry, and pushes each result to subscribers as a packet with a progress fraction. Each request
 * carries the session id as p_sess_id and runs the shared status check on the UTF-8 response text
 * before reading fields. The session must be a PostFinanceLoginSession, and AckFile expects the
 * packet type that DownloadFiles emits.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Storage.Log;
using Quanotra.Banking.Transmission.Communication;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Transmission.PostFinance;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
    internal class PostFinanceTransmitter : IPostFinanceTransmitter
    {
        private readonly string VendorId = "YOUR_VENDOR_ID";
        private readonly string Version = "1.0.0";
        private readonly string GetFilesListUrl = EFinanceHost.Root + "/ap/ba/ef/fsw/onl_kdl_file.sw_file_list_get";
        private readonly string GetFileUrl = EFinanceHost.Root + "/ap/ba/ef/fsw/appl/download/file";
        private readonly string UploadFileUrl = EFinanceHost.Root + "/ap/ba/ef/fsw/appl/upload/xmlfile";
        private readonly string AckFileUrl = EFinanceHost.Root + "/ap/ba/ef/fsw/onl_kdl_file.sw_file_ok";

        public IObservable<ITransmissionPacket> DownloadFiles(IUserConfig config, ILoginSession session, FileType fileType, bool downloadArchived)
        {
            // Observable.Create with a cancellation token makes the sequence cold. Each
            // subscription reruns the list request and all downloads, and disposing the
            // subscription signals ct.
            return Observable.Create<ITransmissionPacket>(
                async (IObserver<ITransmissionPacket> observer, CancellationToken ct) =>
                {
                    try
                    {
                        var fileFactory = InterfaceProvider.Provide<IFileFactory>();
                        var fileDefs = await this.GetFileDefinitions(
                                        config,
                                        session as PostFinanceLoginSession,
                                        fileType,
                                        downloadArchived,
                                        ct);
                        // fileNo counts from 1, so the last file reports 1.0. With 4 files the
                        // packets report 0.25, 0.5, 0.75 and 1.0.
                        var fileNo = 1;

                        foreach (var fileDef in fileDefs)
                        {
                            // Checked before each download: after cancellation the remaining
                            // entries are skipped, fileNo still advances, and the loop still ends
                            // with OnCompleted.
                            if (!ct.IsCancellationRequested)
                            {
                                var file = fileFactory.Create(fileDef.FileName, await GetFile(config, session as PostFinanceLoginSession, fileDef, ct));
                                // The cast to double avoids integer division, which would report 0
                                // for every file but the last. An empty list never reaches this
                                // line, and fileDefs is already a list, so Count() does not repeat
                                // the list request.
                                var packet = new PostFinanceTransmissionPacket(fileDef.Identification, file, (double)fileNo / fileDefs.Count());
                                observer.OnNext(packet);
                            }

                            fileNo++;
                        }
                        observer.OnCompleted();
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the list request or from a download ends the sequence
                        // through OnError; packets already pushed stay delivered.
                        observer.OnError(ex);
                    }
                });
        }

        public async Task AckFile(IUserConfig config, ILoginSession session, ITransmissionPacket packet, CancellationToken token)
        {
            InterfaceProvider.Provide<ILogger>()
                .WriteLine(config, "Tranmission::PostFinanceTramsmitter - Sending an Ack request with file name {0}", packet.File.FileName);

            var formData = new Dictionary<string, string>();
            // Precondition: packet must be a PostFinanceTransmissionPacket, as DownloadFiles
            // emits, and session a PostFinanceLoginSession. Other types cast to null, and the
            // reads below then throw.
            var packetFull = packet as PostFinanceTransmissionPacket;
            var sessionFull = session as PostFinanceLoginSession;

            formData.Add("p_sess_id", sessionFull.SessionId);
            formData.Add("p_filename", packet.File.FileName);
            // GetFile also sends p_aunr, taking it there from FileDefinition.Identification; here
            // it comes from the packet's FileId.
            formData.Add("p_aunr", packetFull.FileId);
            formData.Add("p_sess_exit", "0");

            var postdata = DataFormEncoder.Instance.EncodeAsUrl(formData);

            var response = await RequestSubmitter.Instance.PostAsync(config, this.AckFileUrl, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), postdata, token);
            var responseText = response.ToUTF8String();

            ResponseStatusChecker.Instance.CheckResponseStatus(config, responseText);
        }

        public async Task<bool> UploadPaymentFile(IUserConfig config, ILoginSession session, IFile file, string label, CancellationToken token)
        {
            // The arguments follow ExtractFileDefinition's order (id, name, type, format). The
            // file name serves as both id and name, the type is empty, and the format is the fixed
            // value 5, which is also logged and posted as p_file_format.
            var fileDef = new FileDefinition(file.FileName, file.FileName, "", "5");
            var formItems = new List<FormItem>();

            InterfaceProvider.Provide<ILogger>()
                .WriteLine(config, "Tranmission::PostFinanceTramsmitter - Sending an Upload request with file name {0} and format {1}", file.FileName, fileDef.Format);

            // The content is decoded as UTF-8 before sending, so bytes that are not valid UTF-8
            // are not posted unchanged.
            formItems.Add(new FormItem("p_kd_file_name", file.Content.ToUTF8String(), fileDef.FileName));
            // The label is cut to at most 20 characters: a 25-character label sends only its first
            // 20, and a null label throws in Count().
            formItems.Add(new FormItem("p_file_ref", label.Count() <= 20 ? label : label.Substring(0, 20)));
            formItems.Add(new FormItem("p_sess_id", (session as PostFinanceLoginSession).SessionId));
            formItems.Add(new FormItem("p_file_format", fileDef.Format));
            formItems.Add(new FormItem("p_ursprung", VendorId));
            formItems.Add(new FormItem("p_ursprung_vers", Version));
            formItems.Add(new FormItem("p_sess_exit", "0"));

            // The boundary is a dash prefix plus the current tick count in hex, and the same
            // string goes into both the body and the content type.
            var boundary = "---------------" + DateTime.Now.Ticks.ToString("x", CultureInfo.InvariantCulture);
            var postdata = DataFormEncoder.Instance.EncodeAsMultipartFormData(boundary, formItems);

            var response = await RequestSubmitter.Instance.PostAsync(config, this.UploadFileUrl, DataFormEncoder.Instance.GetContentTypeMultipartFormData(boundary), postdata, token);
            var responseText = response.ToUTF8String();

            ResponseStatusChecker.Instance.CheckResponseStatus(config, responseText);

            var fileStatus = DataExtractor.Instance.ExtractTextElement(responseText, "DATA");

            // True only when the DATA text is exactly FILE_ACCEPTED; any other text gives false.
            return (fileStatus == "FILE_ACCEPTED");
        }

        private async Task<IEnumerable<FileDefinition>> GetFileDefinitions(IUserConfig config, PostFinanceLoginSession session, FileType fileType, bool archive, CancellationToken token)
        {
            // The mapping is inverted: archive true sends 0 and false sends 1.
            var fileStatus = archive ? "0" : "1";
            var formData = new Dictionary<string, string>();

            formData.Add("p_sess_id", session.SessionId);
            // The enum's integer value is written in binary and left-padded with zeros to 10
            // digits, so 5 becomes 101 and then 0000000101. Longer binary strings are not
            // truncated.
            formData.Add("p_file_type", Convert.ToString((int)fileType, 2).PadLeft(10, '0'));
            formData.Add("p_file_status", fileStatus);

            var postdata = DataFormEncoder.Instance.EncodeAsUrl(formData);

            var response = await RequestSubmitter.Instance.PostAsync(config, this.GetFilesListUrl, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), postdata, token);
            var responseText = response.ToUTF8String();

            ResponseStatusChecker.Instance.CheckResponseStatus(config, responseText);

            // Each FILE element inside DATA becomes one FileDefinition. ToList fixes the result,
            // so DownloadFiles can count it and walk it without parsing again.
            return DataExtractor.Instance.ExtractTextElements(responseText, "DATA", "FILE")
                .Select(f => ExtractFileDefinition(f)).ToList();
        }

        private async Task<byte[]> GetFile(IUserConfig config, PostFinanceLoginSession session, FileDefinition fileDef, CancellationToken token)
        {
            InterfaceProvider.Provide<ILogger>()
                .WriteLine(config, "Tranmission::PostFinanceTramsmitter - Sending a GetFile request with file name {0}", fileDef.FileName);

            var formData = new Dictionary<string, string>();

            formData.Add("p_sess_id", session.SessionId);
            formData.Add("p_filename", fileDef.FileName);
            formData.Add("p_aunr", fileDef.Identification);
            formData.Add("p_file_typ", fileDef.Type);

            var postdata = DataFormEncoder.Instance.EncodeAsUrl(formData);

            var response = await RequestSubmitter.Instance.PostAsync(config, this.GetFileUrl, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), postdata, token);
            var responseText = response.ToUTF8String();

            ResponseStatusChecker.Instance.CheckResponseStatus(config, responseText);

            // The status check reads the decoded text, but the file content is taken from the raw
            // response bytes under FILE, so binary content does not pass through the UTF-8
            // conversion.
            return DataExtractor.Instance.ExtractBytes(response, "FILE");
        }

        private FileDefinition ExtractFileDefinition(string fileText)
        {
            // Reads four fields from the text of one FILE element and passes them in the
            // constructor order id, name, type, format.
            var id = DataExtractor.Instance.ExtractTextElement(fileText, "AUNR");
            var name = DataExtractor.Instance.ExtractTextElement(fileText, "FILE_NAME");
            var type = DataExtractor.Instance.ExtractTextElement(fileText, "FILETYP");
            var fileFormat = DataExtractor.Instance.ExtractTextElement(fileText, "FILE_FORMAT");

            return new FileDefinition(id, name, type, fileFormat);
        }
    }
}
