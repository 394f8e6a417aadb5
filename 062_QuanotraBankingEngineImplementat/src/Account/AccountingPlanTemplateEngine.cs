/*
 * Keeps a stored collection of accounting plan templates in step with domain events. The public
 * create, migrate, update, obsolete and delete methods only emit an event, and OnEvent applies
 * each incoming event to the collection, whose records are matched by their "Identification"
 * field. Reads go straight to the collection and rebuild each template from its stored JSON
 * through a factory from InterfaceProvider. Updates and migrations are done as delete-then-insert,
 * and every path that removes records then asks the database to shrink.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Exceptions;
using Quanotra.Banking.Engine.Implementation.Utils;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Storage.Database;

namespace Quanotra.Banking.Engine.Implementation.Account
{
    internal class AccountingPlanTemplateEngine : Engine, IAccountingPlanTemplateEngine
    {
        /// <summary>
        /// The second base argument names the same field that the delete and update calls below
        /// pass as "Identification", so the two must stay the same string.
        /// </summary>
        public AccountingPlanTemplateEngine(IEngineProvider engineProvider, EngineContext context)
            : base(engineProvider, context, "AccountingPlanTemplate", "Identification")
        {
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Event types not listed here are ignored without error.
        /// </summary>
        public override void OnEvent(string evtId, IDomainEvent evt)
        {
            switch (evt.Type)
            {
                case "AccountingPlanTemplatesCreated":
                    this.InsertElements((evt as IAccountingPlanTemplatesCreated).Templates);
                    break;
                case "AccountingPlanTemplatesMigrated":
                    this.MigrateTemplates((evt as IAccountingPlanTemplatesMigrated).TemplateMigrations);
                    break;
                case "AccountingPlanTemplatesUpdated":
                    this.UpdateTemplates((evt as IAccountingPlanTemplatesUpdated).Templates);
                    break;
                case "AccountingPlanTemplatesObsolete":
                    this.MarkUpdateTemplatesAsObsolete((evt as IAccountingPlanTemplatesObsolete).Templates);
                    break;
                case "AccountingPlanTemplatesDeleted":
                    this.DeleteTemplates((evt as IAccountingPlanTemplatesDeleted).TemplateIds);
                    break;
            }
        }

        public void CreateAccountingPlanTemplates(IUserConfig config, IEnumerable<IAccountingPlanTemplate> accountingPlanTemplates)
        {
            // An empty sequence emits no event, so no empty change reaches OnEvent; the sequence
            // is enumerated once by Any and again by ToArray.
            if (!accountingPlanTemplates.Any())
            {
                return;
            }

            this.EmitEvent(config, EventFactory.AccountingPlanTemplatesCreated(accountingPlanTemplates.ToArray()));
        }

        /// <summary>
        /// Each tuple pairs the identification to remove (Item1) with the template that takes its
        /// place (Item2).
        /// </summary>
        public void MigrateAccountingPlanTemplates(IUserConfig config, IEnumerable<Tuple<string, IAccountingPlanTemplate>> templateMigrations)
        {
            if (!templateMigrations.Any())
            {
                return;
            }

            this.EmitEvent(config, EventFactory.AccountingPlanTemplatesMigrated(templateMigrations.ToArray()));
        }

        public void UpdateAccountingPlanTemplates(IUserConfig config, IEnumerable<IAccountingPlanTemplate> accountingPlanTemplates)
        {
            if (!accountingPlanTemplates.Any())
            {
                return;
            }

            this.EmitEvent(config, EventFactory.AccountingPlanTemplatesUpdated(accountingPlanTemplates.ToArray()));
        }

        public void MarkAccountingPlanTemplatesAsObsolete(IUserConfig config, IEnumerable<IAccountingPlanTemplate> accountingPlanTemplates)
        {
            if (!accountingPlanTemplates.Any())
            {
                return;
            }

            this.EmitEvent(config, EventFactory.AccountingPlanTemplatesObsolete(accountingPlanTemplates.ToArray()));
        }

        public void DeleteAccountingPlanTemplates(IUserConfig config, IEnumerable<string> templateIds)
        {
            if (!templateIds.Any())
            {
                return;
            }

            this.EmitEvent(config, EventFactory.AccountingPlanTemplatesDeleted(templateIds.ToArray()));
        }

        /// <summary>
        /// The stored JSON is read by identification and turned back into a template by the
        /// factory.
        /// </summary>
        public IAccountingPlanTemplate GetAccountingPlanTemplate(IUserConfig config, string templateId)
        {
            var templateFactory = InterfaceProvider.Provide<IAccountingPlanTemplateFactory>();

            var templateJson = this.GetElement(templateId);
            var template = templateFactory.CreateFromJson(templateJson);

            return template;
        }

        public IEnumerable<IAccountingPlanTemplate> GetAllAccountingPlanTemplates(IUserConfig config)
        {
            var templateFactory = InterfaceProvider.Provide<IAccountingPlanTemplateFactory>();

            try
            {
                // A failure while reading or parsing any single record makes the whole call fail,
                // wrapped in an EngineOperationException, so no partial list is returned.
                return this.Collection
                           .FindAll()
                           .ToList(json => templateFactory.CreateFromJson(json));
            }
            catch (Exception ex)
            {
                throw new EngineOperationException(string.Format(CultureInfo.InvariantCulture, "Could not get all accounting plan templates"), ex);
            }
        }

        public bool AccountingPlanTemplateExists(IUserConfig config, string templateId)
        {
            return this.ElementExists(templateId);
        }

        private void MigrateTemplates(Tuple<string, IAccountingPlanTemplate>[] templateMigrations)
        {
            // All old identifications are removed before the new templates are inserted. For
            // example, ("A", template with identification "B") leaves only "B", and ("A", template
            // "A") simply replaces "A".
            this.Collection.DeleteElements("Identification", templateMigrations.Select((migration) => migration.Item1).ToArray());
            this.InsertElements(templateMigrations.Select((migration) => migration.Item2).ToArray());
            this.EngineProvider.GetDb().TryShrink();
        }

        private void UpdateTemplates(IAccountingPlanTemplate[] templates)
        {
            // Removing the current records first means the insert replaces a template rather than
            // adding a second record with the same identification; a template that was not yet
            // stored is still inserted.
            this.Collection.DeleteElements("Identification", templates.Select((template) => template.Identification).ToArray());
            this.InsertElements(templates);
            this.EngineProvider.GetDb().TryShrink();
        }

        private void MarkUpdateTemplatesAsObsolete(IAccountingPlanTemplate[] templates)
        {
            // Only the Obsolete flag is set on the matching records; the rest of each passed
            // template is not written, and no shrink follows because nothing is removed.
            this.Collection.UpdateElements("Identification", templates.Select((template) => template.Identification).ToArray(), new { Obsolete = true });
        }
        private void DeleteTemplates(string[] templateIds)
        {
            // Removed records free space, so the database is asked to shrink, as in the update and
            // migrate paths.
            this.Collection.DeleteElements("Identification", templateIds);
            this.EngineProvider.GetDb().TryShrink();
        }
    }
}
