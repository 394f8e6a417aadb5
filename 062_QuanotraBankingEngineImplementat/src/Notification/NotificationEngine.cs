/*
 * Keeps a store of notification records in step with banking domain events covering payments,
 * orders, BVRs and statement reconciliation. OnEvent maps each event type to a top-level flag,
 * stored with the plain namespace such as "Orders-Pending", plus per-element records stored as
 * "Elements-{namespace}-{id}". Inserting a flag is idempotent, while inserting elements first
 * clears every record under "Elements-{namespace}", so the new ids replace the earlier set. The
 * two public methods write nothing themselves; they only emit events, and OnEvent's
 * ElementsNotificationsAdded and NotificationsDeleted cases perform the matching writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Engine.Implementation.Utils;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Statement;
using LiteDB;
#nullable enable

namespace Quanotra.Banking.Engine.Implementation.Notification
{
    internal class NotificationEngine : Engine, Quanotra.Banking.Engine.Notification.INotificationEngine
    {
        public NotificationEngine(IEngineProvider engineProvider, EngineContext context)
            : base(engineProvider, context, "Notifications", "Identification")
        {
        }

        /// <summary>
        /// The class holds no fields, so there is nothing of its own to release.
        /// </summary>
        public override void Dispose()
        {
        }

        public override void OnEvent(string evtId, IDomainEvent evt)
        {
            // Event types with no case fall through the switch and change nothing.
            switch (evt.Type)
            {
                // New payments raise the "Orders-Payments" flag, and their ids become that
                // namespace's whole element set, because the insert clears the earlier set first.
                case "PaymentsCreated":
                    this.InsertNotification("Orders-Payments");
                    this.InsertElementsNotifications("Orders-Payments", ((IPaymentsCreated)evt).Payments.Select(payment => payment.Identification).ToArray());
                    break;

                case "PaymentsDeleted":
                    // Each entry in PaymentIds is a tuple whose Item1 holds the payment id; only
                    // that id is used to build the namespace to delete.
                    this.DeleteElementsNotifications("Orders-Payments", true, ((IPaymentsDeleted)evt).PaymentIds.Select(payment => payment.Item1).ToArray());
                    break;

                // Payments added to an order leave the unassigned pool, so their element records
                // under "Orders-Payments" are removed and the flag is left in place.
                case "OrderPaymentsAdded":
                    this.DeleteElementsNotifications("Orders-Payments", true, ((IOrderPaymentsAdded)evt).PaymentIds.Select(payment => payment.Item1).ToArray());
                    break;

                case "OrderPaymentsRemoved":
                    this.InsertNotification("Orders-Payments");
                    this.InsertElementsNotifications("Orders-Payments", ((IOrderPaymentsRemoved)evt).PaymentIds.Select(payment => payment.Item1).ToArray());
                    break;

                // Accepted, rejected and executed payments are recorded under the order's own
                // namespace "Orders-{OrderId}", next to a per-order outcome flag such as
                // "Orders-7-Accepted" for order 7.
                case "PaymentsAccepted":
                    this.InsertNotification("Orders-Transmitted");
                    this.InsertNotification("Orders-" + ((IPaymentsAccepted)evt).OrderId + "-Accepted");
                    this.InsertElementsNotifications("Orders-" + ((IPaymentsAccepted)evt).OrderId, ((IPaymentsAccepted)evt).PaymentIds.Select(payment => payment.Item1).ToArray());
                    break;

                case "PaymentsRejected":
                    this.InsertNotification("Orders-Transmitted");
                    this.InsertNotification("Orders-" + ((IPaymentsRejected)evt).OrderId + "-Rejected");
                    this.InsertElementsNotifications("Orders-" + ((IPaymentsRejected)evt).OrderId, ((IPaymentsRejected)evt).Payments.Select(payment => payment.PaymentId).ToArray());
                    break;

                case "PaymentsExecuted":
                    this.InsertNotification("Orders-Transmitted");
                    this.InsertNotification("Orders-" + ((IPaymentsExecuted)evt).OrderId + "-Executed");
                    this.InsertElementsNotifications("Orders-" + ((IPaymentsExecuted)evt).OrderId, ((IPaymentsExecuted)evt).Payments.Select(payment => payment.PaymentId).ToArray());
                    break;

                // An order moves between the Pending, Transmitted and Archived lists by inserting
                // its id into the target list and deleting it from the source list.
                case "OrderCreated":
                    this.InsertNotification("Orders-Pending");
                    this.InsertElementsNotifications("Orders-Pending", new string[] { ((IOrderCreated)evt).Info.Identification.ToString() });
                    break;

                case "OrderDeleted":
                    // A deleted order's payments count as unassigned again, so the
                    // "Orders-Payments" flag is raised while the order's id leaves
                    // "Orders-Pending".
                    this.InsertNotification("Orders-Payments");
                    this.DeleteElementsNotifications("Orders-Pending", true, new string[] { ((IOrderDeleted)evt).OrderId.ToString() });
                    break;

                case "OrderAutomaticallyTransmitted":
                    this.InsertNotification("Orders-Transmitted");
                    this.InsertElementsNotifications("Orders-Transmitted", new string[] { ((IOrderAutomaticallyTransmitted)evt).OrderId.ToString() });
                    this.DeleteElementsNotifications("Orders-Pending", true, new string[] { ((IOrderAutomaticallyTransmitted)evt).OrderId.ToString() });
                    break;

                case "OrderManuallyTransmitted":
                    this.InsertNotification("Orders-Transmitted");
                    this.InsertElementsNotifications("Orders-Transmitted", new string[] { ((IOrderManuallyTransmitted)evt).OrderId.ToString() });
                    this.DeleteElementsNotifications("Orders-Pending", true, new string[] { ((IOrderManuallyTransmitted)evt).OrderId.ToString() });
                    break;

                case "OrderUntransmitted":
                    // Clears the order's payment records written by the Accepted, Rejected and
                    // Executed cases, which live under "Elements-Orders-{OrderId}", before the
                    // order returns to pending.
                    this.DeleteNotification("Orders-" + ((IOrderUntransmitted)evt).OrderId, true);
                    this.InsertNotification("Orders-Pending");
                    this.InsertElementsNotifications("Orders-Pending", new string[] { ((IOrderUntransmitted)evt).OrderId.ToString() });
                    this.DeleteElementsNotifications("Orders-Transmitted", true, new string[] { ((IOrderUntransmitted)evt).OrderId.ToString() });
                    break;

                case "OrderUnarchived":
                    this.InsertNotification("Orders-Transmitted");
                    this.InsertElementsNotifications("Orders-Transmitted", new string[] { ((IOrderUnarchived)evt).OrderId.ToString() });
                    this.DeleteElementsNotifications("Orders-Archived", true, new string[] { ((IOrderUnarchived)evt).OrderId.ToString() });
                    break;

                case "OrderArchived":
                    this.InsertNotification("Orders-Archived");
                    this.InsertElementsNotifications("Orders-Archived", new string[] { ((IOrderArchived)evt).OrderId.ToString() });
                    this.DeleteElementsNotifications("Orders-Transmitted", true, new string[] { ((IOrderArchived)evt).OrderId.ToString() });
                    break;

                case "BvrsCreated":
                    this.InsertNotification("Bvrs-Pending");
                    this.InsertElementsNotifications("Bvrs-Pending", ((IBvrsCreated)evt).Bvrs.Select(bvr => bvr.Identification).ToArray());
                    break;

                // The BvrIds collections are plain string ids, so they are passed on without any
                // projection.
                case "BvrsAcked":
                    this.InsertNotification("Bvrs-Acked");
                    this.InsertElementsNotifications("Bvrs-Acked", ((IBvrsAcked)evt).BvrIds.ToArray());
                    this.DeleteElementsNotifications("Bvrs-Pending", true, ((IBvrsAcked)evt).BvrIds.ToArray());
                    break;

                case "BvrsRemoved":
                    this.InsertNotification("Bvrs-Removed");
                    this.InsertElementsNotifications("Bvrs-Removed", ((IBvrsRemoved)evt).BvrIds.ToArray());
                    this.DeleteElementsNotifications("Bvrs-Pending", true, ((IBvrsRemoved)evt).BvrIds.ToArray());
                    break;

                case "BvrsUnacked":
                    this.InsertNotification("Bvrs-Pending");
                    this.InsertElementsNotifications("Bvrs-Pending", ((IBvrsUnacked)evt).BvrIds.ToArray());
                    this.DeleteElementsNotifications("Bvrs-Acked", true, ((IBvrsUnacked)evt).BvrIds.ToArray());
                    break;

                case "BvrsRestored":
                    this.InsertNotification("Bvrs-Pending");
                    this.InsertElementsNotifications("Bvrs-Pending", ((IBvrsRestored)evt).BvrIds.ToArray());
                    this.DeleteElementsNotifications("Bvrs-Removed", true, ((IBvrsRestored)evt).BvrIds.ToArray());
                    break;

                case "StatementReportsCreated":
                    this.InsertNotification("Reconciliation-Pending");

                    // The element ids are flattened across every transaction of every report: for
                    // example, transaction T1 with no details and T2 with details D1 and D2 yield
                    // ["T1", "D1", "D2"].
                    this.InsertElementsNotifications(
                        "Reconciliation-Pending",
                        ((IStatementReportsCreated)evt).Reports.SelectMany(
                            report => report.Transactions.SelectMany(
                                transaction =>
                                {
                                    // A transaction without details, whether Details is null or
                                    // empty, is represented by its own id; otherwise only its
                                    // detail ids are used.
                                    if ((transaction.Details == null) || !transaction.Details.Any())
                                    {
                                        return new List<string>() { transaction.Identification };
                                    }
                                    else
                                    {
                                        return transaction.Details.Select(detail => detail.Identification).ToList();
                                    }
                                }).ToList()).ToArray());
                    break;

                // Reconciling, removing, unreconciling and restoring transactions each move the
                // ids between two reconciliation lists, using Item1 of each tuple as the id.
                case "StatementTransactionsReconciliated":
                    this.InsertNotification("Reconciliation-Reconciliated");
                    this.InsertElementsNotifications("Reconciliation-Reconciliated", ((IStatementTransactionsReconciliated)evt).TransactionIds.Select(transaction => transaction.Item1).ToArray());
                    this.DeleteElementsNotifications("Reconciliation-Pending", true, ((IStatementTransactionsReconciliated)evt).TransactionIds.Select(transaction => transaction.Item1).ToArray());
                    break;

                case "StatementTransactionsRemoved":
                    this.InsertNotification("Reconciliation-Removed");
                    this.InsertElementsNotifications("Reconciliation-Removed", ((IStatementTransactionsRemoved)evt).TransactionIds.Select(transaction => transaction.Item1).ToArray());
                    this.DeleteElementsNotifications("Reconciliation-Pending", true, ((IStatementTransactionsRemoved)evt).TransactionIds.Select(transaction => transaction.Item1).ToArray());
                    break;

                case "StatementTransactionsUnreconciliated":
                    this.InsertNotification("Reconciliation-Pending");
                    this.InsertElementsNotifications("Reconciliation-Pending", ((IStatementTransactionsUnreconciliated)evt).TransactionIds.Select(transaction => transaction.Item1).ToArray());
                    this.DeleteElementsNotifications("Reconciliation-Reconciliated", true, ((IStatementTransactionsUnreconciliated)evt).TransactionIds.Select(transaction => transaction.Item1).ToArray());
                    break;

                case "StatementTransactionsRestored":
                    this.InsertNotification("Reconciliation-Pending");
                    this.InsertElementsNotifications("Reconciliation-Pending", ((IStatementTransactionsRestored)evt).TransactionIds.Select(transaction => transaction.Item1).ToArray());
                    this.DeleteElementsNotifications("Reconciliation-Removed", true, ((IStatementTransactionsRestored)evt).TransactionIds.Select(transaction => transaction.Item1).ToArray());
                    break;

                // The namespace and ids arrive exactly as AddElementsNotifications put them into
                // the event, so the same replace-the-set insert applies.
                case "ElementsNotificationsAdded":
                    this.InsertElementsNotifications(((IElementsNotificationsAdded)evt).Namespace, ((IElementsNotificationsAdded)evt).ElementsIds);
                    break;

                case "NotificationsDeleted":
                    this.DeleteNotifications(((INotificationsDeleted)evt).Namespaces, ((INotificationsDeleted)evt).ChildrenDeleted);
                    break;
            }
        }

        /// <summary>
        /// Checks the current records before emitting, so no NotificationsDeleted event is produced
        /// when no stored Namespace matches the pattern.
        /// </summary>
        public void DeleteNotifications(IUserConfig config, string[] namespaces, bool removeChildren)
        {
            // For ["Orders-Pending", "Bvrs-Acked"] the joined text is
            // "Orders-Pending)|(Bvrs-Acked", which gives the pattern
            // "^(Orders-Pending)|(Bvrs-Acked)", and one with a trailing "$" when removeChildren is
            // false.
            var namespacesString = String.Join(")|(", namespaces);
            var namespacePattern = new System.Text.RegularExpressions.Regex(removeChildren ? "^(" + namespacesString + ")" : "^(" + namespacesString + ")$");

            // FindAll loads every document in the collection and tests each Namespace value
            // against the pattern.
            bool existing = this.Collection.FindAll().Any(doc => namespacePattern.Match(doc["Namespace"].AsString).Success);

            if (existing)
            {
                this.EmitEvent(config, EventFactory.NotificationsDeleted(namespaces, removeChildren));
            }
        }

        /// <summary>
        /// An empty id array emits nothing, while a null array throws from the LINQ Any call.
        /// </summary>
        public void AddElementsNotifications(Quanotra.Banking.Base.Config.IUserConfig config, string nameSpace, string[] elementsIds)
        {
            if (elementsIds.Any())
            {
                this.EmitEvent(config, EventFactory.ElementsNotificationsAdded(nameSpace, elementsIds));
            }
        }

        /// <summary>
        /// Element records get a fresh GUID string as Identification and a Namespace of the form
        /// "Elements-{nameSpace}-{elementId}", for example "Elements-Bvrs-Pending-B12".
        /// </summary>
        private void InsertElementsNotifications(string nameSpace, params string[] elementsIds)
        {
            // Add the new notification
            var notifications = elementsIds.Select(
                elementId => new { Identification = System.Guid.NewGuid().ToString(), Namespace = $"Elements-{nameSpace}-{elementId}" }
            ).ToList();

            // The clear-then-insert step runs only when there are ids, so an empty call keeps the
            // existing element set instead of wiping it.
            if (notifications.Any())
            {
                // Without a trailing "$", the pattern matches every record whose Namespace starts
                // with "Elements-{nameSpace}", so the previous set for this namespace is removed.
                var namespacePattern = new System.Text.RegularExpressions.Regex($"^(Elements-{nameSpace})");
                this.DeleteWhere("Namespace", (value) => namespacePattern.Match(value.AsString).Success);

                this.InsertElements(notifications.ToArray());
            }
        }

        /// <summary>
        /// Counts the documents with exactly this Namespace and inserts only when the count is
        /// zero, so repeating an event adds no second flag through this path.
        /// </summary>
        private void InsertNotification(string nameSpace)
        {
            if (this.Collection.Count(Query.EQ("Namespace", new BsonValue(nameSpace))) == 0)
            {
                this.InsertElements(new { Identification = System.Guid.NewGuid(), Namespace = nameSpace });
            }
        }

        /// <summary>
        /// Each id is joined to the namespace with "-" before DeleteNotification adds the
        /// "Elements-" prefix, for example "Bvrs-Pending" and "B12" become
        /// "Elements-Bvrs-Pending-B12".
        /// </summary>
        private void DeleteElementsNotifications(string nameSpace, bool deleteChildren, params string[] elementsIds)
        {
            foreach (var elementId in elementsIds)
            {
                this.DeleteNotification(nameSpace + "-" + elementId, deleteChildren);
            }
        }

        private void DeleteNotification(string nameSpace, bool deleteChildren = true)
        {
            // With deleteChildren the pattern is a prefix match, so records nested under the
            // namespace go as well; without it only an exact Namespace match is removed.
            var namespacePattern = new System.Text.RegularExpressions.Regex(deleteChildren ? $"^(Elements-{nameSpace})" : $"^(Elements-{nameSpace})$");
            this.DeleteWhere("Namespace", (ns) => namespacePattern.Match(ns.AsString).Success);
        }

        /// <summary>
        /// Unlike DeleteNotification, the pattern is applied to the stored Namespace without adding
        /// "Elements-", so the names given must include any prefix of the records to be removed.
        /// </summary>
        private void DeleteNotifications(IEnumerable<string> namespaces, bool deleteChildren = true)
        {
            var namespacesString = string.Join(")|(", namespaces);
            var namespacePattern = new System.Text.RegularExpressions.Regex(deleteChildren ? "^(" + namespacesString + ")" : "^(" + namespacesString + ")$");
            this.DeleteWhere("Namespace", (ns) => namespacePattern.Match(ns.AsString).Success);
        }
    }
}
