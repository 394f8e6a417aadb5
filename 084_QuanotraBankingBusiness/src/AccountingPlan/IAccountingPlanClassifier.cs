/*
 * Declares the sorting of input files for accounting plan import into supported files and
 * unsupported ones with errors.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Format;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.AccountingPlan
{
    public interface IAccountingPlanClassifier
    {
        IFileClassification Classify(IUserConfig config, IEnumerable<IFile> files);
    }
}
