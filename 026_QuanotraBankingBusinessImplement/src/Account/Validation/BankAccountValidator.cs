/*
 * Chooses how a bank account is validated from its type alone and returns the chosen validator's
 * report. An Iban account goes to the Iban validators and any other type goes to the Bvr
 * validators. Each path receives the account cast to its own interface, plus the remaining
 * arguments unchanged.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Business.Account.Validation;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Validation;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Implementation.Account.Validation
{
	internal sealed class BankAccountValidator : IBankAccountValidator
	{
		public IValidationReport Validate(IUserConfig config, IBankAccount bankAccount, IEnumerable<IAccountingPlanTemplate> templates, IEnumerable<IBankingService> services, IEnumerable<ITransmissionContract> contracts, bool reconciliationEnabled, DateTime startingDate)
		{
			if (bankAccount.Type != BankAccountType.Iban)
			{
				return BvrValidators.Validate(bankAccount as IBvrAccount, config, templates, services, contracts, reconciliationEnabled, startingDate);
			}
			else
			{
				return IbanValidators.Validate(bankAccount as IIbanAccount, config, templates, services, contracts, reconciliationEnabled, startingDate);
			}
		}
	}
}
