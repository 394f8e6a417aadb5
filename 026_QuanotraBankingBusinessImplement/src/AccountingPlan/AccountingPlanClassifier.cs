using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.AccountingPlan;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Implementation.Format;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Storage.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.AccountingPlan
{
    /// <summary>
    /// File categorization of the accounting plans.
    /// </summary>
    internal class AccountingPlanClassifier
        : IAccountingPlanClassifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AccountingPlanClassifier"/> class.
        /// </summary>
        public AccountingPlanClassifier() { }

        /// <summary>
        /// Classifies files into accounting plan templates or ignored files.
        /// </summary>
        /// <param name="config">User configuration.</param>
        /// <param name="files">Files.</param>
        /// <returns>
        /// Classified files.
        /// </returns>
        public IFileClassification Classify
        (
            IUserConfig config,
            IEnumerable<IFile> files
        )
        {
            var businessFiles = new List<BusinessFile>();
            var ignoredFiles = new List<string>();

            // Archives are expanded first, so every contained file is classified on its own.
            foreach (var file in files.SelectMany(f => f.UnarchiveSafe()))
            {
                if (file.IsOfType(FileFormats.Crp))
                {
                    businessFiles.Add(new BusinessFile(file, FileFormats.Crp));
                }
                else
                {
                    // Non-template files are kept by name only so they can be reported as ignored.
                    ignoredFiles.Add(file.FileName);
                }
            }

            return new FileClassification
            (
                supportedBusinessFiles: businessFiles,
                unsupportedFiles: ignoredFiles
            );
        }
    }
}
