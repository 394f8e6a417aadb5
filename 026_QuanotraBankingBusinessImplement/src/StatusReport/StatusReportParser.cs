/*
 * Turns received pain.002 v3 status report files into validated results, one per payment. Each
 * report is linked to its payment file definition through the document identification read from
 * it. Reports with no matching definition are dropped without a trace. Reports that fail
 * deserialization are logged and returned as ignored files. The remaining documents pass through
 * Pain002Parser, whose items StatusReportValidator groups per payment. Any exception that escapes
 * is wrapped in a ProcessingException.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Exceptions;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Implementation.Format;
using Quanotra.Banking.Business.Implementation.Resources.Pain002.V3;
using Quanotra.Banking.Business.Implementation.StatusReport.Validation;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.StatusReport;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Storage.Log;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.StatusReport
{
    internal class StatusReportParser : IStatusReportParser
    {
        public StatusReportParser()
        {
        }

        public IParsingResult<(string, Guid, IValidationReport, IEnumerable<string>)> Parse(IUserConfig config, IFileClassification files, Action<double> onProgression = null)
        {
            try
            {
                List<IParsingFileError> ignoredFiles = new List<IParsingFileError>();
                // The classification must be a FileClassification; otherwise this access throws
                // and surfaces as the ProcessingException below.
                var defs = (files as FileClassification).Definitions;

                var documents = files
                    .OfFormat(FileFormats.Pain002, "3")
                    .Select(file =>
                    {
                        // The report is deserialized here to read its identification, and again
                        // below to build the DocumentFile. The Guid is formatted with "N" (32 hex
                        // digits, no hyphens) as the lookup key.
                        var def = defs.ExtractDefinition(this.ExtractPaymentFileIdentification(config, file).ToString("N"));
                        // Returning null drops the file, which the later Where filter removes; it
                        // is not added to ignoredFiles.
                        if (def is null)
                        {
                            return null;
                        }

                        try
                        {
                            return new Tuple<DocumentFile, IPaymentFileDefinition>(
                                new DocumentFile(file.FileName, file.DeserializeXmlFile<Document>(XmlSerializers.Instance.Pain002v3)),
                                def);
                        }
                        catch (Exception ex)
                        {
                            // Unlike an unmatched definition, a file that fails here is reported
                            // back to the caller as Unsupported.
                            ignoredFiles.Add(new ParsingFileError(file.FileName, ParsingError.Unsupported.ToString(), false));

                            InterfaceProvider
                                .Provide<ILogger>()
                                .WriteLine(config,
                                    "Business::StatusReport - File {0} does not have a valid pain.002 (v3) format and is ignored",
                                    file.FileName);

                            InterfaceProvider
                                .Provide<ILogger>()
                                .WriteLine(config, ex);

                            return null;
                        }
                    })
                    .Where(doc => doc != null)
                    .ToList();

                // The progress callback is passed straight through, so only Pain002Parser reports
                // progress.
                var parsingResult = new Pain002Parser().Parse(config, documents, onProgression);

                // Items are materialized with ToList so validation runs here, inside the try. This
                // method's ignored files come before those reported by Pain002Parser.
                return new ParsingResult<(string paymentIdentification, Guid orderId, IValidationReport validationResult, IEnumerable<string>xmlFileNames)>(
                    items: new StatusReportValidator().Validate(parsingResult.Items).ToList(),
                    ignoredFiles: ignoredFiles.Concat(parsingResult.IgnoredFiles));
            }
            catch (Exception ex)
            {
                // Every failure, including a logging failure, surfaces as this single exception
                // type with the cause kept as inner exception.
                throw new ProcessingException("Some of the received status report files could not be processed", ex);
            }
        }

        private Guid ExtractPaymentFileIdentification(IUserConfig config, IFile statusReportFile)
        {
            return statusReportFile
                .DeserializeXmlFile<Document>(XmlSerializers.Instance.Pain002v3)
                .ExtractDocumentIdentification();
        }
    }
}
