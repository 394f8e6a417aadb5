/*
 * Validates the debtor's account. ValidateAsDebtor requires the account and checks its SWIFT
 * format. ValidateOnNotNull, for a non-null account only, checks that an IBAN should exist, checks
 * the IBAN format, and applies CheckIbanOrNumber, all under the Account field name.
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
	static class DebtorAccountValidator
	{
		public static IValidationReport ValidateAsDebtor(this IAccount account, ValidationConfig config, IValidationReportFieldName parentName)
		{
			var reportFactory = InterfaceProvider.Provide<IValidationReportFactory> ();
			var name		  = parentName.Add (nameof(IParty.Account));

			return reportFactory.Create
				(
					account.CheckDoesExist (name),
					account.ValidateSwiftFormat (config, name),
					account.ValidateOnNotNull (config, name)
				);
		}

		static IValidationReport ValidateOnNotNull(this IAccount account, ValidationConfig config, IValidationReportFieldName name)
		{
			var reportFactory = InterfaceProvider.Provide<IValidationReportFactory> ();
			
			if (account is not null)
			{
				// IBAN presence and format are reported under Account.Iban, while
				// CheckIbanOrNumber is called on the whole account and receives the account-level
				// name.
				return reportFactory.Create
				(
					account.Iban.CheckShouldExist (name.Add (nameof(account.Iban))),
					account.Iban.CheckIbanFormat (config, name.Add (nameof(account.Iban))),
					account.CheckIbanOrNumber (config, name)
				);
			}

			return reportFactory.Empty;
		}
	}
}
