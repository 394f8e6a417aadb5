/*
 * Keeps reconciliation accounting data in one database folder: one info file records plan
 * templates, their date ranges, per-file update flags and data-file entries, and one data file per
 * template holds accounting entries keyed by correlation id. Template methods change and save the
 * info file first, then create, migrate or delete the matching data files. Statement
 * reconciliation and transaction removal edit entries in cached data files, write each touched
 * file once, and mark it updated in the info file. GetExchangeFiles later turns updated data files
 * into exchange files and marks them released. Both the info file and the data files are cached in
 * memory. Reset drops both caches, and the restore paths reset before bringing in files.
 */
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Base;
using Quanotra.Banking.Engine.Exceptions;
using Quanotra.Banking.Engine.Statement;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Save;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model;
using Quanotra.Banking.Storage.File;
using Quanotra.Bacchus;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text;
using System;




namespace Quanotra.Banking.Engine.Implementation.Statement
{
    /*
     Crb structure :
        - reconciliation.crbinfo
        - [templateId].crbdata
        - [templateId].crbdata
        - [templateId].crbdata
        - [templateId].crbdata
     */

    internal class CrbManager
        : ICrbManager
    {
        /// <summary>
        /// Builds the manager and, through Load, creates and stores an empty info file when the
        /// context says no stored data should exist yet.
        /// </summary>
        public CrbManager(IEngineProvider engineProvider, EngineContext context)
        {
            EngineProvider = engineProvider;
            Context = context;
            
            // Folder must be set before Load runs, because FileExists and SaveInfoFile both
            // address the database through this folder name.
            this.Folder = "Reconciliation";
            this.DataFiles = new Dictionary<string, AccountingEntryFile>();
            
            this.Load();
        }




        /// <summary>
        /// Snapshots are not taken here: the returned observable completes at once without
        /// reporting any progress.
        /// </summary>
        public IObservable<double> TakeSnapshot(IUserConfig config, string folder)
        {
            // do nothing for snapshots
            return Observable.Empty<double>();
        }

        /// <summary>
        /// Copies every reconciliation snapshot file found in the folder back into the database
        /// under its original name. If the folder is missing, it falls back to Clear, so the
        /// observer still gets one progress value and a completion.
        /// </summary>
        public IObservable<double> RecoverLastSnapshot(IUserConfig config, string folder)
        {
            return Observable.Create<double>(observer =>
            {
                try
                {
                    var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                    var fileReader = InterfaceProvider.Provide<IFileReader>();

                    if (fileSystem.FolderExists(config, folder))
                    {
                        // Caches are dropped first so a previously loaded info or data file cannot
                        // shadow the restored content on the next access.
                        this.Reset();

                        // Only info and data snapshots are picked up. Each carries the
                        // ".reconciliation.snapshot" suffix behind its normal extension.
                        var snapshotFileNames = fileSystem.GetFiles(config, folder, true)
                            .Where(fileName => fileName.EndsWith(".crbdata.reconciliation.snapshot") || fileName.EndsWith(".crbinfo.reconciliation.snapshot"));

                        // Values that Progress passes to its first callback are forwarded to the
                        // observer as progress. The second callback handles one file name at a
                        // time.
                        snapshotFileNames.Progress(
                            value =>
                            {
                                observer.OnNext(value);
                            },
                            fileName =>
                            {
                                // Stripping the suffix maps a name like
                                // "T1.crbdata.reconciliation.snapshot" back to "T1.crbdata", the
                                // name the rest of this class reads.
                                var newFileName = fileName.Replace(".reconciliation.snapshot", "");
                                var sourceFilePath = fileSystem.CombinePath(folder, fileName);
                                var bytes = fileReader.ReadBytes (config, sourceFilePath);
                                // The bytes are written as-is into the reconciliation folder, with
                                // no deserialization or validation at this point.
                                this.Context.Database.UpsertFile(newFileName, bytes, this.Folder);
                            });
                        observer.OnCompleted();
                    }
                    else
                    {
                        // The same observer is handed to Clear's observable, which emits 1.0 and
                        // completes, so callers see one uniform result whichever branch runs.
                        this.Clear(config).Subscribe(observer);
                    }
                }
                catch (Exception e)
                {
                    observer.OnError(e);
                }
                return Disposable.Empty;
            });
        }


        /// <summary>
        /// Saving reports nothing and writes nothing: the empty observable completes immediately.
        /// </summary>
        public IObservable<double> Save(IUserConfig config, string folder, ISaveContent saveContent)
        {
            // do nothing for rgs files
            return Observable.Empty<double>();
        }

        /// <summary>
        /// Only store version 2 has a restore path. Every other version only clears the in-memory
        /// caches through Clear.
        /// </summary>
        public IObservable<double> Restore(IUserConfig config, string folder, int storeVersion)
        {
            if (storeVersion == 2)
            {
                return this.PerformStoreV2Restore(config, folder);
            }
            else
            {
                return this.Clear(config);
            }
        }

        /// <summary>
        /// Clear only resets the in-memory caches and leaves the stored files untouched. It reports
        /// a single progress value of 1.0 before completing, or reports the exception through
        /// OnError.
        /// </summary>
        public IObservable<double> Clear(IUserConfig config)
        {
            return Observable.Create<double>(observer =>
            {
                try
                {
                    this.Reset();
                    observer.OnNext(1.0);
                    observer.OnCompleted();
                }
                catch (Exception e)
                {
                    observer.OnError(e);
                }

                return Disposable.Empty;
            });
        }

        /// <summary>
        /// After Reset, the next GetInfoFile or GetDataFile call reloads from the database, or
        /// builds fresh objects if nothing is stored.
        /// </summary>
        public void Reset()
        {
            this.Dispose();
        }

        /// <summary>
        /// Drops the cached info file and every cached data file. The null InfoFile is what makes
        /// GetInfoFile read storage again.
        /// </summary>
        public void Dispose()
        {
            // clear all datafiles cache
            this.InfoFile = null;
            this.DataFiles.Clear();
        }



        /// <summary>
        /// The document id is also hashed into the unique file id of every data file created
        /// afterwards, so it should be set before templates are added.
        /// </summary>
        public void SetCrbDocumentId(string crbDocumentId)
        {
            this.InfoFile = this.GetInfoFile().WithCrbDocumentId(crbDocumentId);
            this.SaveInfoFile();
        }





        /// <summary>
        /// First records a plan info for every template in the info file and saves it once. It then
        /// creates an empty data file for each template that has none yet, with the template's
        /// start and end dates as its range.
        /// </summary>
        public void UpsertTemplates(IEnumerable<IAccountingPlanTemplate> templates)
        {
            foreach (var template in templates)
            {
                //create new info file
                this.InfoFile = this.GetInfoFile()
                    .WithPlanInfo(template.Identification, CrbPlanInfo.FromTemplate(template));
            }
            // Saved before any data file is created, because AddDataFileInfo and GetNextExchangeId
            // below work on this updated info file.
            this.SaveInfoFile();

            //create files now (to ensure exchange file are sent)
            foreach (var template in templates)
            {
                AccountingEntryFile dataFile = null;
                var crbFileName = this.GetDataFileName(template.Identification);           
                // An existing data file is kept with its entries, so repeating the call for the
                // same template adds no duplicate file.
                if (!FileExists(crbFileName))
                {
                    //create new AccountingEntry
                    var entryStore   = new AccountingEntryStore(new AccountingEntryMap(new AccountingExchangeInfo(1)));
                    var dateRange    = new AccountingDateRange(new EntryDate(template.StartDate.Year, template.StartDate.Month, template.StartDate.Day), new EntryDate(template.EndDate.Year, template.EndDate.Month, template.EndDate.Day));
                    
                    // GetNextExchangeId reads the entry infos, and AddDataFileInfo adds this file
                    // to them right after. The next template in the loop therefore gets the next
                    // higher exchange id. This file is not put into the DataFiles cache; a later
                    // GetDataFile reads it back from the database.
                    dataFile = new AccountingEntryFile(crbFileName, entryStore, dateRange, this.GetNextExchangeId (), this.GetUniqueFileId (template.Identification));
                    this.WriteDataFile(dataFile, crbFileName);
                    this.AddDataFileInfo(dataFile);
                }
            }
        }

        /// <summary>
        /// Each tuple pairs an old template id with its replacement template. Plan info and period
        /// records are moved in the info file first, then each data file is re-stored under the new
        /// template's file name.
        /// </summary>
        public void MigrateTemplates(IEnumerable<Tuple<string, IAccountingPlanTemplate>> templateMigrations)
        {
            foreach (var migration in templateMigrations)
            {
                this.InfoFile = this.GetInfoFile().MigratePlanInfo(migration.Item1, migration.Item2)
                                                  .MigratePeriod(this.GetDataFileName (migration.Item1), this.GetDataFileName(migration.Item2.Identification));
            }
            // The info file holds the migrated plan infos from here on, before any data file is
            // moved.
            this.SaveInfoFile();

            foreach (var migration in templateMigrations)
            {
                var oldDataFileName = this.GetDataFileName(migration.Item1);
                var newDataFileName = this.GetDataFileName(migration.Item2.Identification);

                // GetDataFile below is called without dates and would throw for a missing file.
                // This check turns that case into an explicit engine error naming the old template
                // id.
                if (!this.FileExists(oldDataFileName))
                {
                    throw new EngineOperationException($"Old template id {migration.Item1} has no crbdata file associated and cannot be migrated");
                }

                // The content is loaded under the old name and saved again under the new one; the
                // old cache key is dropped with the old file.
                var newDataFile = this.GetDataFile(migration.Item1).WithNewName(newDataFileName);  // migrated content is exactly the same  (with or without metadata changes)

                // The old stored file is deleted and the same content is written under the new
                // name.
                this.MigrateDataFile(oldDataFileName, newDataFileName, newDataFile);
                this.MigrateDataFileInfo(migration.Item1, oldDataFileName, newDataFile);
                // Only the old cache key is removed. The renamed file is not cached, so the next
                // access loads it under its new name from the database.
                this.DataFiles.Remove(oldDataFileName);
            }
        }

        /// <summary>
        /// Flags each template's plan info as obsolete and saves once. Obsolete plans are skipped
        /// when matching transactions by date and when producing exchange files.
        /// </summary>
        public void MarkTemplatesAsObsolete(IEnumerable<IAccountingPlanTemplate> templates)
        {
            foreach (var template in templates)
            {
                this.InfoFile = this.GetInfoFile().ChangePlanInfoObsolete(template, true);
            }
            this.SaveInfoFile();
        }

        /// <summary>
        /// Removes plan info and period records for every id and saves the info file. It then
        /// deletes each stored data file that exists and drops its entry info and its cache slot.
        /// </summary>
        public void DeleteTemplates(IEnumerable<string> templateIds)
        {
            foreach (var templateId in templateIds)
            {
                var crbFileName = this.GetDataFileName(templateId);            
                this.InfoFile = this.GetInfoFile().WithoutPlanInfo(templateId)
                                                  .WithoutPeriod (crbFileName);
            }
            this.SaveInfoFile();

            // Entry info and cache removal run even when no stored file exists, so stale records
            // are also cleared for ids whose data file was never written.
            foreach (var templateId in templateIds) {
                var crbFileName = this.GetDataFileName(templateId);            
                if (this.FileExists(crbFileName))
                {
                    this.DeleteDataFile(crbFileName);
                }
                this.DeleteDataFileInfo(crbFileName);
                this.DataFiles.Remove(crbFileName);
            }
        }

        /// <summary>
        /// Turns each statement transaction, or each of its details, into one accounting entry in
        /// the data file of the plan whose date range covers the booking date. Existing entries are
        /// replaced, excluded ones are removed, and each touched file is written once at the end.
        /// </summary>
        public void ReconciliateStatements(IEnumerable<IStatementTransaction> statements) {
            var filesToSave = new List<string> ();

            foreach (var transaction in statements)
            {
                // A missing booking date makes Value throw, which stops the whole batch before any
                // file is written.
                var date = transaction.BookingDate.Value; // mustn't be null !
                var dateEntry = new EntryDate(date.Year, date.Month, date.Day);
                
                // get correct template id and info from date
                var planInfo = this.GetPlanFromTransactionDate(date);
                string templateId, crbFileName;
                CrbPlanInfo info;
                AccountingEntryFile file;
                // Only non-obsolete plans with StartDate <= date <= EndDate qualify. The first
                // match in PlanInfos order wins when ranges overlap.
                if (planInfo != null) {
                    templateId = planInfo.Item1;
                    info       = planInfo.Item2;
                    crbFileName = this.GetDataFileName(templateId);
                    file = this.GetDataFile(templateId, info.StartDate, info.EndDate);
                }
                else {
                    // transactions with no matching template are skipped
                    continue;
                }

                //has No Details, only one STTIT to reconciliate
                if (transaction.Details == null || !transaction.Details.Any()) {
                    // Without details, the transaction's own identification is the correlation id.
                    // Finding it again on a later run lets the entry be replaced instead of
                    // duplicated.
                    var correlationId = new CorrelationId(transaction.Identification);

                    var oldEntry = file.Store.Find(correlationId);

                    // An included transaction always yields a two-line entry and marks the file
                    // for saving, even when an identical entry was already stored.
                    if (!transaction.AccountingInfo.IsExcluded()) {
                        var pieceNumber = this.GetPieceNumber(transaction.AccountingInfo);

                        // The entry date is the booking date. The lines use the plan's currency
                        // and periods together with the transaction total.
                        var newEntry = new AccountingEntry(dateEntry, pieceNumber, correlationId, this.GetLines(date, info.Currency, info.Periods, transaction.IsCredit, transaction.TotalAmount, transaction.AccountingInfo, transaction.AdditionalInformation, null).ToArray());

                        if (oldEntry != null) {
                            file.Store.Replace(oldEntry.EntryId, newEntry);
                        }
                        else {
                            file.Store.Add(newEntry);
                        }

                        filesToSave.Add (crbFileName);
                    }
                    else {
                        // An excluded transaction only touches the file if an earlier entry
                        // exists; excluding something never reconciled changes nothing.
                        if (oldEntry != null) {
                            file.Store.Remove(oldEntry.EntryId);

                            filesToSave.Add (crbFileName);
                        }
                    }
                }
                //yes details, more than one Bankcard (foreach)
                else {
                    // With details, each detail is its own entry keyed by the detail
                    // identification, so one statement line can produce several entries in the
                    // same file.
                    foreach (var detail in transaction.Details.ToList()) {
                        // The detail's remittance communication is passed to GetLines as an extra
                        // label source, which the transaction-level path leaves null.
                        var correlationId = new CorrelationId(detail.Identification);

                        var oldEntry = file.Store.Find(correlationId);

                        if (!detail.AccountingInfo.IsExcluded()) {
                            var pieceNumber = this.GetPieceNumber(detail.AccountingInfo);

                            var newEntry = new AccountingEntry(dateEntry, pieceNumber, correlationId, this.GetLines(date, info.Currency, info.Periods, detail.IsCredit, detail.Amount, detail.AccountingInfo, detail.AdditionalInformation, detail.RemittanceInformation?.Communication).ToArray());

                            if (oldEntry != null) {
                                file.Store.Replace(oldEntry.EntryId, newEntry);
                            }
                            else {
                                file.Store.Add(newEntry);
                            }

                            filesToSave.Add (crbFileName);
                        }
                        else {
                            if (oldEntry != null) {
                                file.Store.Remove(oldEntry.EntryId);

                                filesToSave.Add (crbFileName);
                            }
                        }
                    }
                }
            }

            // save files only now to avoid multiple saving of the same crbfile
            // save all data files
            var filesToSaveFinal = filesToSave.Distinct ().ToList ();
            // Files reaching this loop were loaded through GetDataFile, which always puts them in
            // DataFiles, so the indexer below finds them.
            foreach (var dataFileName in filesToSaveFinal) {
                // The cached object carries all the store edits made above, so writing it persists
                // every change to this file at once.
                var dataFile = this.DataFiles [dataFileName];
                
                // Load all transmissions for exchange file to avoid multiple save of crberr file
                dataFile.GetAccountingExchangeFile ("crb", new AccountingExchangeSettings (EntryDate.MaxValue));
                
                // The data file is written only after GetAccountingExchangeFile has been called on
                // it, so the stored bytes include whatever state that call leaves on the file
                // object.
                this.WriteDataFile(dataFile, dataFileName);
                // Marks the file as updated in the info file. GetExchangeFiles relies on this flag
                // to decide which files to export when not asked for all.
                this.InfoFile = this.GetInfoFile().WithPeriodUpdated (dataFileName);
            }

            // save info crbfile only if a data file has been saved
            if (filesToSaveFinal.Any ()) {
                // save file info
                this.SaveInfoFile();
            }
        }

        /// <summary>
        /// Each tuple is correlation id, template id and transaction date. The matching entry is
        /// removed from the template's file or, when no template id is given, from every plan
        /// covering the date.
        /// </summary>
        public void RemoveTransactions(IEnumerable<Tuple<string, string, System.DateTime>> transactionsWithTemplateIdAndDate) {
            var filesToSave = new List<string> ();

            foreach (var transaction in transactionsWithTemplateIdAndDate)
            {
                // The correlation id must match what ReconciliateStatements stored, that is the
                // transaction or detail identification.
                var correlationId = new CorrelationId(transaction.Item1);
                var templateId    = transaction.Item2;
                var transDate     = transaction.Item3;

                //case where template hash --> single file
                if (!string.IsNullOrWhiteSpace (templateId)) {
                    // get correct template id and info from date
                    var planInfo = this.GetPlanFromTemplateId (templateId);
                    // An unknown template id is silently skipped, and nothing is created or saved
                    // for it.
                    if (planInfo != null) {
                        var info          = planInfo.Item2;
                        var crbFileName   = this.GetDataFileName(templateId);
                        var file          = this.GetDataFile(templateId, info.StartDate, info.EndDate);

                        var entry = file.Store.Find (correlationId);
                    
                        if (entry != null) {
                            file.Store.Remove(entry.EntryId);
                            
                            filesToSave.Add (crbFileName);
                        }
                    }
                }
                //case where template DOESNT hash --> many files
                else {
                    // get all correct templates id and info from date
                    var planInfos = this.GetAllPlansFromTransactionDate (transDate);

                    // Unlike the single-plan lookup used during reconciliation, this search also
                    // includes obsolete plans. Every plan whose inclusive range covers the date is
                    // searched.
                    foreach (var p in planInfos) {
                        var info          = p.Item2;
                        var crbFileName   = this.GetDataFileName(p.Item1);
                        var file          = this.GetDataFile(p.Item1, info.StartDate, info.EndDate);

                        var entry = file.Store.Find (correlationId);
                    
                        if (entry != null) {
                            file.Store.Remove(entry.EntryId);
                            
                            filesToSave.Add (crbFileName);
                        }
                    }
                }
            }

            // save all data files
            var filesToSaveFinal = filesToSave.Distinct ().ToList ();
            // As in ReconciliateStatements, each touched file is written once and flagged as
            // updated so the next export picks it up.
            foreach (var dataFileName in filesToSaveFinal) {
                this.WriteDataFile(this.DataFiles [dataFileName], dataFileName);
                this.InfoFile = this.GetInfoFile().WithPeriodUpdated (dataFileName);
            }

            // save info crbfile only if a data file has been saved
            if (filesToSaveFinal.Any ()) {
                // save files info
                this.SaveInfoFile();
            }
        }




        /// <summary>
        /// Builds an empty directory object for a crb file and returns it as a file whose name is
        /// the document id in Guid "N" format, 32 hex digits with no hyphens. A blank documentId
        /// gets a new random Guid; a non-blank one that is not a valid Guid makes Guid.Parse throw.
        /// </summary>
        public IFile NewCrbFile(string fileName, string documentId)
        {
            var factory = InterfaceProvider.Provide<IFileFactory>();

            var documentIdGuid = !string.IsNullOrWhiteSpace (documentId) ? Guid.Parse (documentId) : Guid.NewGuid ();

            var accountingEntryDir = new AccountingEntryDir (fileName, "", documentIdGuid, Array.Empty<AccountingEntryFileInfo> (), null);
            var bytes        = SerializeBacchusObject (accountingEntryDir);

            // The returned file is built from bytes only. Nothing is stored in the reconciliation
            // folder or the info file here.
            return factory.Create(accountingEntryDir.DocumentId.ToString ("N"), bytes);
        }

        /// <summary>
        /// Returns the document id currently held in the info file, as set by SetCrbDocumentId or
        /// loaded from storage.
        /// </summary>
        public string GetStoredDocumentId() {
            // get the info file
            var infoFile = this.GetInfoFile ();
            return infoFile.CrbDocumentId;
        }

        /// <summary>
        /// Reads a crb file from the given path and returns its directory's document id in Guid "N"
        /// format.
        /// </summary>
        public string GetCrbFileDocumentId(string filePath) {
            var reader     = InterfaceProvider.Provide<IFileReader>();
            var crbContent = reader.Read (this.Context.Config, filePath);

            // This empty-content error is raised before the try block, so it reaches the caller
            // unwrapped. A null result or a parse failure below is wrapped with the file path.
            if (string.IsNullOrWhiteSpace (crbContent)) {
                throw new EngineOperationException("Crb file is empty");
            }

            try
            {
                AccountingEntryDir accountingEntryDir = DeserializeBacchusObject<AccountingEntryDir>(crbContent);
                if (accountingEntryDir == null)
                {
                    throw new Exception("Crb file is null");
                }

                return accountingEntryDir.DocumentId.ToString ("N");
            }
            catch (Exception e)
            {
                throw new EngineOperationException("Cannot deserialize crb file " + filePath, e);
            }
        }

        /// <summary>
        /// This is an iterator method: nothing runs until the result is enumerated. The info-file
        /// save at the end only happens when enumeration runs to completion; stopping early leaves
        /// released flags changed only in memory.
        /// </summary>
        public IEnumerable<IFile> GetExchangeFiles(string crbFilePath, string startingDate, bool all = false, bool empty = false)
        {
            //load all crbdata files
            var factory = InterfaceProvider.Provide<IFileFactory>();

            // Set only when at least one period was released, so enumerations that export nothing,
            // or that run with all set, never rewrite the info file.
            var infoFileMustBeSaved = false;
            // A blank starting date becomes DateTime.MinValue, so no plan is dropped for ending
            // too early.
            var stDate = string.IsNullOrWhiteSpace (startingDate) ? DateTime.MinValue : startingDate.AsDate();

            // One exchange file is produced per plan info that passes the three filters below.
            foreach (var planInfoPair in this.GetInfoFile().PlanInfos)
            {
                var exchangeFileStringBuilder = new StringBuilder ();

                var templateId    = planInfoPair.Key;
                var info          = planInfoPair.Value;

                // if info outdated, do not create
                if (info.Obsolete.ToValue ()) {
                    continue;
                }
                // check ending date (if period is too old, do not create)
                if (info.EndDate.CompareTo (stDate) < 0) {
                    continue;
                }

                // Unless all is set, only files flagged by WithPeriodUpdated after a
                // reconciliation or removal are exported; a file that is not in UpdateInfos counts
                // as not updated.
                var crbFileName   = this.GetDataFileName(templateId);

                // if not updated (and not all requested), do not create
                if (!all && !this.GetInfoFile ().UpdateInfos.GetValueOrDefault (crbFileName)) {
                    continue;
                }

                // Dates are passed so that a plan whose data file was never written gets an empty
                // one created here.
                var file          = this.GetDataFile(templateId, info.StartDate, info.EndDate);

                // The empty flag only changes the date passed to the exchange settings, MinValue
                // instead of MaxValue.
                var exchangeFile  = file.GetAccountingExchangeFile (crbFilePath, new AccountingExchangeSettings (empty ? EntryDate.MinValue : EntryDate.MaxValue));
                AccountingExchangeSerializer.Serialize (exchangeFileStringBuilder, exchangeFile);
                // save dataFile in files to update exchange file crberr
                this.WriteDataFile (file, crbFileName);

                // save info to say that it's no more updated
                if (!all) {
                    // Releasing clears the file's updated state so the next call without all skips
                    // it until new changes arrive.
                    this.InfoFile = this.GetInfoFile ().WithPeriodReleased (crbFileName);
                    infoFileMustBeSaved = true;
                }

                // The serialized exchange text is encoded as Windows-1252 bytes and named after
                // the exchange file's own path.
                yield return factory.Create(exchangeFile.ExchangeFilePath, exchangeFileStringBuilder.ToString().ToWin1252Bytes());

            }

            // Saved once after the loop rather than per file, as with the batched saves in the
            // reconciliation methods.
            if (infoFileMustBeSaved) {
                //save info file to save period released
                this.SaveInfoFile ();
            }
        }

        /// <summary>
        /// On a context that should not exist yet, GetInfoFile builds an empty in-memory info file
        /// and this saves it, so the folder starts with a stored info file.
        /// </summary>
        private void Load()
        {
            if (!this.Context.ShouldExist)
            {
                //create info file
                this.GetInfoFile();
                this.SaveInfoFile();
            }
        }

        /// <summary>
        /// Builds the balanced pair of lines for one entry: the transit account and the assets
        /// account get the same amount, label, VAT, analytic code, group number and period, on
        /// opposite sides. For example, with isCredit true the transit line is a credit and the
        /// assets line a debit.
        /// </summary>
        private IEnumerable<AccountingEntryLine> GetLines(DateTime? date, string mainCurrency, IEnumerable<PlanInfoPeriod> periods, bool isCredit, IAmountInfo amount, IAccountingInfo accountingInfo, string additionalInformation, string communication)
        {
            var entryAmount          = this.GetAmount(amount, mainCurrency);
            // The label is the chosen text source, cleaned and cut by ProcessAccountingText, with
            // "[B] " put in front.
            var operationLabel       = "[B] " + this.GetAccountingText(accountingInfo, additionalInformation, communication);
            // The value the lines carry in this slot comes from the group number fields, not the
            // piece number; the piece number is set on the entry itself by the callers.
            var pieceNumber          = this.GetGroupNumber (accountingInfo);
            var vatDetails           = this.GetVatDetails(accountingInfo);
            var analyticCode         = this.GetAnalyticCode(accountingInfo);
            var priodFromInfo        = accountingInfo.AccountingPeriod.EnsureNull ();
            // An explicit accounting period from the info wins. Only when EnsureNull yields null
            // is the period derived from the booking date and the plan's periods.
            var imputationPeriod     = priodFromInfo != null ? priodFromInfo : ComputeDefaultImputationPeriod (date, periods);
            
            var lines = new List<AccountingEntryLine>();

            // A non-blank custom transit account replaces the standard one, through GetAccountId.
            lines.Add(new AccountingEntryLine(
                   this.GetAccountId (accountingInfo.TransitAccount, accountingInfo.CustomTransitAccount),
                   isCredit ? AccountingEntryLineOperation.Credit : AccountingEntryLineOperation.Debit,
                   operationLabel, entryAmount, vatDetails, analyticCode, pieceNumber, imputationPeriod)
                   );

            // Same override rule for the assets account, with the operation mirrored so the two
            // lines balance.
            lines.Add(new AccountingEntryLine(
                   this.GetAccountId (accountingInfo.AssetsAccount, accountingInfo.CustomAssetsAccount),
                   isCredit ? AccountingEntryLineOperation.Debit : AccountingEntryLineOperation.Credit,
                   operationLabel, entryAmount, vatDetails, analyticCode, pieceNumber, imputationPeriod)
                   );

			return lines;
		}

        /// <summary>
        /// Whitespace-only custom values count as absent, so "  " falls back to the standard
        /// account.
        /// </summary>
        private AccountId GetAccountId(string account, string customAccount) {
            return new AccountId (string.IsNullOrWhiteSpace (customAccount) ? account : customAccount);
        }

        /// <summary>
        /// Chooses how much currency detail to keep, relative to the plan's main currency (CHF when
        /// that reduces to null). With main CHF: 100 CHF originally 90 EUR gives amount, original
        /// amount and original currency; 100 USD with any original currency gives amount and USD;
        /// 100 EUR without original gives amount and EUR; 100 CHF without original gives the bare
        /// amount.
        /// </summary>
        private EntryAmount GetAmount(IAmountInfo amount, string mainCurrency) {
            mainCurrency = mainCurrency.EnsureNull () ?? "CHF";
            // When an original currency is present and the booked currency is the main one,
            // OriginalAmount must have a value, since Value is read without a check.
            if (!string.IsNullOrWhiteSpace (amount.OriginalCurrency)) {
                if (amount.Currency == mainCurrency) {
                    return new EntryAmount (amount.Amount, amount.OriginalAmount.Value, amount.OriginalCurrency);
                } else {
                    return new EntryAmount (amount.Amount, amount.Currency);
                }
            }
            else {
                if (amount.Currency != mainCurrency) {
                    return new EntryAmount (amount.Amount, amount.Currency);
                }
                else {
                    return new EntryAmount (amount.Amount);
                }
            }
        }

        /// <summary>
        /// Each text type sets the order in which label sources are tried; the default order is the
        /// same as AdditionalInformation.
        /// </summary>
        private string GetAccountingText(IAccountingInfo accountingInfo, string additionalInformation, string communication) {
            switch (accountingInfo.AccountingTextType) {
                case AccountingTextType.AdditionalInformation :
                    return this.ProcessAccountingText (this.GetDefinedString (additionalInformation, accountingInfo.CustomAccountingLabel, accountingInfo.SynthesizedAccountingLabel, communication));

                case AccountingTextType.Communication :
                    return this.ProcessAccountingText (this.GetDefinedString (communication, accountingInfo.CustomAccountingLabel, accountingInfo.SynthesizedAccountingLabel, additionalInformation));

                case AccountingTextType.CustomAccountingLabel:
                    return this.ProcessAccountingText (this.GetDefinedString (accountingInfo.CustomAccountingLabel, accountingInfo.SynthesizedAccountingLabel, communication, additionalInformation));

                case AccountingTextType.SynthesizedAccountingLabel:
                    return this.ProcessAccountingText (this.GetDefinedString (accountingInfo.SynthesizedAccountingLabel, accountingInfo.CustomAccountingLabel, communication, additionalInformation));

                default:
                    return this.ProcessAccountingText (this.GetDefinedString (additionalInformation, accountingInfo.CustomAccountingLabel, accountingInfo.SynthesizedAccountingLabel, communication));
            }
        }

        /// <summary>
        /// Returns the Number of the latest period whose start date is on or before the date, or ""
        /// when there is none. Example: periods starting 1 Jan, 1 Apr and 1 Jul with a date of 10
        /// May: the loop takes Jan, then Apr, meets Jul after the date and returns the April
        /// period's number.
        /// </summary>
        private string ComputeDefaultImputationPeriod(DateTime? date, IEnumerable<PlanInfoPeriod> periods) {
            // No date, no periods or an empty period list all give "", the same result as a date
            // before every period.
            if (date == null || periods == null || !periods.Any ()) {
                return "";
            }

            // Periods without a start date are dropped and the rest sorted ascending, which the
            // early return in the loop depends on.
            var sortedPeriods = periods.Where (period => period.StartDate.HasValue).OrderBy (period => period.StartDate.Value).ToList ();
            PlanInfoPeriod currentPeriod = null;

            // A single period is checked directly: a date before its start gives "", any later
            // date gets its number however far past it lies.
            if (periods.Count () == 1) {
                var p = periods.Single ();
                if (date >= p.StartDate.Value)
                {
                    return p.Number;
                }
                else
                {
                    return "";
                }
            }

            // Because the list is sorted, the first start date after the date ends the search with
            // the previous candidate.
            foreach (var period in sortedPeriods) {
                if (date >= period.StartDate.Value) {
                    currentPeriod = period;
                }
                else {
                    if (currentPeriod != null) {
                        return currentPeriod.Number;
                    }
                    else { // cannot find a period
                        return "";
                    }
                }
            }

            // the transaction's date is after the last startdate
            if (currentPeriod != null) {
                // Reached when the date is on or after every start date, so the last period
                // applies. Example: 20 Dec with the periods above returns the July period's
                // number.
                return currentPeriod.Number;
            }
            else { // cannot find a period
                return "";
            }
        }

        /// <summary>
        /// Returns the first argument that is not null, empty or whitespace, so argument order is
        /// the priority order; with nothing usable the result is "".
        /// </summary>
        private string GetDefinedString(params string[] strings)
        {
            foreach (var s in strings)
            {
                if (!string.IsNullOrWhiteSpace(s))
                {
                    return s;
                }
            }
            return "";
        }

        /// <summary>
        /// Truncation to 120 characters runs before the replacements, and those keep the length, so
        /// the result never exceeds what Truncate returns. Carriage returns become line feeds and
        /// then spaces, so "a\r\nb" becomes "a  b" with two spaces. A null text gives "".
        /// </summary>
        private string ProcessAccountingText(string text) {
            return text?.Truncate (120).Replace ("\t", " ").Replace ("\r", "\n").Replace ("\n", " ") ?? "";
        }
        
        /// <summary>
        /// A non-blank custom group number wins; otherwise the standard one, or "" when that is
        /// null.
        /// </summary>
        private string GetGroupNumber(IAccountingInfo accountingInfo) {
            if (!string.IsNullOrWhiteSpace (accountingInfo.CustomGroupNumber)) {
                return accountingInfo.CustomGroupNumber;
            }
            return accountingInfo.GroupNumber ?? "";
        }
        
        /// <summary>
        /// Same priority as GetGroupNumber: custom piece number first, then the standard one, then
        /// "".
        /// </summary>
        private string GetPieceNumber(IAccountingInfo accountingInfo) {
            if (!string.IsNullOrWhiteSpace (accountingInfo.CustomPieceNumber)) {
                return accountingInfo.CustomPieceNumber;
            }
            return accountingInfo.PieceNumber ?? "";
        }

        /// <summary>
        /// Returns VAT details only when some code is set and the effective code is not the
        /// "&lt;NO-CODE&gt;" marker. Traces: custom "&lt;NO-CODE&gt;" gives null. Custom blank with
        /// standard "&lt;NO-CODE&gt;" gives null. Custom blank with standard code V1 gives V1.
        /// Custom C2 gives C2 whatever the standard code is. The rate follows the same override,
        /// the custom rate when it has a value, and the third value is always 0.
        /// </summary>
        private EntryVatDetails GetVatDetails(IAccountingInfo accountingInfo) {
            if (
                !string.IsNullOrWhiteSpace(accountingInfo.CustomVatCode) ||
                !string.IsNullOrWhiteSpace(accountingInfo.VatCode)
            ) {
                if (accountingInfo.CustomVatCode != "<NO-CODE>") {
                    if (
                        !string.IsNullOrWhiteSpace(accountingInfo.CustomVatCode) ||
                        accountingInfo.VatCode != "<NO-CODE>"
                    ) {
                        // When the custom rate is absent, VatRate.Value is read without a check,
                        // so a code without any rate makes this throw.
                        return new EntryVatDetails(
                            string.IsNullOrWhiteSpace(accountingInfo.CustomVatCode) ? accountingInfo.VatCode : accountingInfo.CustomVatCode,
                            !accountingInfo.CustomVatRate.HasValue ? accountingInfo.VatRate.Value : accountingInfo.CustomVatRate.Value,
                            0
                        );
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Traces: a custom code of "&lt;NO-CODE&gt;" gives null; a custom code of exactly
        /// "&lt;REPARTITION-CODE&gt;&lt;%&gt;" comes back as an empty string;
        /// "&lt;REPARTITION-CODE&gt;X" comes back as X; a blank custom code falls back to the
        /// standard analytic code unless that is "&lt;NO-CODE&gt;", which gives null.
        /// </summary>
        private string GetAnalyticCode(IAccountingInfo accountingInfo) {
            // <repartition-code> handling:
            // if no account code in user selection  of custom code, custom code = <REPARTITION-CODE><%> --> transform custom code to null
            // if account code, custom code = <REPARTITION-CODE>account_code --> REPARTITION-CODE is removed

            //if user selected no code, state is set to <NO-CODE>
            if (accountingInfo.CustomAnalyticCode != "<NO-CODE>") {
                
                //start with <REPARTITION-CODE> because user wants to use repartition
                if (!string.IsNullOrWhiteSpace (accountingInfo.CustomAnalyticCode)) {
                    //create another analytic code
                    return accountingInfo.CustomAnalyticCode
                    .Replace (
                        "<REPARTITION-CODE><%>",
                        ""
                    )
                    .Replace (
                        "<REPARTITION-CODE>",
                        ""
                    );
                }
                // no custom code, take synthesized code, and no creation code
                else {
                    // Reached only with a blank custom code. A null standard code is returned as
                    // null here.
                    if (accountingInfo.AnalyticCode != "<NO-CODE>") {
                        return accountingInfo.AnalyticCode;
                    }
                }
            }
            
            return null;
        }


        
		/// <summary>
		/// Returns the cached data file for a template, otherwise loads it from the database,
		/// otherwise creates, stores and registers an empty one. The result is always added to
		/// DataFiles, so later calls and the batched saves use the same object.
		/// </summary>
		private AccountingEntryFile GetDataFile(string templateId, DateTime? startDate = null, DateTime? endDate = null)
		{
            var fileName = this.GetDataFileName (templateId);

            if (this.DataFiles.ContainsKey(fileName))
            {
                return this.DataFiles[fileName];
            }

            AccountingEntryFile file = null;
            // The dates are needed only to create a missing file. Callers that pass none must make
            // sure the file exists, as MigrateTemplates does.
            if (!this.FileExists(fileName))
            {
                if (!startDate.HasValue)
                {
                    throw new ArgumentNullException(nameof(startDate));
                }
                if (!endDate.HasValue)
                {
                    throw new ArgumentNullException(nameof(endDate));
                }

                // create new file
                var entryStore   = new AccountingEntryStore(new AccountingEntryMap(new AccountingExchangeInfo(1)));
                // Only the date part of each DateTime is kept in the file's range.
                var dateRange    = new AccountingDateRange(new EntryDate(startDate.Value.Year, startDate.Value.Month, startDate.Value.Day), new EntryDate(endDate.Value.Year, endDate.Value.Month, endDate.Value.Day));
                
                // The new file gets the next exchange id and a hash-derived file id, and is
                // written and recorded in the info file before it is cached.
                file = new AccountingEntryFile(fileName, entryStore, dateRange, this.GetNextExchangeId (), this.GetUniqueFileId (templateId));
                this.WriteDataFile(file, fileName);
                this.AddDataFileInfo(file);
            }
            else
            {
                //read file
                var content = this.GetFileContent(fileName);
                // A stored but blank file is an error rather than a reason to create a new one, so
                // existing data is never silently replaced.
                if (string.IsNullOrWhiteSpace(content))
                {
                    throw new EngineOperationException($"Crbdata file {fileName} is empty");
                }

                try
                {
                    file = DeserializeBacchusObject<AccountingEntryFile>(content);
                    if (file == null)
                    {
                        throw new Exception("Crbdata is null");
                    }
                }
                catch (Exception e)
                {
                    throw new EngineOperationException("Cannot deserialize crbdata file " + fileName, e);
                }
            }

            // Adding to the cache happens only after a successful create or load; a failure above
            // leaves the cache unchanged.
            this.DataFiles.Add(fileName, file);
            return file;
		}

        /// <summary>
        /// Exchange ids are one more than the highest id among the info file's entries, or 1 for
        /// none. Example: ids 1 and 3 give 4, so a gap is never reused.
        /// </summary>
        private int GetNextExchangeId() {
            var exchangeIds = this.GetInfoFile ().EntryInfos.Select (x => x.ExchangeId).ToList ();
            if (exchangeIds.Count == 0) {
                return 1;
            }
            else {
                return exchangeIds.Max () + 1;
            }
        }

        /// <summary>
        /// Records a new data file in the info file and writes the info file straight away, so the
        /// entry survives even if the caller never calls SaveInfoFile.
        /// </summary>
        private void AddDataFileInfo(AccountingEntryFile file)
        {
            // add crbdata file to crbinfo
            this.InfoFile = this.GetInfoFile().WithNewEntryFile(file);
            
            // write new info file
            var bytes = SerializeBacchusObject(this.InfoFile);
            this.Context.Database.UpsertFile(InfoFileName, bytes, this.Folder);
        }

        /// <summary>
        /// Moves the info-file entry of a migrated data file to its new name and writes the info
        /// file at once.
        /// </summary>
        private void MigrateDataFileInfo(string oldTemplateId, string oldDataFileName, AccountingEntryFile newDataFile)
        {
            // migrate crbdata file in crbinfo
            this.InfoFile = this.GetInfoFile().MigrateEntryFile(oldTemplateId, oldDataFileName, newDataFile);
            
            // write new info file
            var bytes = SerializeBacchusObject(this.InfoFile);
            this.Context.Database.UpsertFile(InfoFileName, bytes, this.Folder);
        }

        /// <summary>
        /// Drops a data file's entry from the info file and writes the info file at once.
        /// </summary>
        private void DeleteDataFileInfo(string dataFileName)
        {
            // remove crbdata file from crbinfo
            this.InfoFile = this.GetInfoFile().WithoutEntryFile(dataFileName);
            
            // write new info file
            var bytes = SerializeBacchusObject(this.InfoFile);
            this.Context.Database.UpsertFile(InfoFileName, bytes, this.Folder);
        }

        /// <summary>
        /// Serializes the data file and writes or overwrites it under the given name in the
        /// reconciliation folder.
        /// </summary>
        private void WriteDataFile(AccountingEntryFile dataFile, string fileName)
        {
            var bytes        = SerializeBacchusObject(dataFile);
            this.Context.Database.UpsertFile(fileName, bytes, this.Folder);
        }

        /// <summary>
        /// The content is serialized before the old file is deleted, so a serialization failure
        /// leaves the old file in place.
        /// </summary>
        private void MigrateDataFile(string oldDataFileName, string newDataFileName, AccountingEntryFile newDataFile)
        {
            var bytes = SerializeBacchusObject(newDataFile);
            this.Context.Database.DeleteFile(oldDataFileName, this.Folder);
            this.Context.Database.UpsertFile(newDataFileName, bytes, this.Folder);
        }

        private void DeleteDataFile(string dataFileName)
        {
            this.Context.Database.DeleteFile(dataFileName, this.Folder);
        }

        /// <summary>
        /// Reads a stored file as UTF-8 text. Both deserialization helpers expect this text form.
        /// </summary>
        private string GetFileContent(string fileName)
        {
            return Context.Database.GetUTF8File(fileName, this.Folder);
        }

        /// <summary>
        /// Data file names are the template id plus ".crbdata", for example "T1" gives
        /// "T1.crbdata". Cache keys, stored names and info-file period keys all use this form.
        /// </summary>
        private string GetDataFileName(string templateId)
        {
            return $"{templateId}.crbdata";
        }

        /// <summary>
        /// Derives a file id from the document id and the template id: it takes the first 8 bytes
        /// of the encoder's output as an Int64, divides by 10000, keeps the low 28 bits and adds
        /// 0x20000000. The result always lies between 0x20000000 and 0x2FFFFFFF, and the same pair
        /// always gives the same id.
        /// </summary>
        private long GetUniqueFileId(string templateId) {
            var documentId = this.GetInfoFile().CrbDocumentId;
            //simulate a true GUID (won't insert same templateId for this documentId)
            return ((BitConverter.ToInt64 (Quanotra.Banking.Base.InterfaceProvider.Provide<Quanotra.Banking.Base.Crypto.IHashEncoder>().EncodeBytesWithSha256((documentId + templateId)).Take (8).ToArray (), 0) / 10000L) & 0x0fffffff) + 0x20000000; //unique file id must be positive and not too much long
        }
        
		
		/// <summary>
		/// Returns the cached info file, loads it from the database, or, when none is stored,
		/// builds an empty one that exists only in memory until a caller saves it.
		/// </summary>
		private CrbInfoFile GetInfoFile()
		{
			if (this.InfoFile != null)
			{
				return this.InfoFile;
			}

			// With no stored file, the empty info file has a blank document id and no entries,
			// plans or update flags.
			if (!this.FileExists(InfoFileName))
			{
				this.InfoFile = new CrbInfoFile("", new List<AccountingEntryFileInfo>(), ImmutableDictionary<string, CrbPlanInfo>.Empty, ImmutableDictionary<string, bool>.Empty);
				return this.InfoFile;
			}

			// The outer try resets the caches on any failure, so a broken info file is never
			// half-cached. The error is rethrown to the caller.
			try
			{
                var content = this.GetFileContent(InfoFileName);
                if (string.IsNullOrWhiteSpace(content))
				{
					throw new EngineOperationException("Crbinfo file is empty");
				}

                // The inner try wraps deserialization failures and null results in one engine
                // error. The outer catch then resets and rethrows it.
                try
                {
                    this.InfoFile = DeserializeBacchusObject<CrbInfoFile>(content);
                    if (this.InfoFile == null)
                    {
                        throw new Exception("Crbinfo is null");
                    }

                    return this.InfoFile;
                }
                catch (Exception e)
                {
                    throw new EngineOperationException("Cannot deserialize crbinfo file", e);
                }
			}
			catch (Exception)
			{
				this.Reset();
				throw;
			}
		}

		/// <summary>
		/// Writes whatever InfoFile holds at that moment; callers first update it through
		/// GetInfoFile, which makes sure it is not null.
		/// </summary>
		private void SaveInfoFile()
		{
			var bytes = SerializeBacchusObject(this.InfoFile);
			this.Context.Database.UpsertFile(InfoFileName, bytes, this.Folder);
		}

		/// <summary>
		/// Existence is checked in the database folder, not the file system, and covers both the
		/// info file and data files.
		/// </summary>
		private bool FileExists(string fileName)
		{
			return this.Context.Database.FileExists(fileName, this.Folder);
		}
        
        /// <summary>
        /// Returns the first non-obsolete plan whose inclusive range contains the date, or null
        /// when none does; for example, a plan from 1 Jan to 31 Dec matches both 1 Jan and 31 Dec.
        /// </summary>
        private Tuple<string, CrbPlanInfo> GetPlanFromTransactionDate(DateTime date)
        {
            foreach(var planInfoPair in this.GetInfoFile().PlanInfos) {
                if (!planInfoPair.Value.Obsolete.ToValue ()) {
                    if (planInfoPair.Value.StartDate.CompareTo(date) <= 0) {
                        if(planInfoPair.Value.EndDate.CompareTo(date) >= 0) {
                            return new Tuple<string, CrbPlanInfo> (planInfoPair.Key, planInfoPair.Value);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns every plan whose inclusive range contains the date, obsolete or not. The list is
        /// built immediately, so the caller's loop does not re-run the filter.
        /// </summary>
        private IEnumerable<Tuple<string, CrbPlanInfo>> GetAllPlansFromTransactionDate(System.DateTime date) {
            // filter date and build tuple
            var fileredPlanInfoPairs = this.GetInfoFile().PlanInfos.Where ((planInfoPair) => planInfoPair.Value.StartDate.CompareTo(date) <= 0 && !(planInfoPair.Value.EndDate.CompareTo(date) < 0));
            var filteredTuples       = fileredPlanInfoPairs.Select ((planInfoPair) => new Tuple<string, CrbPlanInfo> (planInfoPair.Key, planInfoPair.Value));

            return filteredTuples.ToList ();
        }

        /// <summary>
        /// Finds the plan info stored under exactly this template id, or null when none is stored.
        /// </summary>
        private Tuple<string, CrbPlanInfo> GetPlanFromTemplateId(string templateId)
        {
            // filter planinfo with templateid and build template/planinfo
            var fileredPlanInfoPairs  = this.GetInfoFile().PlanInfos.Where ((planInfoPair) => planInfoPair.Key == templateId);
            var filteredTemplates         = fileredPlanInfoPairs.Select ((planInfoPair) => new Tuple<string, CrbPlanInfo> (planInfoPair.Key, planInfoPair.Value));
            
            // returns first or null
            return filteredTemplates.FirstOrDefault ();
        }


        
        /// <summary>
        /// Copies every file whose name starts with "Model_Reconciliation_" into the reconciliation
        /// folder through the file system, with that text removed from the name. Unlike snapshot
        /// recovery, it does not go through the database. A missing source folder falls back to
        /// Clear.
        /// </summary>
        private IObservable<double> PerformStoreV2Restore(IUserConfig config, string folder)
        {
            return Observable.Create<double>(observer =>
            {
                try
                {
                    var fileSystem = InterfaceProvider.Provide<IFileSystem>();

                    if (fileSystem.FolderExists(config, folder))
                    {
                        this.Reset();

                        // The names are filtered by their start, but the Replace below removes
                        // every occurrence of the text in the name.
                        var snapshotFileNames = fileSystem.GetFiles(config, folder, true).Where(fileName => fileName.StartsWith("Model_Reconciliation_"));
                        snapshotFileNames.Progress(
                            value =>
                            {
                                observer.OnNext(value);
                            },
                            fileName =>
                            {
                                // Example: "Model_Reconciliation_T1.crbdata" is copied to the
                                // Folder path combined with "T1.crbdata".
                                var newFileName = fileSystem.CombinePath(this.Folder, fileName.Replace("Model_Reconciliation_", ""));
                                var sourceFilePath = fileSystem.CombinePath(folder, fileName);
                                fileSystem.CopyFile(config, sourceFilePath, newFileName);
                            });
                        observer.OnCompleted();
                    }
                    else
                    {
                        this.Clear(config).Subscribe(observer);
                    }
                }
                catch (Exception e)
                {
                    observer.OnError(e);
                }
                return Disposable.Empty;
            });
        }

        private string SerializeDate(DateTime date)
        {
            return date.ToString("dd.MM.yyyy");
        }

        /// <summary>
        /// All stored info and data files go through this serializer, so GetInfoFile and
        /// GetDataFile must deserialize with the matching helper below.
        /// </summary>
        private static byte[] SerializeBacchusObject(object obj)
        {
            return BacchusSerializer.SerializeToUtf8Bytes(obj, true);
        }

        /// <summary>
        /// Takes the text read by GetFileContent and turns it back into UTF-8 bytes before
        /// deserializing.
        /// </summary>
        private static T DeserializeBacchusObject<T>(string json)
        {
            return BacchusSerializer.DeserializeFromUtf8<T>(json.ToUTF8Bytes());
        }






        /// <summary>
        /// Shared by every instance; there is one info file per reconciliation folder.
        /// </summary>
        private static readonly string InfoFileName = "reconciliation.crbinfo";

        private readonly IEngineProvider EngineProvider;
        private readonly EngineContext Context;
        /// <summary>
        /// Cache of loaded or created data files keyed by data file name. The batched saves index
        /// it directly, so touched files must have come through GetDataFile.
        /// </summary>
        private readonly Dictionary<string, AccountingEntryFile> DataFiles;
        /// <summary>
        /// Null means not loaded; GetInfoFile fills it, and every template and reconciliation
        /// change replaces it with an updated copy before saving.
        /// </summary>
        private CrbInfoFile InfoFile;
        /// <summary>
        /// Database folder name that every read, write, delete and existence check in this class
        /// uses.
        /// </summary>
        string Folder;
    }

}
