/*
 * Keeps a LiteDB read model of payments up to date by applying domain events. Payments are split
 * across four tables: PendingPayments, ReleasedPayments, TransmittedPayments and ArchivedPayments.
 * Load creates these tables with their indexes and reports progress. OnEvent sends each known
 * event type to an update on one or more of the tables, then pushes the changed table names to the
 * change feeds. Payments move between tables by copying their documents and deleting the
 * originals, which happens when they join or leave an order and when the order is transmitted,
 * untransmitted, archived or unarchived. Title and debtor data are copied from the IbanAccounts
 * table at the time of each update.
 */
using Quanotra.Banking.EventStore;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Views.Implementation.Utils;
using static Quanotra.Banking.Views.Implementation.Utils.ModelExtensions;
using static Quanotra.Banking.Views.Implementation.Utils.DynamicFieldsExtensions;
using static System.Reactive.Disposables.Disposable;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.Views.Implementation.Views
{
    internal class PaymentsAggregate : Aggregate
    {
        /// <summary>
        /// Index fields for PendingPayments. Identification serves as the key, so Load strips it
        /// from the secondary index list. The whole array is also handed to Integrate along with
        /// each payment's dynamic fields. Creditor.Name_lower is filled by InsertPayments with the
        /// lower-cased creditor name.
        /// </summary>
        private static string[] PendingPaymentsIndexes = new[]
        {
            "Identification",
            "CustomIdentification",
            "Currency",
            "Amount",
            "RequestedExecutionDate",
            "IbanAccountId",
            "Creditor.Name_lower"
        };
        /// <summary>
        /// Shared by the three order tables (Released, Transmitted, Archived). Compared with
        /// PendingPaymentsIndexes, it adds OrderId, which FindOrderTable and GetOrderPaymentIds
        /// query, and Status, which the accept, reject and execute handlers set.
        /// </summary>
        private static string[] OrdersPaymentsIndexes = new[]
        {
            "Identification",
            "CustomIdentification",
            "OrderId",
            "Status",
            "Currency",
            "Amount",
            "RequestedExecutionDate",
            "IbanAccountId",
            "Creditor.Name_lower"
        };

        public PaymentsAggregate(AggregateContext context) : base(context)
        {
        }

        /// <summary>
        /// The work runs synchronously inside the subscribe callback. Progress is 0.25, 0.5, 0.75
        /// and 1, one step after each table. An exception skips the remaining tables and goes to
        /// OnError, so OnCompleted is reached only when all four tables succeed. The returned
        /// disposable is Empty, so unsubscribing cannot stop the work.
        /// </summary>
        public override IObservable<double> Load()
        {
            return Observable.Create<double>(observer =>
            {
                try
                {
                    // The key column is passed separately. Except removes it (and any duplicate
                    // names) from the index list.
                    this.TryCreateTable("PendingPayments",
                        "Identification",
                        PendingPaymentsIndexes.Except(new List<string> { "Identification" }).ToArray());
                    observer.OnNext(0.25);

                    this.TryCreateTable("ReleasedPayments",
                        "Identification",
                        OrdersPaymentsIndexes.Except(new List<string> { "Identification" }).ToArray());
                    observer.OnNext(0.50);

                    this.TryCreateTable("TransmittedPayments",
                        "Identification",
                        OrdersPaymentsIndexes.Except(new List<string> { "Identification" }).ToArray());
                    observer.OnNext(0.75);

                    this.TryCreateTable("ArchivedPayments",
                        "Identification",
                        OrdersPaymentsIndexes.Except(new List<string> { "Identification" }).ToArray());
                    observer.OnNext(1);

                    observer.OnCompleted();
                }
                catch (Exception e)
                {
                    observer.OnError(e);
                }

                return Empty;
            });
        }

        /// <summary>
        /// Dispatches on the event's Type string, and types not listed here are ignored. Each case
        /// reads the event through the interface that matches its Type, using an `as` cast.
        /// </summary>
        public override void OnEvent(string evtId, IDomainEvent evt)
        {
            switch (evt.Type)
            {
                case "PaymentsCreated":
                    InsertPayments((evt as IPaymentsCreated).Payments);
                    break;
                case "PaymentModified":
                    var pmEvt = evt as IPaymentModified;

                    ModifyPayment(pmEvt);

                    break;
                case "PaymentValidated":
                    var pvEvt = evt as IPaymentValidated;

                    // A payment that belongs to an order is patched in whichever order table
                    // currently holds it. A payment without an order is patched in
                    // PendingPayments.
                    if (pvEvt.OrderId != null)
                    {
                        ChangeOrderPaymentValidation(pvEvt.OrderId!.Value, pvEvt.PaymentId, pvEvt.Validation);
                    }
                    else
                    {
                        this.Table("PendingPayments")
                        .UpdateElement("Identification", pvEvt.PaymentId, doc =>
                        doc.AsDocument.Update(new
                        {
                            Validation = pvEvt.Validation
                        }));

                        Context.ChangeFeeds.Feed("PendingPayments");
                    }

                    break;
                // Only Item1 of each id tuple, the payment id, is used. The new date is stored in
                // its printed string form, the same form InsertPayments writes.
                case "PaymentsExecutionDateChanged":
                    this.Table("PendingPayments")
                    .UpdateElements("Identification",
                        (evt as IPaymentsExecutionDateChanged).PaymentIds.Select(tuple => tuple.Item1).ToArray(),
                        new
                        {
                            RequestedExecutionDate = (evt as IPaymentsExecutionDateChanged).RequestedExecutionDate.Print()
                        });

                    Context.ChangeFeeds.Feed("PendingPayments");

                    break;
                case "PaymentsIbanAccountChanged":
                    // The account is looked up once for all listed payments, and its Title is
                    // copied to each of them. This case sets Title and AccountingAccount but not
                    // Debtor.
                    var piaEvt = evt as IPaymentsIbanAccountChanged;
                    var ibanAccount = this.Table("IbanAccounts")
                        .FindOne(Query.EQ("Identification", piaEvt.IbanAccountId.ToString()));

                    this.Table("PendingPayments")
                    .UpdateElements("Identification",
                        piaEvt.PaymentIds.Select(tuple => tuple.Item1).ToArray(),
                        new
                        {
                            IbanAccountId = piaEvt.IbanAccountId.ToString(),
                            Title = ibanAccount["Title"].AsString,
                            AccountingAccount = piaEvt.AccountingAccount
                        });

                    Context.ChangeFeeds.Feed("PendingPayments");

                    break;
                // Pending payments are deleted outright rather than moved. The database is then
                // shrunk after the feed is notified.
                case "PaymentsDeleted":
                    this.Table("PendingPayments")
                    .DeleteElements("Identification",
                        (evt as IPaymentsDeleted).PaymentIds.Select(tuple => tuple.Item1).ToArray());

                    Context.ChangeFeeds.Feed("PendingPayments");

                    Context.Database.TryShrink();

                    break;
                case "PaymentsAccepted":
                    ChangeOrderPaymentsStatus((evt as IPaymentsAccepted).OrderId,
                        (evt as IPaymentsAccepted).PaymentIds,
                        PaymentStatus.Accepted);
                    break;
                case "PaymentsRejected":
                    // Rejected payments are turned into (PaymentId, CustomIdentification) tuples
                    // so they can share ChangeOrderPaymentsStatus, which reads only Item1.
                    ChangeOrderPaymentsStatus((evt as IPaymentsRejected).OrderId,
                        (evt as IPaymentsRejected).Payments
                            .Select(payment => new Tuple<string, string>(payment.PaymentId, payment.CustomIdentification))
                            .ToArray(),
                        PaymentStatus.Rejected);
                    break;
                case "PaymentsExecuted":
                    SetOrderPaymentsAdExecuted((evt as IPaymentsExecuted).OrderId,
                        (evt as IPaymentsExecuted).Payments);
                    break;
                // Adding payments to an order takes them out of PendingPayments and puts them into
                // ReleasedPayments. Removing them reverses this.
                case "OrderPaymentsAdded":
                    MovePaymentsToOrder((evt as IOrderPaymentsAdded).OrderId,
                        (evt as IOrderPaymentsAdded).PaymentIds.Select(tuple => tuple.Item1).ToArray());
                    break;
                case "OrderPaymentsRemoved":
                    MovePaymentsFromOrder((evt as IOrderPaymentsRemoved).OrderId,
                        (evt as IOrderPaymentsRemoved).PaymentIds.Select(tuple => tuple.Item1).ToArray());
                    break;
                case "OrderDeleted":
                    // Deleting an order returns its released payments to PendingPayments with
                    // OrderId cleared.
                    DeleteOrder((evt as IOrderDeleted).OrderId);
                    break;
                case "OrderAutomaticallyTransmitted":
                    // Automatic and manual transmission are handled the same way: the order's
                    // payments move from Released to Transmitted, and both tables are fed.
                    MoveOrderPayments("ReleasedPayments", "TransmittedPayments", (evt as IOrderAutomaticallyTransmitted).OrderId);
                    Context.ChangeFeeds.Feed("ReleasedPayments");
                    Context.ChangeFeeds.Feed("TransmittedPayments");
                    break;
                case "OrderManuallyTransmitted":
                    MoveOrderPayments("ReleasedPayments", "TransmittedPayments", (evt as IOrderManuallyTransmitted).OrderId);
                    Context.ChangeFeeds.Feed("ReleasedPayments");
                    Context.ChangeFeeds.Feed("TransmittedPayments");
                    break;
                case "OrderUntransmitted":
                    MoveOrderPayments("TransmittedPayments", "ReleasedPayments", (evt as IOrderUntransmitted).OrderId);
                    // This must run after the move, because the query targets ReleasedPayments,
                    // where the documents have only just arrived. It resets their Status to
                    // Released.
                    this.Table("ReleasedPayments").UpdateElements(Query.EQ("OrderId", (evt as IOrderUntransmitted).OrderId.ToString()), new { Status = PaymentStatus.Released });
                    // The Untransmitted status sends this call down the refresh path. With no account
                    // given, the debtor is taken from the first released payment of the order.
                    SetOrderPaymentsDebtor((evt as IOrderUntransmitted).OrderId, TransmissionStatus.Untransmitted, false, null);
                    Context.ChangeFeeds.Feed("ReleasedPayments");
                    Context.ChangeFeeds.Feed("TransmittedPayments");
                    break;
                case "OrderArchived":
                    // Archiving and unarchiving move the order's payments between
                    // TransmittedPayments and ArchivedPayments only.
                    MoveOrderPayments("TransmittedPayments", "ArchivedPayments", (evt as IOrderArchived).OrderId);
                    Context.ChangeFeeds.Feed("TransmittedPayments");
                    Context.ChangeFeeds.Feed("ArchivedPayments");
                    break;
                case "OrderUnarchived":
                    MoveOrderPayments("ArchivedPayments", "TransmittedPayments", (evt as IOrderUnarchived).OrderId);
                    Context.ChangeFeeds.Feed("ArchivedPayments");
                    Context.ChangeFeeds.Feed("TransmittedPayments");
                    break;
                case "OrderModified":
                    // SetOrderPaymentsDebtor filters on the order's status and archive flag
                    // itself, so many OrderModified events change nothing.
                    var oRmEvt = evt as IOrderModified;

                    SetOrderPaymentsDebtor(oRmEvt.OrderId,
                                            oRmEvt.Status,
                                            oRmEvt.IsArchived,
                                            oRmEvt.IbanAccountId);
                    break;
                case "IbanAccountModified":
                    // Pushes the account's new title and party onto the payments that reference
                    // the account.
                    var iaMEvt = evt as IIbanAccountModified;

                    SetPaymentsIbanInfo(iaMEvt.AccountId,
                        iaMEvt.Title,
                        iaMEvt.Party);
                    break;
            }
        }

        /// <summary>
        /// For each payment, the IbanAccounts row is looked up to copy Title and the Party document
        /// (stored as Debtor). Nullable values are printed or left null. Amount is stored as a
        /// nullable double. Creditor.Name_lower holds the lower-cased name; for example, "ACME Ltd"
        /// becomes "acme ltd". All documents are inserted in one call, and the feed is notified
        /// once.
        /// </summary>
        private void InsertPayments(IAtomicPayment[] payments)
        {
            this.Table("PendingPayments")
            .InsertElements(
                payments.Select(payment =>
                {
                    var ibanAccount = this.Table("IbanAccounts")
                    .FindOne(Query.EQ("Identification", payment.IbanAccountId.ToString()));

                    return new
                    {
                        Identification = payment.Identification,
                        CustomIdentification = payment.CustomIdentification,
                        Type = payment.Type,
                        Status = payment.Status,
                        IsSalary = payment.IsSalary,
                        IbanAccountId = payment.IbanAccountId.ToString(),
                        Title = ibanAccount["Title"].AsString,
                        Debtor = ibanAccount["Party"],
                        RequestedExecutionDate = payment.RequestedExecutionDate?.Print(),
                        Amount = (double?)payment.Amount,
                        Currency = payment.Currency,
                        Creditor = new
                        {
                            Name = payment.Creditor?.Name,
                            Name_lower = payment.Creditor?.Name?.ToLower(),
                            Address = payment.Creditor?.Address?.Print(),
                            Account = payment.Creditor?.Account?.Print(),
                            FinancialInstitution = payment.Creditor?.FinancialInstitution?.Print()
                        },
                        ChargeBearer = payment.ChargeBearer,
                        RemittanceInformation = new
                        {
                            Communication = payment.RemittanceInformation?.Communication,
                            CreditorReference = payment.RemittanceInformation?.CreditorReference,
                            ReferenceNumber = payment.RemittanceInformation?.ReferenceNumber,
                        },
                        AccountingAccount = payment.AccountingAccount,
                        CustomAccountingAccount = payment.CustomAccountingAccount,
                        DynamicFields = payment.DynamicFields.Integrate(this.Table("PendingPayments"),
                                                                        "DynamicFields",
                                                                        PendingPaymentsIndexes),
                        Validation = payment.Validation?.Print(),
                    };
                })
                .ToArray()
            );

            Context.ChangeFeeds.Feed("PendingPayments");
        }

        /// <summary>
        /// Documents are read and inserted into the new table before being deleted from the old
        /// one. Reversing this order would lose the payments. The table is not fed here; every
        /// caller feeds both tables itself.
        /// </summary>
        private void MovePayments(string oldTableName, string newTableName, string[] paymentIds)
        {
            var payments = this.Table(oldTableName)
            .GetElements("Identification", paymentIds)
            .ToArray();

            this.Table(newTableName)
            .InsertElements(payments);

            this.Table(oldTableName)
            .DeleteElements("Identification", paymentIds);

            Context.Database.TryShrink();
        }

        /// <summary>
        /// Payment ids are collected from the old table by OrderId, so only the payments currently
        /// in that table move.
        /// </summary>
        private void MoveOrderPayments(string oldTableName, string newTableName, Guid orderId)
        {
            var paymentIds = GetOrderPaymentIds(oldTableName, orderId);

            MovePayments(oldTableName, newTableName, paymentIds);
        }

        /// <summary>
        /// Only ReleasedPayments is searched, so payments of the order that sit in
        /// TransmittedPayments or ArchivedPayments are left where they are.
        /// </summary>
        private void DeleteOrder(Guid orderId)
        {
            var paymentIds = GetOrderPaymentIds("ReleasedPayments", orderId);

            MovePaymentsFromOrder(orderId, paymentIds);
        }

        /// <summary>
        /// OrderId is written while the payments are still in PendingPayments, so the documents
        /// that MovePayments copies already carry the order link.
        /// </summary>
        private void MovePaymentsToOrder(Guid orderId, string[] paymentIds)
        {
            this.Table("PendingPayments")
            .UpdateElements("Identification", paymentIds,
                            new
                            {
                                OrderId = orderId.ToString()
                            });

            MovePayments("PendingPayments", "ReleasedPayments", paymentIds);

            Context.ChangeFeeds.Feed("PendingPayments");
            Context.ChangeFeeds.Feed("ReleasedPayments");
        }

        /// <summary>
        /// OrderId is cleared to an empty string before the documents are copied back to
        /// PendingPayments.
        /// </summary>
        private void MovePaymentsFromOrder(Guid orderId, string[] paymentIds)
        {
            this.Table("ReleasedPayments")
            .UpdateElements("Identification", paymentIds,
                            new
                            {
                                OrderId = ""
                            });

            MovePayments("ReleasedPayments", "PendingPayments", paymentIds);

            Context.ChangeFeeds.Feed("PendingPayments");
            Context.ChangeFeeds.Feed("ReleasedPayments");
        }

        /// <summary>
        /// Status is written into whichever table FindOrderTable picks. For example, "Transmitted"
        /// plus "Payments" gives TransmittedPayments. Only that table is fed.
        /// </summary>
        private void ChangeOrderPaymentsStatus(Guid orderId, Tuple<string, string>[] paymentTuples, PaymentStatus status)
        {
            var paymentIds = paymentTuples.Select(tuple => tuple.Item1).ToArray();
            var orderTableName = FindOrderTable(orderId) + "Payments";

            this.Table(orderTableName)
            .UpdateElements("Identification", paymentIds,
                            new
                            {
                                Status = status
                            });

            Context.ChangeFeeds.Feed(orderTableName);
        }

        /// <summary>
        /// Each matched document looks up its execution info with Single, so the event must contain
        /// exactly one entry per payment id. Status is always set to Executed. BookingDate is
        /// written, in printed form, only when the info has one.
        /// </summary>
        private void SetOrderPaymentsAdExecuted(Guid orderId, IPaymentExecutionInfo[] payments)
        {
            var paymentIds = payments.Select(info => info.PaymentId).ToArray();
            var orderTableName = FindOrderTable(orderId) + "Payments";

            this.Table(orderTableName)
            .UpdateElements("Identification", paymentIds,
            doc =>
            {
                var identification = doc["Identification"].AsString;
                var info = payments.Single(i => i.PaymentId == identification);

                if (info.BookingDate != null)
                {
                    return doc.Update(new
                    {
                        Status = PaymentStatus.Executed,
                        BookingDate = info.BookingDate.Value.Print()
                    });
                }
                else
                {
                    return doc.Update(new
                    {
                        Status = PaymentStatus.Executed
                    });
                }
            });

            Context.ChangeFeeds.Feed(orderTableName);
        }

        /// <summary>
        /// The validation report is stored as given, whereas InsertPayments stores the printed form
        /// of the validation.
        /// </summary>
        private void ChangeOrderPaymentValidation(Guid orderId, string paymentId, IValidationReport validation)
        {
            var orderTableName = FindOrderTable(orderId) + "Payments";

            this.Table(orderTableName)
            .UpdateElement("Identification", paymentId,
                            new
                            {
                                Validation = validation
                            });

            Context.ChangeFeeds.Feed(orderTableName);
        }

        /// <summary>
        /// Updates Debtor on every ReleasedPayments document of the order. When ibanAccountId is
        /// given, its account's Party is used. Otherwise the account of the first released payment
        /// is used, which requires at least one released payment. For example, OrderModified with
        /// no status, no archive flag and the order in Released proceeds, while a status of
        /// Transmitted returns at once.
        /// </summary>
        private void SetOrderPaymentsDebtor(Guid orderId,
                                            TransmissionStatus? status,
                                            bool? isArchived,
                                            Guid? ibanAccountId = null)
        {
            var orderStatus = FindOrderTable(orderId);
            // Proceeds in only two cases. Either neither a status nor an archive flag is given and
            // the order's payments are still in ReleasedPayments, or the status is explicitly
            // Untransmitted. Any other combination leaves the debtors as they are.
            if (!((!status.HasValue && !isArchived.HasValue && orderStatus == "Released") ||
                    (status.HasValue && status.Value == TransmissionStatus.Untransmitted)))
            {
                return;
            }

            var payments = this.Table("ReleasedPayments")
            .Find(Query.EQ("OrderId", orderId.ToString()))
            .ToArray();

            // The null-forgiving `!` only silences the nullable warning; the null test before it
            // decides which branch runs.
            var debtorAccountId = ibanAccountId != null ? ibanAccountId!.Value.ToString()
                : payments.First()["IbanAccountId"].AsString;
            var debtor = this.Table("IbanAccounts")
                .FindOne(Query.EQ("Identification", debtorAccountId))
                .AsDocument["Party"]
                .AsDocument;

            // Each document gets its Debtor replaced with the same Party document, and all
            // documents are written back in one Update call.
            this.Table("ReleasedPayments")
            .Update(payments.Select(payment => payment.Update("Debtor", debtor)));

            Context.ChangeFeeds.Feed("ReleasedPayments");
        }

        /// <summary>
        /// Only PendingPayments and ReleasedPayments are matched by IbanAccountId. Payments in
        /// TransmittedPayments and ArchivedPayments keep the title and debtor they already had.
        /// </summary>
        private void SetPaymentsIbanInfo(Guid ibanAccountId,
            string title,
            IParty debtor)
        {
            this.Table("PendingPayments")
            .UpdateElements(Query.EQ("IbanAccountId", ibanAccountId.ToString()),
            new
            {
                Title = title,
                Debtor = debtor,
            });

            this.Table("ReleasedPayments")
            .UpdateElements(Query.EQ("IbanAccountId", ibanAccountId.ToString()),
            new
            {
                Title = title,
                Debtor = debtor,
            });

            Context.ChangeFeeds.Feed("PendingPayments");
            Context.ChangeFeeds.Feed("ReleasedPayments");
        }

        /// <summary>
        /// Probes TransmittedPayments first, then ArchivedPayments. An order found in neither,
        /// including one with no payments anywhere, gives "Released", so callers then work on
        /// ReleasedPayments.
        /// </summary>
        private string FindOrderTable(Guid orderId)
        {
            if (this.Table("TransmittedPayments")
            .Exists(Query.EQ("OrderId", orderId.ToString())))
            {
                return "Transmitted";
            }
            else if (this.Table("ArchivedPayments")
            .Exists(Query.EQ("OrderId", orderId.ToString())))
            {
                return "Archived";
            }

            return "Released";
        }

        /// <summary>
        /// Returns the Identification of every document in the named table whose OrderId equals the
        /// order's GUID string. If there are none, the array is empty.
        /// </summary>
        private string[] GetOrderPaymentIds(string tableName, Guid orderId)
        {
            return this.Table(tableName)
                .Find(Query.EQ("OrderId", orderId.ToString()))
                .Select(payment => payment.Field("Identification").AsString)
                .ToArray();
        }

        /// <summary>
        /// The account named by the event must exist in IbanAccounts, because its Title and Party
        /// are copied onto the payment. The two branches differ only in whether DynamicFields is
        /// part of the update: it is included only when the event carries Fields. Debtor is set by
        /// a second Update call, using the account's Party document.
        /// </summary>
        private void ModifyPayment(IPaymentModified pmEvt)
        {
            var ibanAccount = this.Table("IbanAccounts")
                .FindOne(Query.EQ("Identification", pmEvt.IbanAccountId.ToString()));

            if (pmEvt.Fields != null)
            {
                this.Table("PendingPayments")
                    .UpdateElement("Identification", pmEvt.PaymentId,
                    doc =>
                        doc.AsDocument
                        .Update(new
                        {
                            IbanAccountId = pmEvt.IbanAccountId.ToString(),
                            Title = ibanAccount["Title"].AsString,
                            Amount = (double?)pmEvt.Amount,
                            RequestedExecutionDate = pmEvt.RequestedExecutionDate.Print(),
                            RemittanceInformation = new
                            {
                                Communication = pmEvt.Communication
                            },
                            AccountingAccount = pmEvt.AccountingAccount,
                            CustomAccountingAccount = pmEvt.CustomAccountingAccount,
                            DynamicFields = pmEvt.Fields.Integrate(
                                                this.Table("PendingPayments"),
                                                "DynamicFields",
                                                PendingPaymentsIndexes
                                            )
                        })
                        .Update("Debtor", ibanAccount["Party"])
                    );
            }
            else
            {
                this.Table("PendingPayments")
                    .UpdateElement("Identification", pmEvt.PaymentId,
                    doc =>
                        doc.AsDocument
                        .Update(new
                        {
                            IbanAccountId = pmEvt.IbanAccountId.ToString(),
                            Title = ibanAccount["Title"].AsString,
                            Amount = (double?)pmEvt.Amount,
                            RequestedExecutionDate = pmEvt.RequestedExecutionDate.Print(),
                            RemittanceInformation = new
                            {
                                Communication = pmEvt.Communication
                            },
                            AccountingAccount = pmEvt.AccountingAccount,
                            CustomAccountingAccount = pmEvt.CustomAccountingAccount
                        })
                        .Update("Debtor", ibanAccount["Party"])
                    );
            }

            // Only PendingPayments is fed, because this handler changes nothing else.
            Context.ChangeFeeds.Feed("PendingPayments");
        }
    }
}
