/*
 * Holds the bookkeeping for one CRB document: the entry files it lists, plan infos keyed by
 * template id, and a true/false flag per data file name. Every With, Without, Migrate and Change
 * method builds a new CrbInfoFile and leaves the current one untouched, so callers must keep the
 * returned value. Removal and migration of plan infos and migration of entry files throw
 * EngineOperationException when their key is absent. Period removal and migration instead return
 * an equivalent object, so they can be called whether or not a flag exists.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using Quanotra.Bacchus;
using Quanotra.Banking.Engine.Exceptions;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Engine.Implementation.Statement
{
    /// <summary>
    /// Copies of this object share the EntryInfos sequence when they don't change it; the two
    /// dictionaries are immutable.
    /// </summary>
    internal class CrbInfoFile
    {
        public CrbInfoFile(string crbDocumentId,
            IEnumerable<AccountingEntryFileInfo> entryInfos,
            ImmutableDictionary<string, CrbPlanInfo> planInfos,
            ImmutableDictionary<string, bool> updateInfos)
        {
            this.CrbDocumentId = crbDocumentId;
            this.EntryInfos = entryInfos;
            this.PlanInfos = planInfos;
            this.UpdateInfos = updateInfos;
        }

        public string CrbDocumentId { get; }
        public IEnumerable<AccountingEntryFileInfo> EntryInfos { get; }
        public ImmutableDictionary<string, CrbPlanInfo> PlanInfos { get; }
        public ImmutableDictionary<string, bool> UpdateInfos { get; }

        public CrbInfoFile WithCrbDocumentId(string crbDocumentId)
        {
            return new CrbInfoFile(crbDocumentId, this.EntryInfos, this.PlanInfos, this.UpdateInfos);
        }

        /// <summary>
        /// Appends to the end without checking for an entry with the same Path, so duplicates can
        /// build up; WithoutEntryFile and MigrateEntryFile then drop all of them together.
        /// </summary>
        public CrbInfoFile WithNewEntryFile(AccountingEntryFile entryFile)
        {
            return new CrbInfoFile(
                this.CrbDocumentId,
                new List<AccountingEntryFileInfo>(this.EntryInfos.Concat(new List<AccountingEntryFileInfo> { entryFile.AsInfo() })),
                this.PlanInfos,
                this.UpdateInfos);
        }

        /// <summary>
        /// SetItem adds the plan info or replaces the one already stored under templateId, so this
        /// never throws for an existing key.
        /// </summary>
        public CrbInfoFile WithPlanInfo(string templateId, CrbPlanInfo planInfo)
        {
            return new CrbInfoFile(
                this.CrbDocumentId,
                this.EntryInfos,
                this.PlanInfos.SetItem(templateId, planInfo),
                this.UpdateInfos);
        }

        /// <summary>
        /// Removes every entry whose Path equals dataFileName and does nothing if none match;
        /// ToList fixes the result so the filter isn't rerun on each read.
        /// </summary>
        public CrbInfoFile WithoutEntryFile(string dataFileName)
        {
            return new CrbInfoFile(
                this.CrbDocumentId,
                this.EntryInfos.Where(info => info.Path != dataFileName).ToList(),
                this.PlanInfos,
                this.UpdateInfos);
        }

        /// <summary>
        /// Unlike WithoutPeriod, a missing key is an error here, not a no-op.
        /// </summary>
        public CrbInfoFile WithoutPlanInfo(string templateId)
        {
            if (this.PlanInfos.ContainsKey(templateId))
            {
                return new CrbInfoFile(
                    this.CrbDocumentId,
                    this.EntryInfos,
                    this.PlanInfos.Remove(templateId),
                    this.UpdateInfos);
            }
            else
            {
                throw new EngineOperationException(
                    String.Format(CultureInfo.InvariantCulture, "Template id {0} is not contained in plan infos and cannot be deleted", templateId),
                    innerException: null);
            }
        }

        /// <summary>
        /// Adds or overwrites the flag for dataFileName; WithPeriodReleased writes false under the
        /// same key.
        /// </summary>
        public CrbInfoFile WithPeriodUpdated(string dataFileName)
        {
            return new CrbInfoFile(
                this.CrbDocumentId,
                this.EntryInfos,
                this.PlanInfos,
                this.UpdateInfos.SetItem(dataFileName, true));
        }

        public CrbInfoFile WithPeriodReleased(string dataFileName)
        {
            return new CrbInfoFile(
                this.CrbDocumentId,
                this.EntryInfos,
                this.PlanInfos,
                this.UpdateInfos.SetItem(dataFileName, false));
        }

        /// <summary>
        /// The lookup uses only oldDataFileName; oldTemplateId appears only in the error text. The
        /// new entry goes to the end of the list, not into the old one's position.
        /// </summary>
        public CrbInfoFile MigrateEntryFile(string oldTemplateId, string oldDataFileName, AccountingEntryFile newEntryFile)
        {
            var oldEntryFile = this.EntryInfos.FirstOrDefault(entryFile => entryFile.Path == oldDataFileName);

            if (oldEntryFile != null)
            {
                return new CrbInfoFile(
                    this.CrbDocumentId,
                    this.EntryInfos.Where(entryFile => entryFile.Path != oldDataFileName).Concat(new List<AccountingEntryFileInfo> { newEntryFile.AsInfo() }).ToList(),
                    this.PlanInfos,
                    this.UpdateInfos);
            }
            else
            {
                throw new EngineOperationException(
                    String.Format(CultureInfo.InvariantCulture, "Old template id {0} is not contained in entry files and cannot be migrated", oldTemplateId),
                    innerException: null);
            }
        }

        /// <summary>
        /// Moves the plan info to newTemplateId with the new file path and Obsolete reset to false.
        /// Any info already under newTemplateId is overwritten; if both ids are equal, Remove then
        /// SetItem leaves a single updated entry.
        /// </summary>
        public CrbInfoFile MigratePlanInfo(string oldTemplateId, string newTemplateId, string newFilePath)
        {
            if (this.PlanInfos.TryGetValue(oldTemplateId, out var oldInfo))
            {
                return new CrbInfoFile(
                    this.CrbDocumentId,
                    this.EntryInfos,
                    this.PlanInfos
                        .Remove(oldTemplateId)
                        .SetItem(newTemplateId, oldInfo.WithFilePath(newFilePath).WithObsolete(obsolete: false)),
                    this.UpdateInfos);
            }
            else
            {
                throw new EngineOperationException(
                    String.Format(CultureInfo.InvariantCulture, "Old template id {0} is not contained in plan infos and cannot be migrated", oldTemplateId),
                    innerException: null);
            }
        }

        public CrbInfoFile ChangePlanInfoObsolete(string templateId, bool obsolete)
        {
            if (this.PlanInfos.TryGetValue(templateId, out var oldInfo))
            {
                return new CrbInfoFile(
                    this.CrbDocumentId,
                    this.EntryInfos,
                    this.PlanInfos.SetItem(templateId, oldInfo.WithObsolete(obsolete)),
                    this.UpdateInfos);
            }
            else
            {
                throw new EngineOperationException(
                    String.Format(CultureInfo.InvariantCulture, "Template id {0} is not contained in plan infos and obsolete flag cannot be changed", templateId),
                    innerException: null);
            }
        }

        /// <summary>
        /// Moves the flag value to the new name, overwriting any flag already there. Example: {a:
        /// true} migrated from a to b gives {b: true}. If oldDataFileName has no flag, UpdateInfos
        /// is returned unchanged and nothing throws.
        /// </summary>
        public CrbInfoFile MigratePeriod(string oldDataFileName, string newDataFileName)
        {
            var released = this.UpdateInfos.TryGetValue(oldDataFileName, out var isReleased);

            return new CrbInfoFile(
                this.CrbDocumentId,
                this.EntryInfos,
                this.PlanInfos,
                released ? this.UpdateInfos.Remove(oldDataFileName).SetItem(newDataFileName, isReleased) : this.UpdateInfos);
        }

        /// <summary>
        /// Returns this same instance, not a copy, when no flag exists for dataFileName.
        /// </summary>
        public CrbInfoFile WithoutPeriod(string dataFileName)
        {
            if (this.UpdateInfos.ContainsKey(dataFileName))
            {
                return new CrbInfoFile(
                    this.CrbDocumentId,
                    this.EntryInfos,
                    this.PlanInfos,
                    this.UpdateInfos.Remove(dataFileName));
            }
            else
            {
                return this;
            }
        }
    }
}
