/*
 * Event contract keyed by AccountId with an account's fields: descriptive text, bank branch and
 * currency, owner party and address, import, export and downloads paths, payment options,
 * accounting plans and an e-banking URL, plus a validation report. The nullable bools and enums
 * let an instance leave those options without a value, and the strings and objects may be null by
 * type.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IIbanAccountModified : IDomainEvent
	{
		Guid AccountId { get; }

		string Title { get; }
		string Description { get; }
		IFinancialInstitution BankBranch { get; }
		string Currency { get; }

		IParty Party { get; }
		string OwnerName { get; }
		IAddress OwnerAddress { get; }

		string ImportPath { get; }

		bool? IsSalary { get; }
		bool? BatchBooking { get; }
		AdviceMode? AdviceMode { get; }
		IsoSpecifications? IsoSpecifications { get; }
		string ChargeBearer { get; }
		bool? LoadedFromLegacyConfig { get; }
		string ExportPath { get; }
		ExecutionStatusStrategy? ExecutionStatusStrategy { get; }
		string DownloadsPath { get; }
		bool? IgnoreReconciliation { get; }

		IEnumerable<IIbanAccountingPlan> AccountingPlans { get; }
		IIbanAccountingPlan DefaultAccountingPlan { get; }
		string EBankingUrl { get; }

		IValidationReport Report { get; }
	}
}
