/*
 * Declares a check of one BVR notification against its BVR account, returning an
 * IValidationReport.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.Business.Bvr
{
    public interface IBvrValidator
    {
        IValidationReport Validate(IUserConfig config, IBvrNotification bvr, IBvrAccount account);
    }
}
