/*
 * Keeps a statement's bookkeeping as value objects: a document id, entry file infos matched by
 * Path, plan infos keyed by template id, and a per-data-file update flag. Each change method
 * builds a new InfoFile from the current one with one part replaced, and callers must keep the
 * returned value because properties are get-only. PlanInfo works the same way, and its With
 * methods feed MigratePlanInfo and ChangePlanInfoObsolete. Methods that need an existing key throw
 * EngineOperationException when it is missing, while WithoutEntryFile, MigratePeriod and
 * WithoutPeriod accept missing keys.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using Quanotra.Banking.Engine.Exceptions;
using Quanotra.Bacchus;

namespace Quanotra.Banking.Engine.Implementation.Statement
{
    class InfoFile
    {
        /// <summary>
        /// Stores the four arguments as given, without validation or copying, so an entry sequence
        /// passed here is read each time EntryInfos is enumerated.
        /// </summary>
        public InfoFile
        (
            string crbDocumentId,
            IEnumerable<AccountingEntryFileInfo> entryInfos,
            ImmutableDictionary<string, PlanInfo> planInfos,
            ImmutableDictionary<string, bool> updateInfos
        )
        {
            this.CrbDocumentId = crbDocumentId;
            this.EntryInfos = entryInfos;
            this.PlanInfos = planInfos;
            this.UpdateInfos = updateInfos;
        }

        public InfoFile WithCrbDocumentId
        (
            string crbDocumentId
        )
        {
            return new InfoFile
            (
                crbDocumentId: crbDocumentId,
                entryInfos: this.EntryInfos,
                planInfos: this.PlanInfos,
                updateInfos: this.UpdateInfos
            );
        }

        /// <summary>
        /// Appends the new file's info after the existing ones without checking Path, so adding a
        /// second file with the same Path leaves two entries, and a later WithoutEntryFile drops
        /// both.
        /// </summary>
        public InfoFile WithNewEntryFile
        (
            AccountingEntryFile entryFile
        )
        {
            return new InfoFile
            (
                crbDocumentId: this.CrbDocumentId,
                entryInfos: this.EntryInfos.Concat(new List<AccountingEntryFileInfo> { entryFile.AsInfo() }).ToList(),
                planInfos: this.PlanInfos,
                updateInfos : this.UpdateInfos
            );
        }

        /// <summary>
        /// SetItem adds the template id or replaces the plan info already stored under it, so this
        /// also serves as an overwrite.
        /// </summary>
        public InfoFile WithPlanInfo
        (
            string templateId,
            PlanInfo planInfo
        )
        {
            return new InfoFile
            (
                crbDocumentId: this.CrbDocumentId,
                entryInfos: this.EntryInfos,
                planInfos: this.PlanInfos.SetItem(templateId, planInfo),
                updateInfos : this.UpdateInfos
            );
        }

        /// <summary>
        /// Removes every info whose Path equals dataFileName; when none match, the result holds the
        /// same entries and no exception is raised.
        /// </summary>
        public InfoFile WithoutEntryFile
        (
            string dataFileName
        )
        {
            return new InfoFile
            (
                crbDocumentId: this.CrbDocumentId,
                entryInfos: this.EntryInfos.Where(info => info.Path != dataFileName).ToList(),
                planInfos: this.PlanInfos,
                updateInfos : this.UpdateInfos
            );
        }

        /// <summary>
        /// Unlike WithoutEntryFile, removing an unknown template id is treated as an error rather
        /// than ignored.
        /// </summary>
        public InfoFile WithoutPlanInfo
        (
            string templateId
        )
        {
            if (this.PlanInfos.ContainsKey(templateId))
            {
                return new InfoFile
                (
                    crbDocumentId: this.CrbDocumentId,
                    entryInfos: this.EntryInfos,
                    planInfos: this.PlanInfos.Remove(templateId),
                    updateInfos : this.UpdateInfos
                );
            }

            throw new EngineOperationException
            (
                string.Format
                (
                    CultureInfo.InvariantCulture,
                    "Template id {0} is not contained in plan infos and cannot be deleted",
                    templateId
                ),
                null
            );
        }

        /// <summary>
        /// SetItem creates the flag if the data file name has none yet, so no earlier entry is
        /// required.
        /// </summary>
        public InfoFile WithPeriodUpdated(string dataFileName)
        {
            return new InfoFile
            (
                crbDocumentId: this.CrbDocumentId,
                entryInfos: this.EntryInfos,
                planInfos: this.PlanInfos,
                updateInfos: this.UpdateInfos.SetItem(dataFileName, true)
            );
        }

        /// <summary>
        /// Sets the flag to false instead of removing it; WithoutPeriod is the method that deletes
        /// the key.
        /// </summary>
        public InfoFile WithPeriodReleased(string dataFileName)
        {
            return new InfoFile
            (
                crbDocumentId: this.CrbDocumentId,
                entryInfos: this.EntryInfos,
                planInfos: this.PlanInfos,
                updateInfos: this.UpdateInfos.SetItem(dataFileName, false)
            );
        }

        /// <summary>
        /// The existence check and the removal both match on oldDataFileName, and oldTemplateId
        /// only appears in the exception message. The replacement goes to the end, so entries [A,
        /// B, C] with B migrated to D become [A, C, D].
        /// </summary>
        public InfoFile MigrateEntryFile
        (
            string oldTemplateId,
            string oldDataFileName,
            AccountingEntryFile newEntryFile
        )
        {
            if (this.EntryInfos.FirstOrDefault(entryFile => entryFile.Path == oldDataFileName) != null)
            {
                return new InfoFile
                (
                    crbDocumentId: this.CrbDocumentId,
                    entryInfos: this.EntryInfos.Where(entryFile => entryFile.Path != oldDataFileName).Concat(new List<AccountingEntryFileInfo> { newEntryFile.AsInfo() }).ToList(),
                    planInfos: this.PlanInfos,
                    updateInfos: this.UpdateInfos
                );
            }

            throw new EngineOperationException
            (
                string.Format
                (
                    CultureInfo.InvariantCulture,
                    "Old template id {0} is not contained in entry files and cannot be migrated",
                    oldTemplateId
                ),
                null
            );
        }

        /// <summary>
        /// Moves the plan info to newTemplateId, points it at newFilePath and resets Obsolete to
        /// false. If newTemplateId already exists its plan info is overwritten; if it equals
        /// oldTemplateId the entry is simply replaced in place.
        /// </summary>
        public InfoFile MigratePlanInfo
        (
            string oldTemplateId,
            string newTemplateId,
            string newFilePath
        )
        {
            if (this.PlanInfos.TryGetValue(oldTemplateId, out var planInfo))
            {
                return new InfoFile
                (
                    crbDocumentId: this.CrbDocumentId,
                    entryInfos: this.EntryInfos,
                    planInfos: this.PlanInfos
                        .Remove(oldTemplateId)
                        .SetItem(newTemplateId, planInfo.WithFilePath(newFilePath).WithObsolete(false)),
                    updateInfos: this.UpdateInfos
                );
            }

            throw new EngineOperationException
            (
                string.Format
                (
                    CultureInfo.InvariantCulture,
                    "Old template id {0} is not contained in plan infos and cannot be migrated",
                    oldTemplateId
                ),
                null
            );
        }

        /// <summary>
        /// Only the Obsolete flag changes; the stored start and end dates, currencies and file path
        /// carry over unchanged through WithObsolete.
        /// </summary>
        public InfoFile ChangePlanInfoObsolete
        (
            string templateId,
            bool obsolete
        )
        {
            if (this.PlanInfos.TryGetValue(templateId, out var planInfo))
            {
                return new InfoFile
                (
                    crbDocumentId: this.CrbDocumentId,
                    entryInfos: this.EntryInfos,
                    planInfos: this.PlanInfos
                        .SetItem(templateId, planInfo.WithObsolete(obsolete)),
                    updateInfos: this.UpdateInfos
                );
            }

            throw new EngineOperationException
            (
                string.Format
                (
                    CultureInfo.InvariantCulture,
                    "Template id {0} is not contained in plan infos and obsolete flag cannot be changed",
                    templateId
                ),
                null
            );
        }

        /// <summary>
        /// Moves the update flag from the old data file name to the new one, keeping its value:
        /// {"a": true} migrated from a to b becomes {"b": true}. A missing old name leaves the
        /// flags as they are, and an existing new name is overwritten.
        /// </summary>
        public InfoFile MigratePeriod(string oldDataFileName, string newDataFileName)
        {
            var hasUpdateInfo = this.UpdateInfos.TryGetValue(oldDataFileName, out var isUpdated);
            return new InfoFile
            (
                crbDocumentId: this.CrbDocumentId,
                entryInfos: this.EntryInfos,
                planInfos: this.PlanInfos,
                updateInfos: hasUpdateInfo ? this.UpdateInfos.Remove(oldDataFileName).SetItem(newDataFileName, isUpdated) : this.UpdateInfos
            );
        }

        public InfoFile WithoutPeriod(string dataFileName)
        {
            if (this.UpdateInfos.ContainsKey(dataFileName))
            {
                return new InfoFile
                (
                    crbDocumentId: this.CrbDocumentId,
                    entryInfos: this.EntryInfos,
                    planInfos: this.PlanInfos,
                    updateInfos: this.UpdateInfos.Remove(dataFileName)
                );
            }

            // Returns this same instance when the name is absent, whereas every other change
            // method returns a new object.
            return this;
        }

        public string CrbDocumentId
        {
            get;
        }

        /// <summary>
        /// Typed as IEnumerable, so the constructor may receive a lazy sequence; the With and
        /// Migrate methods always store a List.
        /// </summary>
        public IEnumerable<AccountingEntryFileInfo> EntryInfos
        {
            get;
        }

        public ImmutableDictionary<string, PlanInfo> PlanInfos
        {
            get;
        }

        /// <summary>
        /// Maps a data file name to true after WithPeriodUpdated and to false after
        /// WithPeriodReleased; names never set have no entry.
        /// </summary>
        public ImmutableDictionary<string, bool> UpdateInfos
        {
            get;
        }
    }

    /// <summary>
    /// Plan data stored per template id in InfoFile.PlanInfos, changed only by building a new
    /// instance through its With methods.
    /// </summary>
    class PlanInfo
    {
        public PlanInfo
        (
            DateTime startDate,
            DateTime endDate,
            string currency,
            IEnumerable<string> foreignCurrencies,
            string filePath,
            bool? obsolete
        )
        {
            this.StartDate = startDate;
            this.EndDate = endDate;
            this.Currency = currency;
            this.ForeignCurrencies = foreignCurrencies;
            this.FilePath = filePath;
            this.Obsolete = obsolete;
        }

        /// <summary>
        /// Every other value, including the ForeignCurrencies reference, is carried over to the
        /// copy unchanged.
        /// </summary>
        public PlanInfo WithFilePath(string filePath)
        {
            return new PlanInfo
            (
                startDate: this.StartDate,
                endDate: this.EndDate,
                currency: this.Currency,
                foreignCurrencies: this.ForeignCurrencies,
                filePath: filePath,
                obsolete: this.Obsolete
            );
        }

        public PlanInfo WithObsolete(bool obsolete)
        {
            return new PlanInfo
            (
                startDate: this.StartDate,
                endDate: this.EndDate,
                currency: this.Currency,
                foreignCurrencies: this.ForeignCurrencies,
                filePath: this.FilePath,
                obsolete: obsolete
            );
        }

        public DateTime StartDate
        {
            get;
        }

        public DateTime EndDate
        {
            get;
        }

        public string Currency
        {
            get;
        }

        public IEnumerable<string> ForeignCurrencies
        {
            get;
        }

        public string FilePath
        {
            get;
        }

        /// <summary>
        /// Nullable because the constructor accepts null; WithObsolete always stores a true or
        /// false value, and MigratePlanInfo sets false.
        /// </summary>
        public bool? Obsolete
        {
            get;
        }
    }

}
