/*
 * Keeps read-side LiteDB tables of BVR payment notifications in step with domain events, with one
 * table per state (pending, acknowledged, removed) and one table of processed file names. Load
 * creates the four tables and reports progress. After that, OnEvent dispatches each event by its
 * Type string. Creation inserts rows into the pending table and records their file names.
 * Acknowledging, removing, unacknowledging and restoring copy rows between state tables by
 * Identification, while validation and update events patch pending rows in place. Each write is
 * followed by a change-feed notification naming the table it touched.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Views.Implementation.Utils;
using LiteDB;

namespace Quanotra.Banking.Views.Implementation.Views
{
    internal class BvrsAggregate : Aggregate
    {
        public BvrsAggregate(AggregateContext context)
            : base(context) { }

        /// <summary>
        /// Each table is created with the listed field paths, including the lower-cased copies that
        /// InsertBvrs and InsertProcessedFiles write.
        /// </summary>
        public override IObservable<double> Load()
        {
            // The work runs synchronously inside the subscribe call, so there is nothing left to
            // cancel by the time Disposable.Empty is returned, and each new subscription runs the
            // table creation again.
            return Observable.Create<double>(
                observer =>
                {
                    try
                    {
                        this.TryCreateTable(
                            "PendingBvrs",
                            nameof(IBvrNotification.Identification),
                            "AccountingDate",
                            "ClientBvrNumber",
                            "Currency",
                            "Amount",
                            "Debtor.Name_lower",
                            "FileName_lower"
                        );
                        // Progress rises by 0.25 per table, so observers see 0.25, 0.5, 0.75 and
                        // then 1.0 before completion.
                        observer.OnNext(0.25);

                        this.TryCreateTable(
                            "AckedBvrs",
                            nameof(IBvrNotification.Identification),
                            "AccountingDate",
                            "ClientBvrNumber",
                            "Currency",
                            "Amount",
                            "Debtor.Name_lower",
                            "FileName_lower"
                        );
                        observer.OnNext(0.5);

                        this.TryCreateTable(
                            "RemovedBvrs",
                            nameof(IBvrNotification.Identification),
                            "AccountingDate",
                            "ClientBvrNumber",
                            "Currency",
                            "Amount",
                            "Debtor.Name_lower",
                            "FileName_lower"
                        );
                        observer.OnNext(0.75);

                        // Processed files get their own smaller table, keyed by the trimmed name,
                        // with a lower-cased copy and the processing date.
                        this.TryCreateTable(
                            "BvrsProcessedFiles",
                            "FileName",
                            "FileName_lower",
                            "ProcessingDate"
                        );
                        observer.OnNext(1.0);

                        observer.OnCompleted();
                    }
                    catch (Exception ex)
                    {
                        // A failure in any step ends the sequence here, so tables after the
                        // failing one are not created and OnCompleted is not sent.
                        observer.OnError(ex);
                    }

                    return Disposable.Empty;
                }
            );
        }

        /// <summary>
        /// Event types not listed are ignored. Each case relies on the event object implementing
        /// the interface that matches its Type, because the `as` cast yields null otherwise.
        /// </summary>
        public override void OnEvent(string evtId, IDomainEvent evt)
        {
            switch (evt.Type)
            {
                case "BvrsCreated":
                    // Rows are inserted before the file names are recorded, and both come from the
                    // same event.
                    var bvrsCreated = evt as IBvrsCreated;
                    this.InsertBvrs(bvrsCreated.Bvrs);
                    this.InsertProcessedFiles(bvrsCreated);
                    break;

                case "BvrsAcked":
                    var bvrsProcessed = evt as IBvrsAcked;
                    // Moving between tables is the only way a BVR changes state. Pending can go to
                    // acked or removed, and each of those can go back to pending.
                    this.MoveBvrs(
                        oldTableName: "PendingBvrs",
                        newTableName: "AckedBvrs",
                        bvrsIds: bvrsProcessed.BvrIds
                    );
                    break;

                case "BvrsRemoved":
                    var bvrsRemoved = evt as IBvrsRemoved;
                    this.MoveBvrs(
                        oldTableName: "PendingBvrs",
                        newTableName: "RemovedBvrs",
                        bvrsIds: bvrsRemoved.BvrIds
                    );
                    break;

                case "BvrsUnacked":
                    var bvrsUnacked = evt as IBvrsUnacked;
                    this.MoveBvrs(
                        oldTableName: "AckedBvrs",
                        newTableName: "PendingBvrs",
                        bvrsIds: bvrsUnacked.BvrIds
                    );
                    break;

                case "BvrsRestored":
                    var bvrsRestored = evt as IBvrsRestored;
                    this.MoveBvrs(
                        oldTableName: "RemovedBvrs",
                        newTableName: "PendingBvrs",
                        bvrsIds: bvrsRestored.BvrIds
                    );
                    break;

                case "BvrValidated":
                    var bvrValidated = evt as IBvrValidated;
                    // Validation and update events patch only rows in PendingBvrs, so an acked or
                    // removed BVR with that id is left unchanged.
                    this.Table("PendingBvrs")
                        .UpdateElement(
                            "Identification",
                            bvrValidated.BvrId,
                            new { Validation = bvrValidated.Report }
                        );
                    Context.ChangeFeeds.Feed("PendingBvrs");
                    break;

                case "BvrUpdated":
                    var bvrUpdated = evt as IBvrUpdated;
                    this.Table("PendingBvrs")
                        .UpdateElement(
                            "Identification",
                            bvrUpdated.BvrId,
                            new { bvrUpdated.ClientBvrNumber, bvrUpdated.Creditor, bvrUpdated.V11Line }
                        );
                    Context.ChangeFeeds.Feed("PendingBvrs");
                    break;

                case "BvrsDeleted":
                    var bvrsDeleted = evt as IBvrsDeleted;
                    // Deletion is only possible from RemovedBvrs, which makes the removed state
                    // the step before permanent deletion.
                    this.Table("RemovedBvrs")
                        .DeleteElements(
                            "Identification",
                            bvrsDeleted.BvrIds
                        );
                    Context.ChangeFeeds.Feed("RemovedBvrs");
                    break;
            }
        }

        /// <summary>
        /// Flattens each notification into a plain anonymous document before the batch insert.
        /// </summary>
        private void InsertBvrs(IBvrNotification[] bvrs)
        {
            // Dates, account, address, institution and validation are stored as printed strings.
            // The null-conditional operators leave a field null rather than throwing when the
            // notification lacks that part.
            var orders = bvrs.Select(bvr => new
                {
                    bvr.Identification,
                    bvr.ClientBvrNumber,
                    bvr.ClientQrIban,
                    bvr.BvrReferenceNumber,
                    bvr.IsCredit,
                    Debtor = new
                    {
                        Name = bvr.Debtor?.Name,
                        Name_lower = bvr.Debtor?.Name?.ToLower(),
                        Account = bvr.Debtor?.Account?.Print(),
                        Addres = bvr.Debtor?.Address?.Print(),
                        FinancialInstitution = bvr.Debtor?.FinancialInstitution?.Print()
                    },
                    bvr.Creditor,
                    Amount = (double)bvr.Amount,
                    bvr.Currency,
                    TaxAmount = (double?)bvr.TaxAmount,
                    bvr.TaxCurrency,
                    bvr.BvImageRef,
                    SubmissionDate = bvr.SubmissionDate?.Print(),
                    ProcessingDate = bvr.ProcessingDate?.Print(),
                    AccountingDate = bvr.AccountingDate?.Print(),
                    bvr.FileName,
                    FileName_lower = bvr.FileName?.ToLower(),
                    V11Line = bvr.V11Line,
                    Validation = bvr.Validation?.Print()
                })
                .ToArray();

            this.Table("PendingBvrs").InsertElements(orders);
            Context.ChangeFeeds.Feed("PendingBvrs");
        }

        /// <summary>
        /// Copies the matching documents into the target table before deleting them from the
        /// source. Ids that are not found in the source are simply skipped.
        /// </summary>
        private void MoveBvrs(string oldTableName, string newTableName, string[] bvrsIds)
        {
            // ToArray materialises the documents before the delete on the same table runs.
            var elements = this.Table(oldTableName).GetElements("Identification", bvrsIds).ToArray();
            this.Table(newTableName).InsertDocuments(elements);
            // Deleting only after the insert means a failing insert leaves the rows in their old
            // table.
            this.Table(oldTableName).DeleteElements("Identification", bvrsIds);
            Context.ChangeFeeds.Feed(oldTableName);
            Context.ChangeFeeds.Feed(newTableName);
            // Both tables are notified, and then the database is offered a chance to shrink after
            // the delete.
            Context.Database.TryShrink();
        }

        /// <summary>
        /// Records each distinct file name from the batch once across all events.
        /// </summary>
        private void InsertProcessedFiles(IBvrsCreated evt)
        {
            // Blank names are dropped and the rest trimmed. GroupBy removes exact duplicates only,
            // so differing case survives. For example, "a.xml ", "a.xml", " " and an already
            // stored "b.xml" yield just "a.xml".
            var filenames = evt
                .Bvrs.Where(bvr => !string.IsNullOrWhiteSpace(bvr.FileName))
                .Select(bvr => bvr.FileName.Trim())
                .GroupBy(group => group)
                .Select(group => group.Key)
                .Where(element => !this.Table("BvrsProcessedFiles").ElementExists("FileName", element));

            // Every file in the batch shares the event's CreationDate as its ProcessingDate.
            this.Table("BvrsProcessedFiles")
                .InsertElements(
                    filenames
                        .Select(element => new
                        {
                            FileName = element,
                            FileName_lower = element.ToLower(),
                            ProcessingDate = evt.CreationDate.Print()
                        })
                        .ToArray()
                );
            // The notification is sent even when no new file names were inserted.
            Context.ChangeFeeds.Feed("BvrsProcessedFiles");
        }
    }
}
