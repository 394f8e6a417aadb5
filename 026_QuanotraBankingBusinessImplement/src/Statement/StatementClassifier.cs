/*
 * Sorts incoming files into recognized bank statements and unrecognized file names. Each input is
 * expanded through UnarchiveSafe. Every resulting file tagged camt.053 or camt.052 is
 * test-deserialized, first against the camt.053 v4 schema and then against camt.052 v4, and is
 * recorded under the format that succeeded. All other files are listed by name as unknown. The two
 * lists, together with the supplied definitions, form the returned classification.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Implementation.Format;
using Quanotra.Banking.Business.Implementation.Resources.Camt053.V4;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Statement;
using Quanotra.Banking.Model.Payment;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.Statement
{
    internal class StatementClassifier : IStatementClassifier
    {
        public StatementClassifier()
        {
        }

        public IFileClassification Classify(IUserConfig config, IEnumerable<IFile> files, IEnumerable<IPaymentFileDefinition> definitions)
        {
            var accounts = new List<BusinessFile>();
            var unknown = new List<string>();

            // SelectMany flattens whatever UnarchiveSafe returns for each input into one sequence,
            // so the checks below apply to those results rather than to the inputs directly.
            foreach (var file in files.SelectMany(f => f.UnarchiveSafe()))
            {
                if ((file.IsOfType(FileFormats.Camt053)) || (file.IsOfType(FileFormats.Camt052)))
                {
                    // The camt.053 schema is tried first, so a file tagged camt.052 that also
                    // deserializes as camt.053 is recorded as Camt053.
                    if (file.CanDeserializeXmlFile<Document>(XmlSerializers.Instance.Camt053v4))
                    {
                        accounts.Add(new BusinessFile(file, FileFormats.Camt053, "4"));
                    }
                    else if (file.CanDeserializeXmlFile<Quanotra.Banking.Business.Implementation.Resources.Camt052.V4.Document>(XmlSerializers.Instance.Camt052v4))
                    {
                        // A camt.052 file is registered as Camt052 with version "4".
                        accounts.Add(new BusinessFile(file, FileFormats.Camt052, "4"));
                    }
                    else
                    {
                        // A file with a camt tag that fits neither v4 schema is reported by name,
                        // not as an error.
                        unknown.Add(file.FileName);
                    }
                }
                else
                {
                    unknown.Add(file.FileName);
                }
            }

            return new FileClassification(accounts, unknown, definitions);
        }
    }
}
