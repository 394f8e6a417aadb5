/*
 * Validates the payment currency. ValidateAsCurrency always runs the SWIFT format, presence and
 * exact three-character length checks. ValidateOnNotNull then adds, for a non-null value, an
 * allowed or forbidden currency list chosen by payment type.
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
	static class CurrencyValidator
	{
		public static IValidationReport ValidateAsCurrency(this string currency, ValidationConfig config, IValidationReportFieldName parentName)
		{
			var reportFactory = InterfaceProvider.Provide<IValidationReportFactory> ();
			var name		  = parentName.Add (nameof(IAtomicPayment.Currency));

			return reportFactory.Create
				(
					currency.CheckSwiftFormat (config, name),
					currency.CheckDoesExist (name),
					currency.CheckExactLength (3, name),
					currency.ValidateOnNotNull (config, name)
				);
		}

		static IValidationReport ValidateOnNotNull(this string currency, ValidationConfig config, IValidationReportFieldName name)
		{
			var reportFactory = InterfaceProvider.Provide<IValidationReportFactory> ();

			if (currency is not null)
			{
				// DomesticQrIban, Domestic, BankIs, Isr and PostalIs accept francs or euros, Sepa
				// accepts only euros, and DomesticPostalOrder accepts only francs. Any other type,
				// such as International or Cheque, falls to default and gets an empty report.
				switch (config.PaymentType)
				{
					case PaymentType.DomesticQrIban:
					case PaymentType.Domestic:
					case PaymentType.BankIs:
					case PaymentType.Isr:
					case PaymentType.PostalIs:
						return currency.CheckEqual (name, CurrencyCodes.SwissFranc, CurrencyCodes.Euro);
					case PaymentType.Sepa:
						return currency.CheckEqual (name, CurrencyCodes.Euro);
					case PaymentType.DomesticPostalOrder:
						return currency.CheckEqual (name, CurrencyCodes.SwissFranc);
					// DomesticForeignCurrency reverses the rule: both francs and euros are rejected.
					case PaymentType.DomesticForeignCurrency:
						return currency.CheckNotEqual (name, CurrencyCodes.SwissFranc, CurrencyCodes.Euro);
					default:
						break;
				}
			}

			return reportFactory.Empty;
		}
	}
}
