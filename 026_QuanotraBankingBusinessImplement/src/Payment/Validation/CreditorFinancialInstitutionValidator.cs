/*
 * Validates the creditor's financial institution according to config.PaymentType.
 * ValidateAsCreditor builds the field name and passes three sub-reports to the report factory: a
 * presence rule chosen by payment type, a SWIFT format check, and detailed checks that
 * ValidateOnNotNull runs only for a non-null institution. Those detailed checks call
 * ValidateOnType, which picks ValidateOnDomestic, ValidateOnDomesticForeign,
 * ValidateOnInternational or the Sepa BIC check, and compares the bank code type against CHBCC.
 * Each helper fetches its factories from InterfaceProvider on every call and keeps no state of its
 * own.
 */
using Quanotra.Banking.Base;

using Quanotra.Banking.Model;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;

using Quanotra.Banking.Business.Payment;

using Quanotra.Banking.Business.Implementation.Validation;

using SinKien.IBAN4Net;
using Quanotra.Banking.Business.Payment.Validation;


namespace Quanotra.Banking.Business.Implementation.Payment.Validation
{
	static class CreditorFinancialInstitutionValidator
	{
		/// <summary>
		/// All three arguments are evaluated before Create runs, so the presence and format checks
		/// are built even for a null institution; only the third step guards against null before
		/// reading members.
		/// </summary>
		public static IValidationReport ValidateAsCreditor(this IFinancialInstitution financialInstitution, ValidationConfig config, IValidationReportFieldName parentName)
		{
			var reportFactory = InterfaceProvider.Provide<IValidationReportFactory> ();
			// The field name is the parent's name extended with FinancialInstitution, so every
			// nested check reports under the party's institution.
			var name		  = parentName.Add (nameof(IParty.FinancialInstitution));

			return reportFactory.Create
				(
					financialInstitution.ValidateExistance (config, name),
					financialInstitution.ValidateSwiftFormat (config, name),
					financialInstitution.ValidateOnNotNull (config, name)
				);
		}
		
		/// <summary>
		/// Cheque, DomesticPostalOrder, Isr and PostalIs require the institution to be absent, BankIs accepts
		/// either, and every other payment type requires it.
		/// </summary>
		static IValidationReport ValidateExistance(this IFinancialInstitution financialInstitution, ValidationConfig config, IValidationReportFieldName name)
		{
			var reportFactory = InterfaceProvider.Provide<IValidationReportFactory> ();

			switch (config.PaymentType)
			{
				case PaymentType.Cheque:
				case PaymentType.DomesticPostalOrder:
				case PaymentType.Isr:
				case PaymentType.PostalIs:
					return financialInstitution.CheckDoesNotExist (name);
				case PaymentType.BankIs:
					return reportFactory.Empty;
				default:
					return financialInstitution.CheckDoesExist (name);
			}
		}

		static IValidationReport ValidateOnNotNull(this IFinancialInstitution financialInstitution, ValidationConfig config, IValidationReportFieldName name)
		{
			var reportFactory = InterfaceProvider.Provide<IValidationReportFactory> ();

			// Guards every member access below. A null institution gets an empty report here,
			// which leaves ValidateExistance as the only rule that reacts to a missing
			// institution.
			if (financialInstitution is not null)
			{
				// The BIC format, bank code format and bank code type checks run for every payment
				// type; only ValidateOnType changes with the type.
				return reportFactory.Create
				(
					financialInstitution.ValidateOnType (config, name),
					financialInstitution.Bic.CheckBicFormat (config, name.Add (nameof(financialInstitution.Bic))),
					financialInstitution.BankCode.CheckBankCodeFormat (config, name.Add (nameof(financialInstitution.BankCode))),
					financialInstitution.CheckBankCodeType (config, name.Add (nameof(financialInstitution.BankCodeType)))
				);
			}

			return reportFactory.Empty;
		}

