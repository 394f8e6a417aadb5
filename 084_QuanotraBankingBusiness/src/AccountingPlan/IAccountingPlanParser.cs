/*
 * Declares the parsing of a file classification into accounting plan templates, with an optional
 * callback that receives progress as a double.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Account;
using System;

namespace Quanotra.Banking.Business.AccountingPlan
{
    public interface IAccountingPlanParser
    {
        IParsingResult<IAccountingPlanTemplate> Parse(IUserConfig config, IFileClassification files, Action<double> onProgression = null);
    }
}
