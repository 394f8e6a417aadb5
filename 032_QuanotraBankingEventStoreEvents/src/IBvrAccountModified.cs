/*
 * Event contract keyed by AccountId that lists account fields: title, description, QR IBAN, bank
 * branch, file prefix, reference format, party, beneficiary name and address, import path,
 * accounting plans and a default plan, together with a validation report. Its properties have the
 * same names and order as the parameters of IDomainEventFactory.BvrAccountModified.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.EventStore.Events
{
    public interface IBvrAccountModified : IDomainEvent
    {
		Guid AccountId { get; }
		
		string Title { get; }
		string Description { get; }
		string QrIban { get; }
		IFinancialInstitution BankBranch { get; }
		string CresusFilePrefix { get; }
		IBvrReferenceFormat ReferenceFormat { get; }

		IParty Party { get; }
		string BeneficiaryName { get; }
		IAddress BeneficiaryAddress { get; }

		string ImportPath { get; }

		IEnumerable<IBvrAccountingPlan> AccountingPlans { get; }
		IBvrAccountingPlan DefaultAccountingPlan { get; }

		IValidationReport Report { get; }
	}
}
