/*
 * Validates the debtor party. ValidateAsDebtor requires the party, and ValidateOnNotNull checks
 * the name's SWIFT format, its presence and its 70-character limit. The address is checked only
 * for SWIFT format, with no presence check as on the creditor side. Account and financial
 * institution go to their debtor validators.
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
	static class DebtorValidator
	{
		public static IValidationReport ValidateAsDebtor(this IParty debtor, ValidationConfig config, IValidationReportFieldName parentName)
		{
			var reportFactory = InterfaceProvider.Provide<IValidationReportFactory> ();
			// The field segment is the literal Debtor rather than a nameof expression, so every
			// nested field name starts from Debtor.
			var name		  = parentName.Add ("Debtor");

			return reportFactory.Create
				(
					debtor.CheckDoesExist (name),
					debtor.ValidateOnNotNull (config, name)
				);
		}
		
		static IValidationReport ValidateOnNotNull(this IParty debtor, ValidationConfig config, IValidationReportFieldName name)
		{
			var reportFactory = InterfaceProvider.Provide<IValidationReportFactory> ();

			if (debtor is not null)
			{
				return reportFactory.Create
				(
					debtor.Name.CheckSwiftFormat (config, name.Add (nameof(debtor.Name))),
					debtor.Address.ValidateSwiftFormat (config, name.Add (nameof(debtor.Address))),
					debtor.Name.CheckDoesExist (name.Add (nameof(debtor.Name))),
					debtor.Name.CheckMaxLength (70, name.Add (nameof(debtor.Name))),
					debtor.Account.ValidateAsDebtor (config, name),
					debtor.FinancialInstitution.ValidateAsDebtor (config, name)
				);
			}

			return reportFactory.Empty;
		}
	}
}
