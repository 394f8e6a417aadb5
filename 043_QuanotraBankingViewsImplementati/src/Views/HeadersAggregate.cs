/*
 * Tracks, for each payment table, a list of header documents describing the dynamic fields its
 * rows carry. The list is stored as one row per table name in a Headers table. Events that move
 * payments between the pending, released, transmitted and archived tables first merge the source's
 * headers into the target's. They then rebuild the source's headers by scanning its rows, skipping
 * the rebuild when both lists already match. GetHeaders creates the per-table row on first use,
 * and SetHeaders writes back and notifies the payment table's change feed only when the list
 * actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model;
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Views.Implementation.Utils;
using LiteDB;

namespace Quanotra.Banking.Views.Implementation.Views
{
    internal class HeadersAggregate : Aggregate
    {
        public HeadersAggregate(AggregateContext context)
            : base(context) { }

        /// <summary>
        /// Only the Headers table is created, so progress jumps straight to 1.0.
        /// </summary>
        public override IObservable<double> Load()
        {
            return Observable.Create<double>(observer =>
            {
                try
                {
                    this.TryCreateTable(
                        "Headers",
                        "Table"
                    );

                    observer.OnNext(1.0);
                    observer.OnCompleted();
                }
                catch (Exception ex)
                {
                    observer.OnError(ex);
                }

                return Disposable.Empty;
            });
        }

        /// <summary>
        /// Event names map to a source and target payment table. Each handler assumes the payment
        /// rows themselves have already moved, since RecomputeHeaders reads the current rows of the
        /// table it rebuilds.
        /// </summary>
        public override void OnEvent(string evtId, IDomainEvent evt)
        {
            switch (evt.Type)
            {
                case "PaymentsCreated":
                    var paymentsCreated = evt as IPaymentsCreated;
                    this.AddPayments("PendingPayments", paymentsCreated.Payments);
                    break;

                // A deletion can only shrink the set of fields, so pending headers are rebuilt
                // from the remaining rows without merging anything.
                case "PaymentsDeleted":
                    this.RecomputeHeaders("PendingPayments");
                    break;

                case "OrderPaymentsAdded":
                    // Merging first keeps every field the moved rows may carry. The rebuild then
                    // trims fields the source table no longer has.
                    this.MoveElements("PendingPayments", "ReleasedPayments");
                    this.RecomputeHeaders("PendingPayments", "ReleasedPayments");
                    break;

                case "OrderPaymentsRemoved":
                    this.MoveElements("ReleasedPayments", "PendingPayments");
                    this.RecomputeHeaders("ReleasedPayments", "PendingPayments");
                    break;

                case "OrderDeleted":
                    this.RecomputeHeaders("ReleasedPayments", "PendingPayments");
                    break;

                case "OrderAutomaticallyTransmitted":
                    this.MoveElements("ReleasedPayments", "TransmittedPayments");
                    this.RecomputeHeaders("ReleasedPayments", "TransmittedPayments");
                    break;

                case "OrderManuallyTransmitted":
                    this.MoveElements("ReleasedPayments", "TransmittedPayments");
                    this.RecomputeHeaders("ReleasedPayments", "TransmittedPayments");
                    break;

                case "OrderUntransmitted":
                    // The returning payments' fields are merged into the released table's headers,
                    // then the source is rebuilt.
                    this.MoveElements("TransmittedPayments", "ReleasedPayments");
                    this.RecomputeHeaders("TransmittedPayments", "ReleasedPayments");
                    break;

                case "OrderArchived":
                    this.MoveElements("TransmittedPayments", "ArchivedPayments");
                    this.RecomputeHeaders("TransmittedPayments", "ArchivedPayments");
                    break;

                case "OrderUnarchived":
                    this.MoveElements("ArchivedPayments", "TransmittedPayments");
                    this.RecomputeHeaders("ArchivedPayments", "TransmittedPayments");
                    break;
            }
        }

        /// <summary>
        /// Converts each payment's DynamicFields values to BSON documents and merges them under the
        /// "DynamicFields" prefix. A payment without dynamic fields contributes an empty
        /// dictionary.
        /// </summary>
        private void AddPayments(
            string table,
            IEnumerable<Model.Payment.IAtomicPayment> payments
        )
        {
            var headers = this.GetHeaders(table)
                .MergeHeaders(
                    payments
                        .Select(payment => payment.DynamicFields?.ToDictionary(
                            field => field.Key, 
                            field => LiteDB.BsonMapper.Global.ToDocument(field.Value)
                        ) ?? new Dictionary<string, BsonDocument>())
                        .ToList(),
                    "DynamicFields"
                )
                .ToList();

            this.SetHeaders(table, headers);
        }

        /// <summary>
        /// Does the same as AddPayments, but for rows already stored as BSON. A missing
        /// DynamicFields field counts as empty.
        /// </summary>
        private void AddElements(string table, IEnumerable<BsonDocument> elements)
        {
            var headers = this.GetHeaders(table)
                .MergeHeaders(
                    elements
                        .Select(element => element.Field("DynamicFields")?.AsDictionary() ?? new Dictionary<string, BsonDocument>() { })
                        .ToList(),
                    "DynamicFields"
                )
                .ToList();

            this.SetHeaders(table, headers);
        }

        /// <summary>
        /// Rebuilds the headers from scratch by merging the DynamicFields of every row currently in
        /// the table.
        /// </summary>
        private void RecomputeHeaders(string table, string compareTable = null)
        {
            if (compareTable != null)
            {
                var tableHeaders = this.GetHeaders(table);
                var compareTableHeaders = this.GetHeaders(compareTable);

                // Equal header lists for the two tables are treated as nothing to rebuild. Without
                // a compareTable, the rebuild always runs.
                if (tableHeaders.AreEqualTo(compareTableHeaders))
                {
                    return;
                }
            }

            var headers = this.Table(table).FindAll();
            var recomputed = new List<BsonDocument> { }
                .MergeHeaders(
                    headers
                        .Select(
                            element => element.Field("DynamicFields").AsDictionary()
                        )
                        .ToList(),
                    "DynamicFields"
            );

            this.SetHeaders(table, recomputed.ToList());
        }

        /// <summary>
        /// Moves the source table's header list, not its rows. Each header's Field has its
        /// "DynamicFields." prefix stripped to form a key, so that MergeHeaders can re-apply the
        /// prefix.
        /// </summary>
        private void MoveElements(string oldTable, string newTable)
        {
            var oldTableHeaders = this.GetHeaders(oldTable);
            var newHeaders = this.GetHeaders(newTable)
                .MergeHeaders(
                    new List<Dictionary<string, BsonDocument>>
                    {
                        oldTableHeaders.ToDictionary(
                            header => header.Field("Field").AsString.Replace("DynamicFields.", ""),
                            header => header
                        )
                    },
                    "DynamicFields"
                )
                .ToList();

            this.SetHeaders(newTable, newHeaders);
        }

        /// <summary>
        /// The first read for a table inserts an empty row for it and returns an empty list. Later
        /// reads return the stored Headers array.
        /// </summary>
        private IEnumerable<BsonDocument> GetHeaders(string table)
        {
            var r = this.Table("Headers")
                .FindOne(Query.EQ("Table", new BsonValue(table)));

            if (r == null)
            {
                this.Table("Headers")
                    .InsertElements(
                        new[]
                        {
                            new
                            {
                                Table = table,
                                Headers = new List<BsonDocument> { }
                            }
                        }
                    );
                return new List<BsonDocument> { };
            }

            return r["Headers"].AsDocuments();
        }

        /// <summary>
        /// Expects the row for the table to exist already, which GetHeaders creates. FindOne would
        /// otherwise yield null.
        /// </summary>
        private void SetHeaders(string table, IEnumerable<BsonDocument> headers)
        {
            var r = this.Table("Headers")
                .FindOne(Query.EQ("Table", new BsonValue(table)));

            var existing = r["Headers"].AsDocuments();

            // Comparing first avoids writing and notifying when the merge or rebuild produced the
            // same list.
            if (!existing.AreEqualTo(headers))
            {
                this.Table("Headers")
                    .Update(r.Update("Headers", new BsonArray(headers)));
                // The notification names the payment table whose headers changed, not the Headers
                // table.
                Context.ChangeFeeds.Feed(table);
            }
        }
    }
}
