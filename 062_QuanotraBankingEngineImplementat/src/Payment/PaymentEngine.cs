/*
 * Keeps a LiteDB collection of payments in step with domain events, and turns caller requests into
 * those events. The public command methods check which payments exist, read each one's stored
 * CustomIdentification and emit an event through EmitEvent. OnEvent applies events to the stored
 * documents by type name, as inserts, deletes or partial updates. The query methods read the
 * collection directly and rebuild payments from JSON with an IAtomicPaymentFactory from
 * InterfaceProvider. Payment ids are matched against the "Identification" field throughout.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Engine.Implementation.Utils;
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Engine.Exceptions;
using LiteDB;

namespace Quanotra.Banking.Engine.Implementation.Payment
{
	internal class PaymentEngine : Engine, IPaymentEngine
	{
		/// <summary>
		/// Both strings go to the base Engine; "Identification" is the field that every query here
		/// treats as the payment id.
		/// </summary>
		public PaymentEngine(IEngineProvider engineProvider, EngineContext context)
			: base(engineProvider, context, "Payments", "Identification")
		{ }

		public override void Dispose() { }

		public override void OnEvent(string evtId, IDomainEvent evt)
		{
			// Events are dispatched on their Type string, and types with no case are ignored. Each
			// event object must implement the interface that matches its type name, because the
			// `as` cast yields null otherwise.
			switch (evt.Type)
			{
				case "PaymentsCreated":
					var pcEvt = (evt as IPaymentsCreated);
					this.InsertPayments(pcEvt.Payments);
					break;

				case "PaymentModified":
					var pmEvt = (evt as IPaymentModified);
					this.ModifyPayment(pmEvt);
					break;

				case "PaymentsExecutionDateChanged":
					var pedEvt = (evt as IPaymentsExecutionDateChanged);
					// Payment-list events carry (paymentId, customIdentification) tuples, and only
					// Item1 is used to address stored documents.
					this.UpdateElements(new { RequestedExecutionDate = pedEvt.RequestedExecutionDate }, pedEvt.PaymentIds.Select(tuple => tuple.Item1).ToArray());
					break;

				case "PaymentsIbanAccountChanged":
					var pibanEvt = (evt as IPaymentsIbanAccountChanged);
					this.UpdateElements(new { IbanAccountId = pibanEvt.IbanAccountId, AccountingAccount = pibanEvt.AccountingAccount }, pibanEvt.PaymentIds.Select(tuple => tuple.Item1).ToArray());
					break;

				case "PaymentsDeleted":
					var pdEvt = (evt as IPaymentsDeleted);
					this.DeleteElements(pdEvt.PaymentIds.Select(tuple => tuple.Item1).ToArray());
					break;

				case "OrderPaymentsAdded":
					var opaEvt = (evt as IOrderPaymentsAdded);
					this.UpdateElements(new { OrderId = opaEvt.OrderId.ToString() }, opaEvt.PaymentIds.Select(tuple => tuple.Item1).ToArray());
					break;

				case "OrderPaymentsRemoved":
					var oprEvt = (evt as IOrderPaymentsRemoved);
					// Detaching sets OrderId to an empty string rather than dropping the field,
					// because the pending queries match on OrderId == "". A Released payment
					// removed from an order therefore becomes pending again.
					this.UpdateElements(new { OrderId = "" }, oprEvt.PaymentIds.Select(tuple => tuple.Item1).ToArray());
					break;

				case "OrderUntransmitted":
					var opuEvt = (evt as IOrderUntransmitted);
					// This update is selected by OrderId rather than by a list of ids, so every
					// payment still attached to that order goes back to Released.
					this.UpdateElements(new { Status = PaymentStatus.Released }, Query.EQ("OrderId", opuEvt.OrderId.ToString()));
					break;

				case "PaymentsAccepted":
					var paEvt = (evt as IPaymentsAccepted);
					this.UpdateElements(new { Status = PaymentStatus.Accepted }, paEvt.PaymentIds.Select(tuple => tuple.Item1).ToArray());
					break;

				case "PaymentsRejected":
					var prEvt = (evt as IPaymentsRejected);
					// Rejection events carry info objects instead of tuples, so the id is read
					// from PaymentId.
					this.UpdateElements(new { Status = PaymentStatus.Rejected }, prEvt.Payments.Select(info => info.PaymentId).ToArray());
					break;

				case "PaymentsExecuted":
					var pexEvt = (evt as IPaymentsExecuted);
					this.SetPaymentsAsExecuted(pexEvt.Payments);
					break;

				case "PaymentValidated":
					var pvEvt = (evt as IPaymentValidated);
					this.UpdateElement(new { Validation = pvEvt.Validation }, pvEvt.PaymentId);
					break;

				case "OrderDeleted":
					var odEvt = (evt as IOrderDeleted);
					// Deleting an order detaches its payments but leaves their Status as it was.
					this.UpdateElements(new { OrderId = "" }, Query.EQ("OrderId", odEvt.OrderId.ToString()));
					break;

				default:
					break;
			}
		}

		public void CreatePayments(IUserConfig config, params IAtomicPayment[] payments)
		{
			// A payment counts as new only if it is not already stored. When every payment exists,
			// no event is emitted.
			var unexistantPayments = payments.Where(payment => !this.PaymentExists(config, payment.Identification)).ToArray();
			if (unexistantPayments.Any())
			{
				this.EmitEvent(config, EventFactory.PaymentsCreated(unexistantPayments));
			}
		}

		public void ModifyPayment(IUserConfig config, string paymentId, DateTime requestedExecutionDate, Guid ibanAccountId, decimal? amount, string communication, string accountingAccount, string customAccountingAccount, Dictionary<string, IDynamicField> fields)
		{
			// The custom identification is read from the stored document so that the event carries
			// both identifiers.
			var customIdentification = this.ExtractElement(paymentId, "CustomIdentification").AsString;
			this.EmitEvent(config, EventFactory.PaymentModified(paymentId, customIdentification, requestedExecutionDate, ibanAccountId, amount, communication, accountingAccount, customAccountingAccount, fields));
		}

		public void ValidatePayment(IUserConfig config, string paymentId, IValidationReport validation)
		{
			var customIdentification = this.ExtractElement(paymentId, "CustomIdentification").AsString;
			this.EmitEvent(config, EventFactory.PaymentValidated(paymentId, customIdentification, null, validation));
		}

		public void ChangePaymentsExecutionDate(IUserConfig config, string[] paymentIds, DateTime requestedExecutionDate)
		{
			// Ids that are not stored are dropped silently. For each remaining id, the store is
			// queried once for existence and once for the custom identification.
			var payments = paymentIds
				.Where(paymentId => this.PaymentExists(config, paymentId))
				.Select(paymentId => new Tuple<string, string>(paymentId, this.ExtractElement(paymentId, "CustomIdentification").AsString))
				.ToArray();

			if (payments.Any())
			{
				this.EmitEvent(config, EventFactory.PaymentsExecutionDateChanged(payments, requestedExecutionDate));
			}
		}

		public void ChangePaymentsIbanAccount(IUserConfig config, string[] paymentIds, Guid ibanAccountId, string accountingAccount)
		{
			var payments = paymentIds
				.Where(paymentId => this.PaymentExists(config, paymentId))
				.Select(paymentId => new Tuple<string, string>(paymentId, this.ExtractElement(paymentId, "CustomIdentification").AsString))
				.ToArray();

			if (payments.Any())
			{
				this.EmitEvent(config, EventFactory.PaymentsIbanAccountChanged(payments, ibanAccountId, accountingAccount));
			}
		}

		/// <summary>
		/// Follows the same filter-then-emit pattern as the two methods above, and emits nothing
		/// when none of the ids exist.
		/// </summary>
		public void DeletePayments(IUserConfig config, params string[] paymentIds)
		{
			var payments = new List<Tuple<string, string>>();
			foreach (var paymentId in paymentIds)
			{
				if (this.PaymentExists(config, paymentId))
				{
					var customIdentification = this.ExtractElement(paymentId, "CustomIdentification").AsString;
					payments.Add(new Tuple<string, string>(paymentId, customIdentification));
				}
			}

			if (payments.Count() > 0)
			{
				this.EmitEvent(config, EventFactory.PaymentsDeleted(payments.ToArray()));
			}
		}

		public void SetPaymentsAsTransmitted(IUserConfig config, IPaymentTransmissionInfo[] payments)
		{
			// The event is emitted without any existence check. OnEvent has no PaymentsTransmitted
			// case, so this engine does not change stored payments for it.
			this.EmitEvent(config, EventFactory.PaymentsTransmitted(payments));
		}

		public bool PaymentsWithStatusesExist(IUserConfig config, IEnumerable<string> paymentsIds, params PaymentStatus[] statuses)
		{
			try
			{
				// Returns true if at least one listed payment has any of the given statuses.
				// Status is stored as the enum name, hence ToString(). Example: ids {A, B} with
				// statuses {Released, Accepted}, where A is Executed and B is Accepted, gives
				// true.
				return this.Collection.Exists(
					Query.And(
						Query.In("Identification", paymentsIds.Select(id => new BsonValue(id))),
						Query.In("Status", statuses.Select(status => new BsonValue(status.ToString())))
					)
				);
			}
			catch (Exception ex)
			{
				throw new EngineOperationException(string.Format(CultureInfo.InvariantCulture, "Could not check if order payments with statuses exist"), ex);
			}
		}

		public string GetPaymentCustomIdentification(IUserConfig config, string paymentId)
		{
			return this.ExtractElement(paymentId, "CustomIdentification").AsString;
		}

		public IEnumerable<IAtomicPayment> GetPaymentsWithStatus(IUserConfig config, IEnumerable<string> paymentsIds, PaymentStatus status)
		{
			try
			{
				// Only stored payments with exactly this status are returned, and ids with no
				// matching document are left out.
				var factory = InterfaceProvider.Provide<IAtomicPaymentFactory>();
				return this.Collection
					.Find(
						Query.And(
							Query.In("Identification", paymentsIds.Select(id => new BsonValue(id))),
							Query.EQ("Status", status.ToString())
						)
					)
					.ToList(json => factory.CreateFromJson(json));
			}
			catch (Exception ex)
			{
				throw new EngineOperationException(string.Format(CultureInfo.InvariantCulture, "Could not filter payments"), ex);
			}
		}

		public bool UnterminatedPaymentsWithIbanAccountIdExist(IUserConfig config, Guid ibanAccountId)
		{
			// Released and Accepted are the statuses treated here as not terminated.
			return this.Collection.Exists(
					Query.And(
						Query.EQ("IbanAccountId", ibanAccountId),
						Query.Or(Query.EQ("Status", "Released"), Query.EQ("Status", "Accepted")))
				);
		}

		public IEnumerable<IAtomicPayment> GetPendingPaymentsWithIbanAccountId(IUserConfig config, Guid ibanAccountId)
		{
			var factory = InterfaceProvider.Provide<IAtomicPaymentFactory>();
			// A payment is pending when it is Released and not attached to an order, which means
			// OrderId is "". Nesting the second And gives the same result as listing all three
			// conditions together.
			return this.Collection.Find(
					Query.And(
						Query.EQ("IbanAccountId", ibanAccountId),
						Query.And(
							Query.EQ("Status", "Released"),
							Query.EQ("OrderId", "")
						)
					)
				)
				.ToList(json => factory.CreateFromJson(json));
		}

		public IEnumerable<IAtomicPayment> GetPendingPayments(IUserConfig config)
		{
			var factory = InterfaceProvider.Provide<IAtomicPaymentFactory>();
			return this.Collection.Find(
					Query.And(
						Query.EQ("Status", "Released"),
						Query.EQ("OrderId", "")
					)
				)
				.ToList(json => factory.CreateFromJson(json));
		}

		public PaymentStatus GetPaymentStatus(IUserConfig config, string paymentId)
		{
			// Status is stored as a string and converted back to PaymentStatus with ToEnum.
			return this.ExtractElement(paymentId, "Status").AsString.ToEnum<PaymentStatus>();
		}

		public bool PaymentExists(IUserConfig config, string paymentId)
		{
			return this.ElementExists(paymentId);
		}

		public IAtomicPayment GetPayment(IUserConfig config, string paymentId)
		{
			var factory = InterfaceProvider.Provide<IAtomicPaymentFactory>();
			var json = this.GetElement(paymentId);
			return factory.CreateFromJson(json);
		}

		public Guid? GetPaymentOrderId(IUserConfig config, string paymentId)
		{
			// The null-conditional covers a missing value, and an empty or whitespace OrderId
			// means no order. Any other value goes to Guid.Parse, which throws FormatException if
			// it is not in Guid format. The event handlers store OrderId with Guid.ToString().
			var orderId = this.ExtractElement(paymentId, "OrderId")?.AsString;
			return string.IsNullOrWhiteSpace(orderId) ? (Guid?)null : Guid.Parse(orderId);
		}

		private void SetPaymentsAsExecuted(IPaymentExecutionInfo[] payments)
		{
			foreach (var paymentinfo in payments)
			{
				// BookingDate is written only when the event supplies one, so an existing stored
				// booking date is not touched otherwise.
				if (paymentinfo.BookingDate.HasValue)
				{
					this.UpdateElement(new { Status = PaymentStatus.Executed, BookingDate = paymentinfo.BookingDate.Value }, paymentinfo.PaymentId);
				}
				else
				{
					this.UpdateElement(new { Status = PaymentStatus.Executed }, paymentinfo.PaymentId);
				}
			}
		}

		private void InsertPayments(IAtomicPayment[] payments)
		{
			this.InsertElements(payments);

			// After insertion, OrderId is forced to "" so that new Released payments match the
			// pending queries, whatever order id the inserted objects carried.
			this.UpdateElements(new { OrderId = "" }, payments.Select(payment => payment.Identification).ToArray());
		}

		private void ModifyPayment(IPaymentModified pmEvt)
		{
			// Fields is written only when the event supplies it, so a null Fields leaves the
			// stored dynamic fields as they are. In both branches the communication is stored as a
			// nested object with a Text property.
			if (pmEvt.Fields != null)
			{
				this.UpdateElement(new { IbanAccountId = pmEvt.IbanAccountId, RequestedExecutionDate = pmEvt.RequestedExecutionDate, Amount = pmEvt.Amount, Communication = new { Text = pmEvt.Communication }, AccountingAccount = pmEvt.AccountingAccount, CustomAccountingAccount = pmEvt.CustomAccountingAccount, Fields = pmEvt.Fields }, pmEvt.PaymentId);
			}
			else
			{
				this.UpdateElement(new { IbanAccountId = pmEvt.IbanAccountId, RequestedExecutionDate = pmEvt.RequestedExecutionDate, Amount = pmEvt.Amount, Communication = new { Text = pmEvt.Communication }, AccountingAccount = pmEvt.AccountingAccount, CustomAccountingAccount = pmEvt.CustomAccountingAccount }, pmEvt.PaymentId);
			}
		}
	}
}
