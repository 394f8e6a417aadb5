/*
 * Keeps a table of element notifications that is updated by domain events. An add event upserts
 * one row per element id under the event's namespace. A delete event builds a regular expression
 * from the listed namespaces and removes every row whose Namespace column matches it. Both paths
 * call the Notifications change feed afterwards.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Views.Implementation.Utils;
using LiteDB;

namespace Quanotra.Banking.Views.Implementation.Views
{
    /// <summary>
    /// Keeps the elements flagged as new in "Notifications", one row per namespace and element.
    /// Deleting a namespace also deletes its children ("Namespace.") when ChildrenDeleted is set.
    /// </summary>
    internal class NotificationsAggregate : Aggregate
    {
        public NotificationsAggregate(AggregateContext context)
            : base(context) { }

        /// <summary>
        /// Sends one progress value, 1.0, and completes once the table is prepared; an exception
        /// from preparation becomes OnError.
        /// </summary>
        public override IObservable<double> Load()
        {
            return Observable.Create<double>(observer =>
            {
                try
                {
                    this.TryCreateTable("Notifications", "Identification", "Namespace");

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

        public override void OnEvent(string evtId, IDomainEvent evt)
        {
            switch (evt.Type)
            {
                case "ElementsNotificationsAdded":
                    var added = evt as IElementsNotificationsAdded;
                    var table = this.Table("Notifications");
                    // A null id list adds nothing, but the feed below is still called.
                    foreach (var elementId in added.ElementsIds ?? Array.Empty<string>())
                    {
                        // _id is built from namespace and element id, so adding the same element
                        // twice overwrites one row instead of creating a duplicate.
                        table.Upsert(new BsonDocument
                        {
                            ["_id"] = added.Namespace + "/" + elementId,
                            ["Identification"] = added.Namespace + "/" + elementId,
                            ["Namespace"] = $"Elements-{added.Namespace}-{elementId}",
                            ["ElementId"] = elementId,
                        });
                    }
                    this.Context.ChangeFeeds.Feed("Notifications");
                    break;

                case "NotificationsDeleted":
                    var deleted = evt as INotificationsDeleted;
                    // The same namespace pattern as NotificationEngine.DeleteNotifications.
                    var namespaces = string.Join(")|(", deleted.Namespaces ?? Array.Empty<string>());
                    // With the namespace "Elements", the pattern is "^(Elements)$" without
                    // ChildrenDeleted and "^(Elements)" with it; the second form also matches
                    // "Elements-Acc-42". With no namespaces, the pattern "^()" matches every row.
                    var pattern = new System.Text.RegularExpressions.Regex(deleted.ChildrenDeleted ? "^(" + namespaces + ")" : "^(" + namespaces + ")$");
                    // The matching rows are copied into a list before deleting, so the table is
                    // not changed while it is being enumerated.
                    foreach (var notification in this.Table("Notifications").FindAll().Where(doc => pattern.IsMatch(doc["Namespace"].AsString)).ToList())
                    {
                        this.Table("Notifications").Delete(notification["_id"]);
                    }
                    this.Context.ChangeFeeds.Feed("Notifications");
                    break;
            }
        }
    }
}
