/*
 * Event contract that carries template migrations as pairs of a string and an accounting plan
 * template.
 */
using System;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IAccountingPlanTemplatesMigrated : IDomainEvent
	{

		Tuple<string, IAccountingPlanTemplate>[] TemplateMigrations { get; }
	}
}
