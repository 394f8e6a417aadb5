/*
 * Sorts incoming files into pain.002 V3 status reports and unknown files. Archives are expanded
 * first through UnarchiveSafe. Each contained file is accepted only if it is of the Pain002 type
 * and the V3 serializer can deserialize it as a Document. Accepted files are tagged with format
 * Pain002 and version 3, the rest are kept by file name, and the payment definitions are passed
 * through to the classification.
 */
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Implementation.Format;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Implementation.Resources.Pain002.V3;
using Quanotra.Banking.Business.StatusReport;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Business.Implementation.StatusReport
{
    internal class StatusReportClassifier : IStatusReportClassifier
    {
        public IFileClassification Classify(IUserConfig config, IEnumerable<IFile> files, IEnumerable<IPaymentFileDefinition> definitions)
        {
            var businessFiles = new List<BusinessFile>();
            var unknownFiles = new List<string>();

            foreach (var file in files.SelectMany(f => f.UnarchiveSafe()))
            {
                if (file.IsOfType(FileFormats.Pain002) && XmlSerializers.Instance.Pain002v3.CanDeserializeXmlFile<Document>(file))
                {
                    businessFiles.Add(new BusinessFile(file, FileFormats.Pain002, "3"));
                }
                else
                {
                    unknownFiles.Add(file.FileName);
                }
            }

            return new FileClassification(businessFiles, unknownFiles, definitions);
        }
    }
}
