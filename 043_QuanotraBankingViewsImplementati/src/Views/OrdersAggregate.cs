/*
 * Keeps three LiteDB order tables (PendingOrders, TransmittedOrders and ArchivedOrders) as a read
 * model built from domain events. Load creates the tables, and OnEvent routes each event by its
 * Type string to private helpers that insert, move, update or delete order documents. An order
 * lives in one table at a time and moves by copying the whole document and deleting the old one,
 * so helpers that do not know its stage look it up with FindOrderTable. Every helper that changes
 * an order's payments recounts its Groups through UpdateOrderPaymentGroups, and handlers signal
 * Context.ChangeFeeds for each table they touched.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Collections.Generic;
using LiteDB;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Views.Implementation.Utils;

namespace Quanotra.Banking.Views.Implementation.Views;

/// <summary>
/// This aggregate manages the <see cref="PendingOrders" /> and <see cref="TransmittedOrders" />
/// and <see cref="ArchivedOrders" /> databases.
/// </summary>
internal class OrdersAggregate : Aggregate
{
    /// <summary>
    /// Stores the shared context in the base class; its ChangeFeeds is what every handler below
    /// signals after writing.
    /// </summary>
    public OrdersAggregate(AggregateContext context)
        : base(context) { }

    #region IAggregate Members

    /// <summary>
    /// The work runs inside Observable.Create, so it runs again, synchronously, on each
    /// subscription. Tables created before a failure stay created, and the exception ends the
    /// sequence through OnError instead of being thrown to the subscriber.
    /// </summary>
    public override IObservable<double> Load()
    {
        return Observable.Create<double>(observer =>
        {
            try
            {
                // The names after the table name are field paths in the order documents. The list
                // grows by stage: TransmittedOrders adds Dates.TransmissionDate, and
                // ArchivedOrders adds Dates.ArchivingDate as well.
                this.TryCreateTable(
                    "PendingOrders",
                    "Identification",
                    "IbanAccountId",
                    "Title_lower",
                    "Text_lower",
                    "Dates.CreationDate",
                    "Dates.LastModificationDate",
                    "FileNames_lower"
                );
                // Progress is reported in thirds, one step per table, and reaches 1.0 just before
                // OnCompleted.
                observer.OnNext(0.33);

                this.TryCreateTable(
                    "TransmittedOrders",
                    "Identification",
                    "IbanAccountId",
                    "Title_lower",
                    "Text_lower",
                    "Dates.CreationDate",
                    "Dates.TransmissionDate",
                    "Dates.LastModificationDate",
                    "FileNames_lower"
                );
                observer.OnNext(0.67);

                this.TryCreateTable(
                    "ArchivedOrders",
                    "Identification",
                    "IbanAccountId",
                    "Title_lower",
                    "Text_lower",
                    "Dates.CreationDate",
                    "Dates.TransmissionDate",
                    "Dates.ArchivingDate",
                    "Dates.LastModificationDate",
                    "FileNames_lower"
                );
                observer.OnNext(1.0);

                observer.OnCompleted();
            }
            catch (Exception e)
            {
                observer.OnError(e);
            }

            // Nothing is left to cancel, because all the work has already run by the time Create
            // returns.
            return Disposable.Empty;
        });
    }

    /// <summary>
    /// Each case casts evt with as to the interface that matches its Type string. A Type not listed
    /// here falls through the switch and changes nothing.
    /// </summary>
    public override void OnEvent(string evtId, IDomainEvent evt)
    {
        switch (evt.Type)
        {
            case "PaymentsAccepted":
                var acceptEvt = evt as IPaymentsAccepted;
                // ChangeOrderPaymentsStatus finds the order's current table itself, so an
                // acceptance applies whether the order is pending, transmitted or archived.
                this.ChangeOrderPaymentsStatus(
                    acceptEvt.OrderId,
                    acceptEvt.PaymentIds,
                    PaymentStatus.Accepted,
                    acceptEvt.FileNames
                );
                break;

            case "PaymentsRejected":
                var rejectEvt = evt as IPaymentsRejected;
                // Rejections carry full payment objects, so they are turned into (PaymentId,
                // CustomIdentification) tuples to fit the helper. Only Item1, the payment id, is
                // used for matching.
                this.ChangeOrderPaymentsStatus(
                    rejectEvt.OrderId,
                    rejectEvt
                        .Payments.Select(payment => new Tuple<string, string>(
                            payment.PaymentId,
                            payment.CustomIdentification
                        ))
                        .ToArray(),
                    PaymentStatus.Rejected,
                    rejectEvt.FileNames
                );
                break;

            case "PaymentsExecuted":
                var executeEvt = evt as IPaymentsExecuted;
                // Execution needs per-payment data (an optional booking date), so it has its own
                // helper instead of ChangeOrderPaymentsStatus.
                this.SetOrderPaymentsAsExecuted(
                    executeEvt.OrderId,
                    executeEvt.Payments,
                    executeEvt.FileNames
                );
                break;

            case "OrderCreated":
                // New orders always start in PendingOrders; InsertOrder signals that feed itself.
                this.InsertOrder((evt as IOrderCreated).Info);
                break;

            case "OrderPaymentsAdded":
                var addedEvt = evt as IOrderPaymentsAdded;
                // MovePaymentsToOrder does not signal any feed, so the handler does it here.
                this.MovePaymentsToOrder(addedEvt.OrderId, addedEvt.PaymentIds);
                Context.ChangeFeeds.Feed("PendingOrders");
                break;

            case "OrderPaymentsRemoved":
                var removedEvt = evt as IOrderPaymentsRemoved;
                // As with added payments, the helper leaves feed signalling to this handler.
                this.MovePaymentsFromOrder(removedEvt.OrderId, removedEvt.PaymentIds);
                Context.ChangeFeeds.Feed("PendingOrders");
                break;

            case "OrderDeleted":
                var deletedEvt = evt as IOrderDeleted;
                // DeleteOrder only looks in PendingOrders, so this event has no effect on a
                // transmitted or archived order.
                this.DeleteOrder(deletedEvt.OrderId);
                break;

            case "OrderAutomaticallyTransmitted":
                var autoEvt = evt as IOrderAutomaticallyTransmitted;
                // The move must come first, because the following update looks for the order in
                // TransmittedOrders. Both feeds fire since one table lost a document and the other
                // gained it.
                this.MoveOrder("PendingOrders", "TransmittedOrders", autoEvt.OrderId);
                this.Table("TransmittedOrders")
                    .UpdateElement(
                        "Identification",
                        autoEvt.OrderId.ToString(),
                        new
                        {
                            TransmissionStatus = TransmissionStatus.AutomaticallyTransmitted,
                            Dates = new
                            {
                                TransmissionDate = autoEvt.Date.Print()
                            }
                        }
                    );
                Context.ChangeFeeds.Feed("PendingOrders");
                Context.ChangeFeeds.Feed("TransmittedOrders");
                break;

            case "OrderManuallyTransmitted":
                var manuEvt = evt as IOrderManuallyTransmitted;
                // Same steps as automatic transmission; only the stored TransmissionStatus value
                // differs.
                this.MoveOrder("PendingOrders", "TransmittedOrders", manuEvt.OrderId);
                this.Table("TransmittedOrders")
                    .UpdateElement(
                        "Identification",
                        manuEvt.OrderId.ToString(),
                        new
                        {
                            TransmissionStatus = TransmissionStatus.ManuallyTransmitted,
                            Dates = new
                            {
                                TransmissionDate = manuEvt.Date.Print()
                            }
                        }
                    );
                Context.ChangeFeeds.Feed("PendingOrders");
                Context.ChangeFeeds.Feed("TransmittedOrders");
                break;

            case "OrderUntransmitted":
                var untransEvt = evt as IOrderUntransmitted;
                // The empty file name list adds nothing, so the order's FileNames keep their
                // current content while its payments are reset.
                this.ChangeOrderPaymentsStatus(
                    untransEvt.OrderId,
                    null,
                    PaymentStatus.Released,
                    new List<string>()
                );
                // The order is still in TransmittedOrders here, so its groups must be recounted
                // there before it moves. The moved document then carries the counts for Released
                // status.
                this.UpdateOrderPaymentGroups("TransmittedOrders", untransEvt.OrderId);
                // After the recount the document goes back to PendingOrders, and the update below
                // has to target that table.
                this.MoveOrder("TransmittedOrders", "PendingOrders", untransEvt.OrderId);
                this.Table("PendingOrders")
                    .UpdateElement(
                        "Identification",
                        untransEvt.OrderId.ToString(),
                        new { TransmissionStatus = TransmissionStatus.Untransmitted, Dates = new { LastModificationDate = untransEvt.Date.Print() } }
                    );
                Context.ChangeFeeds.Feed("PendingOrders");
                Context.ChangeFeeds.Feed("TransmittedOrders");
                break;

            case "OrderArchived":
                var arcEvt = evt as IOrderArchived;
                // MoveOrder does nothing when the order is not in TransmittedOrders. In that case
                // the update below finds no document to change in ArchivedOrders.
                this.MoveOrder("TransmittedOrders", "ArchivedOrders", arcEvt.OrderId);
                // The event date is written twice, as both the last modification date and the
                // archiving date.
                this.Table("ArchivedOrders")
                    .UpdateElement(
                        "Identification",
                        arcEvt.OrderId.ToString(),
                        new
                        {
                            Dates = new
                            {
                                LastModificationDate = arcEvt.Date.Print(),
                                ArchivingDate = arcEvt.Date.Print()
                            }
                        }
                    );
                Context.ChangeFeeds.Feed("TransmittedOrders");
                Context.ChangeFeeds.Feed("ArchivedOrders");
                break;

            case "OrderUnarchived":
                var unarcEvt = evt as IOrderUnarchived;
                // Unarchiving only touches the modification date; the ArchivingDate already in the
                // document is not rewritten here.
                this.MoveOrder("ArchivedOrders", "TransmittedOrders", unarcEvt.OrderId);
                this.Table("TransmittedOrders")
                    .UpdateElement(
                        "Identification",
                        unarcEvt.OrderId.ToString(),
                        new { Dates = new { LastModificationDate = unarcEvt.Date.Print() } }
                    );
                Context.ChangeFeeds.Feed("ArchivedOrders");
                Context.ChangeFeeds.Feed("TransmittedOrders");
                break;

            case "OrderModified":
                var modEvt = evt as IOrderModified;
                // ModifyOrder chooses the target table from Status and IsArchived; it does not
                // move the order between tables.
                this.ModifyOrder(
                    modEvt.OrderId,
                    modEvt.Date,
                    modEvt.Title,
                    modEvt.Description,
                    modEvt.Status,
                    modEvt.IsArchived,
                    modEvt.IbanAccountId,
                    modEvt.IsSalary,
                    modEvt.BatchBooking,
                    modEvt.AdviceMode,
                    modEvt.IsoSpecifications,
                    modEvt.ChargeBearer,
                    modEvt.ExpressExecution
                );
                break;

            case "RawPaymentFileCreated":
                var creaEvt = evt as IRawPaymentFileCreated;
                // Creation and update of the raw file are handled the same way: the latest content
                // overwrites the stored value.
                this.SetOrderPaymentFile(creaEvt.OrderId, creaEvt.Content);
                break;

            case "RawPaymentFileUpdated":
                var updEvt = evt as IRawPaymentFileUpdated;
                this.SetOrderPaymentFile(updEvt.OrderId, updEvt.Content);
                break;
        }
    }

    #endregion

    /// <summary>
    /// Title is lowered without a null check, so it must be non-null; Text may be null and then
    /// gives a null Text_lower. Payments and DynamicHeaders start empty. Groups start with zero
    /// counts and no Totals until the first recount.
    /// </summary>
    private void InsertOrder(IOrderInfo info)
    {
        var table = this.Table("PendingOrders");
        table.InsertElements(
            new
            {
                Identification = info.Identification.ToString(),
                Title = info.Title,
                Title_lower = info.Title.ToLower(),
                Text = info.Text,
                Text_lower = info.Text?.ToLower(),
                Dates = new
                {
                    CreationDate = info.Dates?.CreationDate?.Print(),
                    LastModificationDate = info.Dates?.LastModificationDate?.Print(),
                    TransmissionDate = info.Dates?.TransmissionDate?.Print(),
                    ArchivingDate = info.Dates?.ArchivingDate?.Print()
                },
                IbanAccountId = info.IbanAccountId.ToString(),
                Payments = new List<BsonDocument>(),
                GenerationOptions = info.GenerationOptions,
                TransmissionStatus = info.Status,
                DynamicHeaders = new List<BsonDocument>(),
                FileNames = info.FileNames,
                Groups = new object[]
                {
                    new
                    {
                        // All counts every payment whatever its status. The other names come from
                        // nameof, so they equal the status strings that UpdateOrderPaymentGroups
                        // compares against. There is no Released group, so released payments are
                        // counted only under All.
                        Name = "All",
                        Count = 0,
                    },
                    new
                    {
                        Name = nameof(PaymentStatus.Accepted),
                        Count = 0,
                    },
                    new
                    {
                        Name = nameof(PaymentStatus.Rejected),
                        Count = 0,
                    },
                    new
                    {
                        Name = nameof(PaymentStatus.Executed),
                        Count = 0,
                    },
                }
            }
        );

        Context.ChangeFeeds.Feed("PendingOrders");
    }

    /// <summary>
    /// Inserting before deleting means a failed insert leaves the order in its old table rather
    /// than in none. The whole document moves, including Payments, Groups and FileNames. A missing
    /// order is ignored.
    /// </summary>
    private void MoveOrder(string oldTableName, string newTableName, Guid orderId)
    {
        var document = this.Table(oldTableName)
            .FindOne(Query.EQ("Identification", orderId.ToString()));
        if (document != null)
        {
            this.Table(newTableName).Insert(document);

            this.Table(oldTableName).DeleteElement("Identification", orderId.ToString());
        }
    }

    private void DeleteOrder(Guid orderId)
    {
        this.Table("PendingOrders").DeleteElement("Identification", orderId.ToString());

        Context.ChangeFeeds.Feed("PendingOrders");
    }

    /// <summary>
    /// The payment documents are read from ReleasedPayments using the ids in Item1. Only a slim
    /// copy of each is appended to the order, and their DynamicFields are merged into the order's
    /// existing headers inside the same update.
    /// </summary>
    private void MovePaymentsToOrder(Guid orderId, Tuple<string, string>[] paymentTuples)
    {
        var paymentIds = paymentTuples.Select(tuple => tuple.Item1).ToArray();
        var payments = this.Table("ReleasedPayments")
            .GetElements("Identification", paymentIds);
        this.Table("PendingOrders")
            .UpdateElement(
                "Identification",
                orderId.ToString(),
                doc =>
                {
                    var bsonPayments = doc["Payments"].AsArray;
                    // Each stored copy keeps four fields. Status is copied as ReleasedPayments
                    // holds it at this moment, and that stored value is what the group recount
                    // later compares.
                    bsonPayments.AddRange(
                        payments
                            .Select(payment => new
                            {
                                Identification = payment.Field("Identification"),
                                Status = payment.Field("Status"),
                                Amount = payment.Field("Amount"),
                                Currency = payment.Field("Currency"),
                            })
                            .Select(payment => BsonMapper.Global.ToDocument(payment))
                    );

                    // The new payments' DynamicFields dictionaries are merged into the headers
                    // already stored on the order, under the DynamicFields key.
                    var headers = doc["DynamicHeaders"].AsDocuments()
                        .MergeHeaders(
                            payments
                                .Select(message => message.Field("DynamicFields").AsDictionary())
                                .ToList(),
                            "DynamicFields"
                        )
                        .ToList();

                    return doc.Update("Payments", bsonPayments)
                        .Update("DynamicHeaders", new BsonArray(headers));
                }
            );

        // The recount runs as a second update, after the payments have been written, so it sees
        // the enlarged Payments array.
        this.UpdateOrderPaymentGroups("PendingOrders", orderId);
    }

    private void MovePaymentsFromOrder(Guid orderId, Tuple<string, string>[] paymentTuples)
    {
        var paymentIds = paymentTuples.Select(tuple => tuple.Item1).ToArray();
        // The payments left in the order are read from ReleasedPayments, where the removed ones
        // no longer carry its OrderId.
        var payments = this.Table("ReleasedPayments")
            .Find(Query.EQ("OrderId", orderId.ToString())).ToList();
        this.Table("PendingOrders")
            .UpdateElement(
                "Identification",
                orderId.ToString(),
                doc =>
                {
                    var bsonPayments = doc["Payments"].AsArray;
                    // ToList collects the matching entries first, so the array is not changed
                    // while it is being enumerated.
                    foreach (var bsonPayment in bsonPayments
                        .Where(payment => paymentIds
                            .Contains(payment.AsDocument["Identification"].AsString))
                        .ToList())
                    {
                        bsonPayments.Remove(bsonPayment);
                    }

                    // Headers are rebuilt from an empty list and the remaining payments read
                    // above, replacing the stored headers rather than merging with them.
                    var headers = new List<BsonDocument>()
                        .MergeHeaders(
                            payments
                                .Select(message => message.AsDocument.Field("DynamicFields").AsDictionary())
                                .ToList(),
                            "DynamicFields"
                        )
                        .ToList();

                    return doc.Update("Payments", bsonPayments)
                        .Update("DynamicHeaders", new BsonArray(headers));
                }
            );

        this.UpdateOrderPaymentGroups("PendingOrders", orderId);
    }

    private void ChangeOrderPaymentsStatus(
        Guid orderId,
        Tuple<string, string>[] paymentTuples,
        PaymentStatus status,
        IEnumerable<string> fileNames)
    {
        // FindOrderTable returns only a stage prefix; for example, an order found in
        // ArchivedOrders gives "Archived" + "Orders" = "ArchivedOrders".
        var orderTable = this.FindOrderTable(orderId) + "Orders";
        // The null-conditional operator keeps a null tuple array as a null id list instead of
        // throwing.
        var paymentIds = paymentTuples?.Select(tuple => tuple.Item1).ToArray();
        this.Table(orderTable)
            .UpdateElement(
                "Identification",
                orderId.ToString(),
                doc =>
                {
                    var bsonPayments = doc["Payments"].AsArray;
                    // Stored names come first, then the event's names, and Distinct keeps the
                    // first occurrence of each. For example, stored [a.xml] plus new [b.xml,
                    // a.xml] gives [a.xml, b.xml]. A missing array or a null list counts as empty.
                    var orderFileNames = (doc["FileNames"]?.AsArray ?? new BsonArray())
                        .Select(fileName => fileName.AsString)
                        .Concat(fileNames ?? new List<string>())
                        .Distinct()
                        .ToList();

                    return doc.Update(
                        "Payments",
                        new BsonArray(
                            bsonPayments
                                .Select(
                                    payment =>
                                    {
                                        // A null id list means every payment of the order takes
                                        // the new status. OrderUntransmitted relies on this to put
                                        // all payments back to Released.
                                        if (paymentIds != null &&
                                            !paymentIds.Contains(payment.AsDocument["Identification"].AsString))
                                        {
                                            return payment;
                                        }

                                        // Only Status is replaced; the payment's other fields stay
                                        // as they were.
                                        return payment.AsDocument.Update(new
                                        {
                                            Status = status
                                        });
                                    }
                                )
                                .ToList()
                        )
                    )
                    .Update(
                        "FileNames",
                        new BsonArray(orderFileNames.Select(fileName => new BsonValue(fileName)))
                    );
                }
            );

        // The groups are recounted in the same table where the statuses changed, before the feed
        // is signalled.
        this.UpdateOrderPaymentGroups(orderTable, orderId);
        Context.ChangeFeeds.Feed(orderTable);
    }

    /// <summary>
    /// Works like ChangeOrderPaymentsStatus but always sets Executed, and it may also record a
    /// per-payment booking date. Here the id list comes from paymentInfos and is never null.
    /// </summary>
    private void SetOrderPaymentsAsExecuted(
        Guid orderId,
        IPaymentExecutionInfo[] paymentInfos,
        IEnumerable<string> fileNames)
    {
        var orderTable = this.FindOrderTable(orderId) + "Orders";
        var paymentIds = paymentInfos.Select(info => info.PaymentId).ToArray();
        this.Table(orderTable)
            .UpdateElement(
                "Identification",
                orderId.ToString(),
                doc =>
                {
                    var bsonPayments = doc["Payments"].AsArray;
                    var orderFileNames = (doc["FileNames"]?.AsArray ?? new BsonArray())
                        .Select(fileName => fileName.AsString)
                        .Concat(fileNames ?? new List<string>())
                        .Distinct()
                        .ToList();

                    return doc.Update(
                        "Payments",
                        new BsonArray(
                            bsonPayments
                                .Select(
                                    payment =>
                                    {
                                        var identification = payment.AsDocument["Identification"].AsString;
                                        if (!paymentIds.Contains(identification))
                                        {
                                            return payment;
                                        }

                                        // Single requires exactly one info for each payment id.
                                        // Two infos with the same PaymentId make it throw, and the
                                        // update fails.
                                        var info = paymentInfos.Single(i => i.PaymentId == identification);
                                        // The booking date is written, as printed text, only when
                                        // the execution info has one.
                                        if (info.BookingDate.HasValue)
                                        {
                                            return payment.AsDocument.Update(new
                                            {
                                                Status = PaymentStatus.Executed,
                                                BookingDate = info.BookingDate.Value.Print()
                                            });
                                        }
                                        else
                                        {
                                            return payment.AsDocument.Update(new
                                            {
                                                Status = PaymentStatus.Executed
                                            });
                                        }
                                    }
                                )
                                .ToList()
                        )
                    )
                    .Update(
                        "FileNames",
                        new BsonArray(orderFileNames.Select(fileName => new BsonValue(fileName)))
                    );
                }
            );

        this.UpdateOrderPaymentGroups(orderTable, orderId);
        Context.ChangeFeeds.Feed(orderTable);
    }

    /// <summary>
    /// Rebuilds each group in place. It keeps the group's Name and sets Count and Totals from the
    /// order's current Payments. Example: payments Accepted 10 EUR, Accepted 5 USD and Rejected 3
    /// EUR give All 3 (EUR 13, USD 5), Accepted 2 (EUR 10, USD 5), Rejected 1 (EUR 3) and Executed
    /// 0 with empty Totals.
    /// </summary>
    private void UpdateOrderPaymentGroups(string tableName, Guid orderId)
    {
        this.Table(tableName)
            .UpdateElement(
                "Identification",
                orderId.ToString(),
                doc =>
                {
                    var bsonGroups = doc["Groups"].AsArray;
                    var bsonPayments = doc["Payments"].AsArray;
                    return doc.Update(
                        "Groups",
                        new BsonArray(bsonGroups.Select(group =>
                        {
                            // A payment belongs to the All group unconditionally, and to any other
                            // group only when its Status string equals that group's Name.
                            var payments = bsonPayments
                                .Select(payment => payment.AsDocument)
                                .Where(payment => group.AsDocument["Name"].AsString == "All" ||
                                                  payment["Status"].AsString == group.AsDocument["Name"].AsString)
                                .ToList();
                            // Totals are kept per currency; amounts in different currencies are
                            // never added together.
                            var currencies = payments
                                .GroupBy(payment => payment["Currency"].AsString)
                                .ToList();
                            // A payment with no Amount field gives null, and Sum skips nulls. A
                            // currency whose payments all lack an amount therefore totals 0.
                            return group.AsDocument.Update(new
                            {
                                Count = payments.Count(),
                                Totals = currencies
                                    .Select(i => new
                                    {
                                        Currency = i.Key,
                                        Amount = i
                                            .Select(
                                                payment => payment.ContainsKey("Amount") ? (double?)payment["Amount"].AsDouble : null
                                            )
                                            .Sum()
                                    })
                                    .ToList(),
                            });
                        }).ToList())
                    );
                }
            );
    }

    /// <summary>
    /// The bytes are stored as a Base64 string, and only in PendingOrders; an order in the other
    /// tables is not changed.
    /// </summary>
    private void SetOrderPaymentFile(Guid orderId, byte[] content)
    {
        this.Table("PendingOrders")
            .UpdateElement(
                "Identification",
                orderId.ToString(),
                new
                {
                    RawFileContent = content.ToBase64()
                }
            );

        Context.ChangeFeeds.Feed("PendingOrders");
    }

    private void ModifyOrder(
        Guid orderId,
        DateTime date,
        string title,
        string description,
        TransmissionStatus? status,
        bool? isArchived,
        Guid ibanAccountId,
        bool? isSalary,
        bool? batchBooking,
        AdviceMode? adviceMode,
        IsoSpecifications? isoSpecifications,
        string chargeBearer,
        bool? expressExecution)
    {
        // Neither Status nor IsArchived is written below; they only choose which table receives
        // the update.
        var tableName = "PendingOrders";
        // Only when both are null is the table looked up. For example, status null with isArchived
        // true falls through to the last branch and targets ArchivedOrders.
        if (status == null && isArchived == null)
        {
            tableName = this.FindOrderTable(orderId) + "Orders";
        }
        else if (status == TransmissionStatus.Untransmitted)
        {
            tableName = "PendingOrders";
        }
        else
        {
            // A non-pending or missing status goes to ArchivedOrders when isArchived is true, and to
            // TransmittedOrders otherwise.
            tableName = isArchived.ToValue() ? "ArchivedOrders" : "TransmittedOrders";
        }

        this.Table(tableName)
            .UpdateElement(
                "Identification",
                orderId.ToString(),
                new
                {
                    Title = title,
                    Title_lower = title.ToLower(),
                    Text = description,
                    Text_lower = description?.ToLower(),
                    IbanAccountId = ibanAccountId.ToString(),
                    Dates = new
                    {
                        LastModificationDate = date.Print(),
                    },
                    GenerationOptions = new
                    {
                        IsSalary = isSalary,
                        BatchBooking = batchBooking,
                        AdviceMode = adviceMode,
                        IsoSpecifications = isoSpecifications,
                        ChargeBearer = chargeBearer,
                        ExpressExecution = expressExecution,
                    }
                }
            );

        Context.ChangeFeeds.Feed(tableName);
    }

    /// <summary>
    /// TransmittedOrders is checked first, then ArchivedOrders. PendingOrders is never queried, so
    /// an order found in neither table, even an unknown one, is reported as "Pending".
    /// </summary>
    private string FindOrderTable(Guid orderId)
    {
        var transmitted = this.Table("TransmittedOrders")
            .Exists(Query.EQ("Identification", orderId.ToString()));
        if (transmitted)
        {
            return "Transmitted";
        }

        var archived = this.Table("ArchivedOrders")
            .Exists(Query.EQ("Identification", orderId.ToString()));
        if (archived)
        {
            return "Archived";
        }

        return "Pending";
    }
}
