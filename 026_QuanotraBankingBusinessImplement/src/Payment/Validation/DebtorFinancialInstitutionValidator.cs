/*
 * Validates the debtor's financial institution. Unlike the creditor side, presence is checked with
 * CheckDoesExist for every payment type. The non-null checks are not chosen by payment type here:
 * BIC format, bank code format, the combined CheckBankCodeOrBic rule and the bank code type check,
 * each reported under its own field name.
 */
using Quanotra.Banking.Base;

using Quanotra.Banking.Model;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;

using Quanotra.Banking.Business.Payment;

using Quanotra.Banking.Business.Implementation.Validation;

using SinKien.IBAN4Net;


namespace Quanotra.Banking.Business.Implementation.Payment.Validation
{
	static class DebtorFinancialInstitutionValidator
	{
		public static IValidationReport ValidateAsDebtor(this IFinancialInstitution financialInstitution, ValidationConfig config, IValidationReportFieldName parentName)
		{
			var reportFactory = InterfaceProvider.Provide<IValidationReportFactory> ();
			var name		  = parentName.Add (nameof(IParty.FinancialInstitution));

			return reportFactory.Create
				(
					financialInstitution.CheckDoesExist (name),
					financialInstitution.ValidateSwiftFormat (config, name),
					financialInstitution.ValidateOnNotNull (config, name)
				);
		}
		
		static IValidationReport ValidateOnNotNull(this IFinancialInstitution financialInstitution, ValidationConfig config, IValidationReportFieldName name)
		{
			var reportFactory = InterfaceProvider.Provide<IValidationReportFactory> ();

			// A null institution gets an empty report here, so the presence check in
			// ValidateAsDebtor is the only one applied to it.
			if (financialInstitution is not null)
			{
				return reportFactory.Create
				(
					financialInstitution.Bic.CheckBicFormat (config, name.Add (nameof(financialInstitution.Bic))),
					financialInstitution.BankCode.CheckBankCodeFormat (config, name.Add (nameof(financialInstitution.BankCode))),
					financialInstitution.CheckBankCodeOrBic (config, name),
					financialInstitution.CheckBankCodeType (config, name.Add (nameof(financialInstitution.BankCodeType)))
				);
			}

			return reportFactory.Empty;
		}
	}
}
