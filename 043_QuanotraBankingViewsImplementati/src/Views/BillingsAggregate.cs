/*
 * Keeps a "BillingPayments" table up to date as a read view built from domain events. Load must
 * run first, because it creates the table and passes it the field names Identification, Status and
 * OrderId. OnEvent then picks a private helper by the event's type string. Each helper inserts,
 * updates or deletes rows, matching them by payment Identification or by OrderId. Every handled
 * event ends with ChangeFeeds.Feed("BillingPayments"), which signals that the table changed. A new
 * payment starts with an empty OrderId; order events attach it to an order, detach it, delete it
 * or rebuild it.
 */
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Views.Implementation.Utils;
using LiteDB;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using static LiteDB.Query;

namespace Quanotra.Banking.Views.Implementation.Views
{
    internal class BillingsAggregate
		: Aggregate
	{
		public BillingsAggregate(AggregateContext context)
			: base(context)
		{
		}

		/// <summary>
		/// The work runs again for each subscriber at the moment it subscribes. If table creation
		/// returns, the observable emits one progress value of 1.0 and completes; any exception it
		/// throws goes to OnError instead.
		/// </summary>
		public override IObservable<double> Load()
		{
			return Observable.Create<double>
			(
				observer =>
				{
					try
					{
						this.TryCreateTable("BillingPayments", "Identification", "Status", "OrderId");

						observer.OnNext(1.0);
						observer.OnCompleted();
					}
					catch (Exception e)
					{
						observer.OnError(e);
					}

					// There is nothing to cancel, because all the work has finished by the time
					// this returns.
					return Disposable.Empty;
				}
			);
		}

        /// <summary>
        /// An event type with no matching case falls through the switch, so it changes no row and
        /// sends no feed signal. Each cast uses `as`, so every case relies on the Type string
        /// matching the event's interface.
        /// </summary>
        public override void OnEvent(IDomainEvent evt)
        {
            switch (evt.Type)
            {
                case "PaymentsCreated":
                    this.InsertPayments((evt as IPaymentsCreated).Payments);
                    break;

                case "PaymentsDeleted":
					this.Table("BillingPayments").DeleteElements("Identification", (evt as IPaymentsDeleted).PaymentIds);
					this.Context.ChangeFeeds.Feed("BillingPayments");
					break;

                // This rewrites the single row whose Identification equals PaymentId. The amount
                // is stored as a double, or as null when the event's Amount is not a decimal. The
                // date is stored as text from Print(), and DynamicFields is recomputed by
                // Integrate against this same table.
                case "PaymentModified":
					this.Table("BillingPayments").UpdateElement
					(
						"Identification", (evt as IPaymentModified).PaymentId,
						doc => doc.AsDocument.Update
						(
							new
							{
								IbanAccountId = (evt as IPaymentModified).IbanAccountId.ToString(),
								Amount = (evt as IPaymentModified).Amount is decimal d ? (double?) d : null,
								RequestedExecutionDate = (evt as IPaymentModified).RequestedExecutionDate.Print(),
								RemittanceInformation = new
								{
									Communication = (evt as IPaymentModified).Communication
								},
								DynamicFields = (evt as IPaymentModified).Fields.Integrate(this.Table("BillingPayments"), "DynamicFields", "Identification", "Status")
							}
						)
					);
					this.Context.ChangeFeeds.Feed("BillingPayments");
					break;

                // Only RequestedExecutionDate is overwritten, and it gets the same value on every
                // listed payment.
                case "PaymentsExecutionDateChanged":
					this.Table("BillingPayments").UpdateElements
					(
						"Identification",
						(evt as IPaymentsExecutionDateChanged).PaymentIds,
						new
						{
							RequestedExecutionDate = (evt as IPaymentsExecutionDateChanged).RequestedExecutionDate.Print()
						}
					);
					this.Context.ChangeFeeds.Feed("BillingPayments");
					break;

                case "PaymentsAccepted":
                    this.ChangePaymentsStatus((evt as IPaymentsAccepted).PaymentIds, PaymentStatuses.Accepted);
                    break;

                case "PaymentsRejected":
                    this.ChangePaymentsStatus((evt as IPaymentsRejected).PaymentIds, PaymentStatuses.Rejected);
                    break;

                case "PaymentsExecuted":
                    this.ChangePaymentsStatus((evt as IPaymentsExecuted).PaymentIds, PaymentStatuses.Executed);
                    break;

                case "OrderPaymentsAdded":
					this.ChangePaymentsOrderId((evt as IOrderPaymentsAdded).PaymentIds, (evt as IOrderPaymentsAdded).OrderId);
					break;

				case "OrderPaymentsRemoved":
					this.ChangePaymentsOrderId((evt as IOrderPaymentsRemoved).PaymentIds);
					break;

				case "OrderDeleted":
					this.RemovePaymentsOrderId((evt as IOrderDeleted).OrderId);
					break;

                // Transmission events match rows by OrderId, not by payment id. They reach only
                // payments already attached to that order by OrderPaymentsAdded.
                case "OrderAutomaticallyTransmitted":
                    this.ChangePaymentsStatus((evt as IOrderAutomaticallyTransmitted).OrderId, TransmissionStatuses.AutomaticallyTransmitted);
                    break;

                case "OrderManuallyTransmitted":
                    this.ChangePaymentsStatus((evt as IOrderManuallyTransmitted).OrderId, TransmissionStatuses.ManuallyTransmitted);
                    break;

                // When an order is untransmitted, its payments go back to Draft.
                case "OrderUntransmitted":
                    this.ChangePaymentsStatus((evt as IOrderUntransmitted).OrderId, PaymentStatuses.Draft);
                    break;

                case "OrderArchived":
					this.RemovePayments((evt as IOrderArchived).OrderId);
					break;

				case "OrderUnarchived":
					this.RestorePayments((evt as IOrderUnarchived).OrderId);
					break;
			}
		}

		/// <summary>
		/// Every new row gets an empty OrderId, which marks a payment that belongs to no order yet.
		/// RequestedExecutionDate and Communication are null when the source values are null.
		/// </summary>
		private void InsertPayments(IAtomicPayment[] payments)
		{
			this.Table("BillingPayments")
				.InsertElements
				(
					payments.Select
					(
						payment => new
						{
							Identification = payment.Identification,
							OrderId = "",
							Status = payment.Status,
							RequestedExecutionDate = payment.RequestedExecutionDate?.Print(),
							AdditionalPayload = payment.AdditionalPayload,
							IbanAccountId = payment.IbanAccountId.ToString(),
							Currency = payment.Currency,
							Amount = payment.Amount is decimal a ? (double?) a : null,
							RemittanceInformation = new
							{
								Communication = payment.RemittanceInformation?.Communication
							},
							DynamicFields = payment.DynamicFields.Integrate(this.Table("BillingPayments"), "DynamicFields", "Identification", "Status")
						}
					).ToArray()
				);
			this.Context.ChangeFeeds.Feed("BillingPayments");
		}

        private void ChangePaymentsStatus(string[] paymentIds, PaymentStatuses status)
        {
			this.Table("BillingPayments")
				.UpdateElements
				(
					"Identification", paymentIds,
					new
					{
						Status = status
					}
				);
			this.Context.ChangeFeeds.Feed("BillingPayments");
		}

		/// <summary>
		/// The match compares OrderId with orderId.ToString(). That is the same string form
		/// ChangePaymentsOrderId writes, so the two formats must stay in step or nothing will
		/// match.
		/// </summary>
		private void ChangePaymentsStatus(Guid orderId, PaymentStatuses status)
		{
			this.Table("BillingPayments")
				.UpdateElements
				(
					Query.EQ("OrderId", new BsonValue(orderId.ToString())),
					new
					{
						Status = status
					}
				);
			this.Context.ChangeFeeds.Feed("BillingPayments");
		}

		private void ChangePaymentsStatus(string[] paymentIds, TransmissionStatuses status)
		{
			this.Table("BillingPayments")
				.UpdateElements
				(
					"Identification", paymentIds,
					new
					{
						Status = status
					}
				);
			this.Context.ChangeFeeds.Feed("BillingPayments");
		}

		private void ChangePaymentsStatus(Guid orderId, TransmissionStatuses status)
		{
			this.Table("BillingPayments")
				.UpdateElements
				(
					Query.EQ("OrderId", new BsonValue(orderId.ToString())),
					new
					{
						Status = status
					}
				);
			this.Context.ChangeFeeds.Feed("BillingPayments");
		}

		private void ChangePaymentsOrderId(string[] paymentIds, Guid orderId)
        {
			this.Table("BillingPayments").UpdateElements
			(
				"Identification", paymentIds,
				new
				{
					OrderId = orderId.ToString()
				}
			);
			this.Context.ChangeFeeds.Feed("BillingPayments");
		}

        /// <summary>
        /// Setting OrderId back to "" returns the payments to the unassigned state they had when
        /// inserted.
        /// </summary>
        private void ChangePaymentsOrderId(string[] paymentIds)
        {
			this.Table("BillingPayments").UpdateElements
			(
				"Identification", paymentIds,
				new
				{
					OrderId = ""
				}
			);
			this.Context.ChangeFeeds.Feed("BillingPayments");
		}

		/// <summary>
		/// When an order is deleted, every payment attached to it is detached rather than deleted,
		/// so its rows stay in the table.
		/// </summary>
		private void RemovePaymentsOrderId(Guid orderId)
		{
			this.Table("BillingPayments").UpdateElements
			(
				Query.EQ("OrderId", new BsonValue(orderId.ToString())),
				new
				{
					OrderId = ""
				}
			);
			this.Context.ChangeFeeds.Feed("BillingPayments");
		}

		/// <summary>
		/// Archiving deletes the order's rows outright, so they no longer appear in the view until
		/// RestorePayments rebuilds them.
		/// </summary>
		private void RemovePayments(Guid orderId)
		{
			this.Table("BillingPayments").Delete(Query.EQ("OrderId", new BsonValue(orderId.ToString())));
			this.Context.ChangeFeeds.Feed("BillingPayments");
		}

		/// <summary>
		/// This reads the order's document from TransmittedOrders and inserts one row per entry in
		/// its Payments array. Each row carries only Identification, Status, AdditionalPayload and
		/// this OrderId, so fields such as Amount, Currency and dates are absent from restored
		/// rows. The order must exist in that table, or dereferencing the FindOne result throws.
		/// </summary>
		private void RestorePayments(Guid orderId)
		{
			this.Table("BillingPayments")
				.InsertElements
				(
					this.Table("TransmittedOrders")
						.FindOne(EQ("Identification", orderId.ToString()))
					.AsDocument
					["Payments"]
					.AsArray
					.Select
					(
						payment => new
						{
							Identification = (payment as BsonDocument)["Identification"],
							OrderId = orderId.ToString(),
							Status = (payment as BsonDocument)["Status"],
							AdditionalPayload = (payment as BsonDocument)["AdditionalPayload"]
						}
					)
					.ToArray()
				);
			this.Context.ChangeFeeds.Feed("BillingPayments");
		}
	}
}
