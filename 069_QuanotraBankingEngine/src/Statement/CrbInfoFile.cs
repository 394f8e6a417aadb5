/*
 * Holds, as an immutable value, the bookkeeping for one CRB document: its id, the list of
 * accounting entry files, plan info per template id, and an updated flag per data file name. Every
 * change goes through a With, Without, Migrate or Change method that returns a CrbInfoFile built
 * from the current one, so callers must keep the returned instance. Plan entries are built or
 * adjusted through CrbPlanInfo, and entry files are stored in their AsInfo() form.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Storage.File;
using Quanotra.Bacchus;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base.Extensions;
using System.Collections.Immutable;

namespace Quanotra.Banking.Engine.Statement
{
    public class CrbInfoFile
    {
        /// <summary>
        /// Stores each argument as given, with no null checks or copying; the other methods pass
        /// the current collections through unchanged unless they replace them.
        /// </summary>
        public CrbInfoFile(string crbDocumentId, IEnumerable<AccountingEntryFileInfo> entryInfos, ImmutableDictionary<string, CrbPlanInfo> planInfos, ImmutableDictionary<string, bool> updateInfos)
        {
            this.CrbDocumentId = crbDocumentId;
            this.EntryInfos = entryInfos;
            this.PlanInfos = planInfos;
            this.UpdateInfos = updateInfos;
        }

        public string CrbDocumentId { get; }
        public IEnumerable<AccountingEntryFileInfo> EntryInfos { get; }
        public ImmutableDictionary<string, CrbPlanInfo> PlanInfos { get; }
        /// <summary>
        /// Keyed by data file name. The value is true after WithPeriodUpdated and false after
        /// WithPeriodReleased; the key is absent until one of those is called, and again after
        /// WithoutPeriod.
        /// </summary>
        public ImmutableDictionary<string, bool> UpdateInfos { get; }

        public CrbInfoFile WithCrbDocumentId(string crbDocumentId)
        {
            return new CrbInfoFile(
                crbDocumentId,
                this.EntryInfos,
                this.PlanInfos,
                this.UpdateInfos
                );
        }

        public CrbInfoFile WithNewEntryFile(AccountingEntryFile entryFile)
        {
            // Appends without checking for an existing entry with the same path, so adding one
            // file twice leaves two entries; ToList evaluates the concatenation now instead of
            // stacking deferred queries on older snapshots.
            return new CrbInfoFile(
                this.CrbDocumentId,
                this.EntryInfos.Concat(new[] { entryFile.AsInfo() }).ToList(),
                this.PlanInfos,
                this.UpdateInfos
                );
        }

        public CrbInfoFile WithPlanInfo(string templateId, CrbPlanInfo planInfo)
        {
            return new CrbInfoFile(
                this.CrbDocumentId,
                this.EntryInfos,
                this.PlanInfos.SetItem(templateId, planInfo),
                this.UpdateInfos
                );
        }

        public CrbInfoFile WithoutEntryFile(string dataFileName)
        {
            // Drops every entry whose Path equals the name, using ordinal string equality; that
            // name's flag in UpdateInfos stays until WithoutPeriod is called.
            return new CrbInfoFile(
                this.CrbDocumentId,
                this.EntryInfos.Where(info => info.Path != dataFileName).ToList(),
                this.PlanInfos,
                this.UpdateInfos
                );
        }

        public CrbInfoFile WithoutPlanInfo(string templateId)
        {
            // When the template id is absent, the current instance itself is returned rather than
            // a copy.
            if (this.PlanInfos.ContainsKey(templateId))
            {
                return new CrbInfoFile(
                    this.CrbDocumentId,
                    this.EntryInfos,
                    this.PlanInfos.Remove(templateId),
                    this.UpdateInfos
                    );
            }
            else
            {
                return this;
            }
        }

        public CrbInfoFile WithPeriodUpdated(string dataFileName)
        {
            return new CrbInfoFile(
                this.CrbDocumentId,
                this.EntryInfos,
                this.PlanInfos,
                this.UpdateInfos.SetItem(dataFileName, true)
                );
        }

        public CrbInfoFile WithPeriodReleased(string dataFileName)
        {
            return new CrbInfoFile(
                this.CrbDocumentId,
                this.EntryInfos,
                this.PlanInfos,
                this.UpdateInfos.SetItem(dataFileName, false)
                );
        }

        public CrbInfoFile MigrateEntryFile(string oldTemplateId, string oldDataFileName, AccountingEntryFile newEntryFile)
        {
            // Both branches end with the new entry last. With entries [a, b] and old path a, the
            // result is [b, new]; if no entry has the old path, the result is [a, b, new].
            if (this.EntryInfos.FirstOrDefault(entryFile => entryFile.Path == oldDataFileName) != null)
            {
                return new CrbInfoFile(
                    this.CrbDocumentId,
                    this.EntryInfos.Where(entryFile => entryFile.Path != oldDataFileName).Concat(new[] { newEntryFile.AsInfo() }).ToList(),
                    this.PlanInfos,
                    this.UpdateInfos
                    );
            }
            else
            {
                return new CrbInfoFile(
                    this.CrbDocumentId,
                    this.EntryInfos.Concat(new[] { newEntryFile.AsInfo() }).ToList(),
                    this.PlanInfos,
                    this.UpdateInfos
                    );
            }
        }

        public CrbInfoFile MigratePlanInfo(string oldTemplateId, IAccountingPlanTemplate newTemplate)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            var newTemplateId = newTemplate.Identification;
            // Joins directory and base name as a path, then swaps the extension for .cre;
            // the same rule appears in CrbPlanInfo.FromTemplate and the two must stay in step.
            var newFilePath = fileSystem.CombinePath(fileSystem.GetDirectoryName(newTemplate.FilePath), fileSystem.GetFileNameWithoutExtension(newTemplate.FilePath) + ".cre");

            // An existing plan keeps its dates, currency and periods, and only takes the new .cre
            // path and a cleared obsolete flag under the new id; Remove followed by SetItem also
            // works when the old and new ids are equal. Without an old plan, a fresh one is built
            // from the template.
            if (this.PlanInfos.TryGetValue(oldTemplateId, out var oldPlanInfo))
            {
                return new CrbInfoFile(
                    this.CrbDocumentId,
                    this.EntryInfos,
                    this.PlanInfos
                        .Remove(oldTemplateId)
                        .SetItem(newTemplateId, oldPlanInfo.WithFilePath(newFilePath).WithObsolete(false)),
                    this.UpdateInfos
                    );
            }
            else
            {
                return new CrbInfoFile(
                    this.CrbDocumentId,
                    this.EntryInfos,
                    this.PlanInfos.SetItem(newTemplateId, CrbPlanInfo.FromTemplate(newTemplate)),
                    this.UpdateInfos
                    );
            }
        }

        public CrbInfoFile ChangePlanInfoObsolete(IAccountingPlanTemplate template, bool obsolete)
        {
            var templateId = template.Identification;

            // A known template only has its flag replaced; an unknown one first gets a full plan
            // built from the template, so this call can also add plan info.
            if (this.PlanInfos.TryGetValue(templateId, out var existingPlanInfo))
            {
                return new CrbInfoFile(
                    this.CrbDocumentId,
                    this.EntryInfos,
                    this.PlanInfos.SetItem(templateId, existingPlanInfo.WithObsolete(obsolete)),
                    this.UpdateInfos
                    );
            }
            else
            {
                return new CrbInfoFile(
                    this.CrbDocumentId,
                    this.EntryInfos,
                    this.PlanInfos.SetItem(templateId, CrbPlanInfo.FromTemplate(template).WithObsolete(obsolete)),
                    this.UpdateInfos
                    );
            }
        }

        public CrbInfoFile MigratePeriod(string oldDataFileName, string newDataFileName)
        {
            // Moves the flag from the old file name to the new one, overwriting any flag already
            // under the new name. If the old name has no flag, nothing is added, though a new
            // instance is still returned.
            var hasUpdatedPeriod = this.UpdateInfos.TryGetValue(oldDataFileName, out var updated);
            var newUpdateInfos = hasUpdatedPeriod ? this.UpdateInfos.Remove(oldDataFileName).SetItem(newDataFileName, updated) : this.UpdateInfos;

            return new CrbInfoFile(
                this.CrbDocumentId,
                this.EntryInfos,
                this.PlanInfos,
                newUpdateInfos
                );
        }

        public CrbInfoFile WithoutPeriod(string dataFileName)
        {
            if (this.UpdateInfos.ContainsKey(dataFileName))
            {
                return new CrbInfoFile(
                    this.CrbDocumentId,
                    this.EntryInfos,
                    this.PlanInfos,
                    this.UpdateInfos.Remove(dataFileName)
                    );
            }
            else
            {
                return this;
            }
        }
    }
}
