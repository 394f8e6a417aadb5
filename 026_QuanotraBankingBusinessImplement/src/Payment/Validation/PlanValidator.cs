/*
 * Checks a payment against the IBAN's accounting plan. ValidateExecutionDate requires a requested
 * execution date and warns when neither accounting account is set and no plan exists.
 * ValidateAccountingAccount adds an error when the payment carries no accounting account and the
 * plan is null or has a template identification. It also adds a warning when such a template lacks
 * the relevant plan account number. reconciliationEnabled chooses between the issued-debits
 * transit account and the assets account in both steps, and the iban is passed along with each
 * error or warning.
 */
using Quanotra.Banking.Base;

using Quanotra.Banking.Model;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;

using Quanotra.Banking.Business.Payment;

using Quanotra.Banking.Business.Implementation.Validation;

using SinKien.IBAN4Net;

using System;
using Quanotra.Banking.Business.Payment.Validation;

namespace Quanotra.Banking.Business.Implementation.Payment.Validation
{
	static class PlanValidator
	{
		public static IValidationReport ValidateExecutionDate(this IAtomicPayment payment, ValidationConfig config, string iban, IIbanAccountingPlan plan, IValidationReportFieldName parentName)
		{
			var reportFactory = InterfaceProvider.Provide<IValidationReportFactory> ();
			var name		  = parentName.Add (nameof(IAtomicPayment.RequestedExecutionDate));

			return reportFactory.Create
				(
					payment.RequestedExecutionDate.CheckDoesExist (name),
					payment.RequestedExecutionDate.ValidateExistance (payment, plan, iban, name)
				);
		}

		public static IValidationReport ValidateAccountingAccount(this IAtomicPayment payment, ValidationConfig config, string iban, IIbanAccountingPlan plan, bool reconciliationEnabled, IValidationReportFieldName parentName)
		{
			var reportFactory = InterfaceProvider.Provide<IValidationReportFactory> ();
			var name		  = parentName.Add (nameof(IAtomicPayment.AccountingAccount));

			return reportFactory.Create
				(
					payment.ValidateAccountingAccountExistance (config, iban, plan, reconciliationEnabled, name),
					payment.ValidateAccountingAccountOnCurrentPlan (config, iban, plan, reconciliationEnabled, name)
				);
		}

		static IValidationReport ValidateAccountingAccountExistance(this IAtomicPayment payment, ValidationConfig config, string iban, IIbanAccountingPlan plan, bool reconciliationEnabled, IValidationReportFieldName name)
		{
			if (string.IsNullOrWhiteSpace (payment.CustomAccountingAccount) && string.IsNullOrWhiteSpace (payment.AccountingAccount))
			{
				// A plan without a template identification suppresses the error, while a null plan
				// or one with a template raises it. Example: both accounting fields blank, plan
				// with TemplateIdentification set and reconciliation on gives
				// MissingPaymentIssuedDebitAccount.
				if (plan is null || !string.IsNullOrWhiteSpace (plan.TemplateIdentification))
				{
					if (reconciliationEnabled)
					{
						return name.WithError (ValidationErrorCodes.MissingPaymentIssuedDebitAccount, iban);
					}
					else
					{
						return name.WithError (ValidationErrorCodes.MissingPaymentAssetsAccount, iban);
					}
				}
			}

			return name.Empty ();
		}

		static IValidationReport ValidateAccountingAccountOnCurrentPlan(this IAtomicPayment payment, ValidationConfig config, string iban, IIbanAccountingPlan plan, bool reconciliationEnabled, IValidationReportFieldName name)
		{
			// Only CustomAccountingAccount is checked here, so a payment with just
			// AccountingAccount set can still get the warning. With both fields blank, the error
			// above and this warning can appear together.
			if (string.IsNullOrWhiteSpace (payment.CustomAccountingAccount) && plan is not null && !string.IsNullOrWhiteSpace (plan.TemplateIdentification))
			{
				if (reconciliationEnabled)
				{
					// The null-conditional access makes a missing TransitIssuedDebits or Assets
					// entry count as a blank account number.
					if (string.IsNullOrWhiteSpace (plan.TransitIssuedDebits?.AccountNumber))
					{
						return name.WithWarning (ValidationWarningCodes.UndefinedPaymentIssuedDebitAccount, iban);
					}
				}
				else
				{
					if (string.IsNullOrWhiteSpace (plan.Assets?.AccountNumber))
					{
						return name.WithWarning (ValidationWarningCodes.UndefinedPaymentAssetsAccount, iban);
					}
				}
			}

			return name.Empty ();
		}

		static IValidationReport ValidateExistance(this DateTime? requestedExecutionDate, IAtomicPayment payment, IIbanAccountingPlan plan, string iban, IValidationReportFieldName name)
		{
			// The date itself is not inspected; the warning depends only on the two accounting
			// fields being blank and the plan being null.
			if (string.IsNullOrWhiteSpace (payment.CustomAccountingAccount) && string.IsNullOrWhiteSpace (payment.AccountingAccount) && plan is null)
			{
				return name.WithWarning (ValidationWarningCodes.MissingAccountingPlan, iban);
			}

			return name.Empty ();
		}
	}
}
