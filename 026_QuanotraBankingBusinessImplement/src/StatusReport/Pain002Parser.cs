/*
 * Parses pain.002 status report documents, each paired with the payment file definition it
 * answers, into one combined result of status reports and ignored files. Parse walks the documents
 * with progress reporting and collects the reports from each document. ParseDocument checks the
 * message GUID and the sequence number against the definition, then joins the group-level reports
 * from HeaderParser with the order and transaction reports from PaymentOrderParser. A document
 * that throws during parsing is recorded as an invalid file and logged, and the remaining
 * documents are still processed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Implementation.Resources.Pain002.V3;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Storage.Log;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Business.Implementation.StatusReport
{
    internal class Pain002Parser
	{
		public IParsingResult<StatusReport> Parse(IUserConfig config, IEnumerable<Tuple<DocumentFile, IPaymentFileDefinition>> documents, Action<double> onProgression)
		{
            IEnumerable<StatusReport> reports = new List<StatusReport>();
            var ignoredFiles = new List<IParsingFileError>();

            documents.Progress(onProgression, (doc) =>
            {
                try
                {
                    // ToList forces the lazy query to run here, inside the try block, so an
                    // exception from this document is caught and logged against its file instead
                    // of surfacing later when the combined sequence is enumerated.
                    reports = reports.Concat(ParseDocument(config, doc).Where(report => report != null ).ToList());
                }
                catch (Exception ex)
                {
                    ignoredFiles.Add(new ParsingFileError(doc.Item1.FileName, ParsingError.Invalid.ToString(), false));
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, string.Format(CultureInfo.InvariantCulture, "Business::StatusReport - File {0} does not have a valid camt format and is ignored", doc.Item1.FileName));
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, ex.GetFullMessage());
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, ex.StackTrace);
                }
            });

            return new ParsingResult<StatusReport>(reports, ignoredFiles);
		}

        private IEnumerable<StatusReport> ParseDocument(IUserConfig config, Tuple<DocumentFile, IPaymentFileDefinition> doc)
        {
            // The cast throws if the deserialized object is not a V3 Document, and Parse then
            // reports the file as invalid.
            var document = (Document)doc.Item1.Document;
            var fileName = doc.Item1.FileName;
            var paymentFileDef = doc.Item2;

            if (document != null)
            {
                var id = document.ExtractDocumentIdentification();
                var sequenceNumber = document.ExtractDocumentSequenceNumber();

                // A document is parsed only when it has a message GUID and its sequence number
                // matches the definition's, meaning both are absent or both are present and equal.
                // For example, document 3 with definition 3 is parsed. Document 2 with definition
                // 3, or no number with definition 3, is skipped with a log line. Document 3 with
                // no definition number is skipped without logging.
                if (id != System.Guid.Empty && ((sequenceNumber == null && paymentFileDef.GenerationSequenceNumber == null) || (sequenceNumber != null && paymentFileDef.GenerationSequenceNumber != null && sequenceNumber == paymentFileDef.GenerationSequenceNumber)))
                {
                    if (sequenceNumber != null)
                    {
                        InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::StatusReport - Starting parsing of status report from file {0} with msgId {1}, sequence number {2}", fileName , id, sequenceNumber.Value);
                    }
                    else
                    {
                        InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::StatusReport - Starting parsing of status report from file {0} with msgId {1}, no sequence number", fileName, id);
                    }

                    // A non-empty id can only be read through CstmrPmtStsRpt, so in this branch
                    // both parse calls run and return lists.
                    var header = document.CstmrPmtStsRpt?.OrgnlGrpInfAndSts.Parse(config, fileName, paymentFileDef);
                    var order = document.CstmrPmtStsRpt?.OrgnlPmtInfAndSts.Parse(config, id, fileName, paymentFileDef);

                    return header.Concat(order).Where(report => report != null).ToList();
                }
                else if (id != System.Guid.Empty)
                { 
                    if (sequenceNumber != null && paymentFileDef.GenerationSequenceNumber != null && sequenceNumber != paymentFileDef.GenerationSequenceNumber)
                    {
                        InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::StatusReport - Skipping status report with msgId {0}, sequence number {1} because latest sequence is {2}", id, sequenceNumber == null ? -1 : sequenceNumber.Value, paymentFileDef.GenerationSequenceNumber.Value);
                    }
                    else
                    {
                        if (sequenceNumber == null && paymentFileDef.GenerationSequenceNumber != null)
                        {
                            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::StatusReport - Skipping status report with msgId {0}, no sequence number but latest sequence is {1}", id, paymentFileDef.GenerationSequenceNumber.Value);
                        }
                    }
                }
            }
            // Documents that are null, lack a message GUID or fail the sequence check contribute
            // no reports.
            return ParsingExtensions.EmptyStatusReportsList;
        }
	}
}
