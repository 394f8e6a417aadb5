using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Bvr;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Implementation.Format;
using Quanotra.Banking.Business.Implementation.Resources.Camt054.V2;
using Quanotra.Banking.Business.Implementation.Utils;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.Bvr
{
    /// <summary>
    /// Sorts incoming files, after unpacking archives, into supported kinds (camt.054 v2 or v4,
    /// camt.053 v4, V11) and unsupported ones.
    /// </summary>
    internal class BvrClassifier : IBvrClassifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BvrClassifier"/> class.
        /// </summary>
        public BvrClassifier()
        {
        }
        /// <summary>
        /// Classifier à partir de la liste d'IFile.
        /// </summary>
        /// <param name="files">Liste d'IFile à classifier.</param>
        /// <returns>retourne la classification des IFile.</returns>
        public IFileClassification Classify(IUserConfig config, IEnumerable<IFile> files)
        {
            var supported = new List<BusinessFile>();
            var unsupported = new List<string>();
            // Archives are expanded first, so the checks below see their entries rather than the
            // archive itself.
            foreach (var file in files.SelectMany(f => f.UnarchiveSafe()))
            {
                // The v2 schema is tried before v4; a file counts as v4 only when it does not
                // deserialise as v2.
                if (file.IsOfType(FileFormats.Camt054) && XmlExtensions.CanDeserializeXmlFile<Document>(XmlSerializers.Instance.Camt054v2, file))
                {
                    supported.Add(new BusinessFile(file, FileFormats.Camt054, "2"));
                }
                else if (file.IsOfType(FileFormats.Camt054) && XmlExtensions.CanDeserializeXmlFile<Resources.Camt054.V4.Document>(XmlSerializers.Instance.Camt054v4, file))
                {
                    // v4 files keep the Camt054 format and are told apart only by Version "4",
                    // so readers must branch on Version.
                    supported.Add(new BusinessFile(file, FileFormats.Camt054, "4"));
                }
                else if (file.IsOfType(FileFormats.Camt053) && XmlExtensions.CanDeserializeXmlFile<Resources.Camt053.V4.Document>(XmlSerializers.Instance.Camt053v4, file))
                {
                    supported.Add(new BusinessFile(file, FileFormats.Camt053, "4"));
                }
                else if (file.IsOfType(FileFormats.V11))
                {
                    // V11 files are accepted by their type alone, without any content check.
                    supported.Add(new BusinessFile(file, FileFormats.V11));
                }
                else if (!file.IsOfType(FileFormats.Zip))
                {
                    unsupported.Add(file.FileName);
                }
            }

            return new FileClassification(supported, unsupported);
        }
    }
}