		/// <summary>
		/// Only Domestic, DomesticForeignCurrency, Sepa and International carry type rules; every other payment type
		/// gets an empty report.
		/// </summary>
		static IValidationReport ValidateOnType(this IFinancialInstitution financialInstitution, ValidationConfig config, IValidationReportFieldName name)
		{
			var reportFactory = InterfaceProvider.Provide<IValidationReportFactory> ();

			switch (config.PaymentType)
			{
				// Domestic and DomesticForeignCurrency require the bank code type to equal the
				// CHBCC name, International requires it to differ, and Sepa only checks that a BIC
				// is present.
				case PaymentType.Domestic:
					return reportFactory.Create
					(
						financialInstitution.ValidateOnDomestic (config, name),
						financialInstitution.BankCodeType.CheckEqual (name.Add (nameof(financialInstitution.BankCodeType)), BankCodeType.CHBCC.ToString ())
					);
				case PaymentType.DomesticForeignCurrency:
					return reportFactory.Create
					(
						financialInstitution.ValidateOnDomesticForeign (config, name),
						financialInstitution.BankCodeType.CheckEqual (name.Add (nameof(financialInstitution.BankCodeType)), BankCodeType.CHBCC.ToString ())
					);
				case PaymentType.Sepa:
					return reportFactory.Create
					(
						financialInstitution.Bic.CheckDoesExist (name.Add (nameof(financialInstitution.Bic)))
					);
				case PaymentType.International:
					return reportFactory.Create
					(
						financialInstitution.ValidateOnInternational (config, name),
						financialInstitution.BankCodeType.CheckNotEqual (name.Add (nameof(financialInstitution.BankCodeType)), BankCodeType.CHBCC.ToString ())
					);
				default:
					return reportFactory.Empty;
			}
		}

		static IValidationReport ValidateOnDomestic(this IFinancialInstitution financialInstitution, ValidationConfig config, IValidationReportFieldName name)
		{
			var reportFactory 		 = InterfaceProvider.Provide<IValidationReportFactory> ();
			var reportMessageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory> ();

			// The error fires only when the BIC is blank and the bank code pair is incomplete.
			// Example: Bic empty, BankCode set and BankCodeType whitespace gives the BankCodeOrBic
			// error, while any non-blank Bic skips both inner checks.
			if (string.IsNullOrWhiteSpace (financialInstitution.Bic))
			{
				if (string.IsNullOrWhiteSpace (financialInstitution.BankCode) || string.IsNullOrWhiteSpace (financialInstitution.BankCodeType))
				{
					return reportFactory.CreateWithErrors
					(
						reportMessageFactory.Create (name.ToString (), ValidationErrorCodes.FinancialInstitutionBankCodeOrBic.ToString ())
					);
				}
			}

			return reportFactory.Empty;
		}

		static IValidationReport ValidateOnDomesticForeign(this IFinancialInstitution financialInstitution, ValidationConfig config, IValidationReportFieldName name)
		{
			var reportFactory 		 = InterfaceProvider.Provide<IValidationReportFactory> ();
			var reportMessageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory> ();

			// Three fallbacks are tried in order: a non-blank BIC, then a complete bank code and
			// bank code type, then a non-blank name with a non-null address. The
			// BankCodeOrBicOrBankName error is reported only when all three fail. Example: no BIC,
			// no bank code, Name set but Address null gives the error.
			if (string.IsNullOrWhiteSpace (financialInstitution.Bic))
			{
				if (string.IsNullOrWhiteSpace (financialInstitution.BankCode) || string.IsNullOrWhiteSpace (financialInstitution.BankCodeType))
				{
					if (string.IsNullOrWhiteSpace (financialInstitution.Name) || financialInstitution.Address is null)
					{
						return reportFactory.CreateWithErrors
						(
							reportMessageFactory.Create (name.ToString (), ValidationErrorCodes.FinancialInstitutionBankCodeOrBicOrBankName.ToString ())
						);
					}
				}
			}

			return reportFactory.Empty;
		}

		static IValidationReport ValidateOnInternational(this IFinancialInstitution financialInstitution, ValidationConfig config, IValidationReportFieldName name)
		{
			var reportFactory 		 = InterfaceProvider.Provide<IValidationReportFactory> ();
			var reportMessageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory> ();

			// International ignores bank codes: a blank BIC is accepted only when the name is
			// non-blank and the address is non-null.
			if (string.IsNullOrWhiteSpace (financialInstitution.Bic))
			{
				if (string.IsNullOrWhiteSpace (financialInstitution.Name) || financialInstitution.Address is null)
				{
					return reportFactory.CreateWithErrors
					(
						reportMessageFactory.Create (name.ToString (), ValidationErrorCodes.FinancialInstitutionBicOrBankName.ToString ())
					);
				}
			}

			return reportFactory.Empty;
		}
	}
}
