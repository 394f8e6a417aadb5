/*
 * Declares the storage contract for accounting plan templates, each addressed by a string id and
 * scoped to an IUserConfig. Besides creating, updating, deleting and looking them up, callers can
 * mark templates obsolete or migrate them.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.LocalStorage;
using Quanotra.Banking.Model.Account;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Engine.Account
{
    public interface IAccountingPlanTemplateEngine
    {
        void CreateAccountingPlanTemplates(IUserConfig config, IEnumerable<IAccountingPlanTemplate> accountingPlanTemplates);
        /// <summary>
        /// Each tuple pairs a string with a replacement template, the same shape that
        /// CrbInfoFile.MigratePlanInfo takes as old template id and new template.
        /// </summary>
        void MigrateAccountingPlanTemplates(IUserConfig config, IEnumerable<Tuple<string, IAccountingPlanTemplate>> templateMigrations);
        void UpdateAccountingPlanTemplates(IUserConfig config, IEnumerable<IAccountingPlanTemplate> accountingPlanTemplates);
        void MarkAccountingPlanTemplatesAsObsolete(IUserConfig config, IEnumerable<IAccountingPlanTemplate> accountingPlanTemplates);
        void DeleteAccountingPlanTemplates(IUserConfig config, IEnumerable<string> templateIds);
        bool AccountingPlanTemplateExists(IUserConfig config, string templateId);
        IAccountingPlanTemplate GetAccountingPlanTemplate(IUserConfig config, string templateId);
        IEnumerable<IAccountingPlanTemplate> GetAllAccountingPlanTemplates(IUserConfig config);
    }
}
