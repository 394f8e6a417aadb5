/*
 * Validates one BVR notification against a possibly null BVR account, merging three checks under
 * the "Bvr" field name: the client BVR number is present, an account was found for it, and the
 * reference fits the account's format. Any exception raised during the checks is wrapped in a
 * ValidationException.
 */
using System;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Business.Bvr;
using Quanotra.Banking.Business.Exceptions;
using Quanotra.Banking.Business.Implementation.Bvr.Validation;
using Quanotra.Banking.Business.Implementation.Validation;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;

namespace Quanotra.Banking.Business.Implementation.Bvr
{
    internal sealed class BvrValidator : IBvrValidator
    {
        public IValidationReport Validate(IUserConfig config, IBvrNotification bvr, IBvrAccount account)
        {
            try
            {
                var formFieldName = InterfaceProvider.Provide<IValidationReportFieldNameFactory>().Create("Bvr");

                // When account is null, ValidateAsClientNumber yields a missing-account warning
                // and ValidateAsReference returns an empty report, so reference checks are
                // silently skipped.
                var reports = InterfaceProvider.Provide<IValidationReportFactory>()
                    .Create(
                        bvr.ClientBvrNumber.CheckDoesExist(formFieldName.Add("BvrNumber")),
                        bvr.ClientBvrNumber.ValidateAsClientNumber(account, formFieldName),
                        bvr.BvrReferenceNumber.ValidateAsReference(account, formFieldName));

                return reports;
            }
            catch (Exception e)
            {
                throw new ValidationException("An error has occurred during the bvr validation", e);
            }
        }
    }
}
