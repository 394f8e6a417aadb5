/*
 * Validates the creditor party of an atomic payment. ValidateAsCreditor requires the party to be
 * present. When the party is not null, ValidateOnNotNull checks the name's SWIFT format and its
 * 70-character limit, name and address presence, and the address itself. It then hands the account
 * and the financial institution to their own creditor validators, all under the Creditor field
 * name.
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
	static class CreditorValidator
	{
		public static IValidationReport ValidateAsCreditor(this IParty creditor, ValidationConfig config, IValidationReportFieldName parentName)
		{
			var reportFactory = InterfaceProvider.Provide<IValidationReportFactory> ();
			var name		  = parentName.Add (nameof(IAtomicPayment.Creditor));

			return reportFactory.Create
				(
					creditor.CheckDoesExist (name),
					creditor.ValidateOnNotNull (config, name)
				);
		}

		static IValidationReport ValidateOnNotNull(this IParty creditor, ValidationConfig config, IValidationReportFieldName name)
		{
			var reportFactory = InterfaceProvider.Provide<IValidationReportFactory> ();

			// The existence report and this detail report are both built even for a null creditor,
			// so this guard keeps the detail branch from dereferencing it.
			if (creditor is not null)
			{
				return reportFactory.Create
				(
					creditor.Name.CheckSwiftFormat (config, name.Add (nameof(creditor.Name))),
					creditor.ValidateNameAndAddressExistance (config, name),
					creditor.Name.CheckMaxLength (70, name.Add (nameof(creditor.Name))),
					creditor.Address.Validate (config, name),
					creditor.Account.ValidateAsCreditor (config, name),
					creditor.FinancialInstitution.ValidateAsCreditor (config, name)
				);
			}

			return reportFactory.Empty;
		}

		static IValidationReport ValidateNameAndAddressExistance(this IParty creditor, ValidationConfig config, IValidationReportFieldName name)
		{
			var reportFactory = InterfaceProvider.Provide<IValidationReportFactory> ();

			// For Isr, the name and address checks switch from CheckDoesExist to CheckShouldExist;
			// every other payment type uses CheckDoesExist.
			if (config.PaymentType == PaymentType.Isr)
			{
				return reportFactory.Create
				(
					creditor.Name.CheckShouldExist (name.Add (nameof(creditor.Name))),
					creditor.Address.CheckShouldExist (name.Add (nameof(creditor.Address)))
				);
			}
			else
			{
				return reportFactory.Create
				(
					creditor.Name.CheckDoesExist (name.Add (nameof(creditor.Name))),
					creditor.Address.CheckDoesExist (name.Add (nameof(creditor.Address)))
				);
			}
		}
	}
}
