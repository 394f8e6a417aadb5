/*
 * Keeps a stored record per order (status, dates, payment ids, file names, generation options) and
 * moves it through its lifecycle by events. Each public command first checks the order's current
 * state, mostly its transmission status and payment list, and either throws or emits a domain
 * event through EmitEvent. OnEvent applies those events to the "Orders" collection, so later
 * checks see the new state. Payment data comes from the PaymentEngine fetched from EngineProvider
 * and cast to the concrete type. Payment-result calls first turn an untransmitted order into a
 * manually transmitted one, then emit their event, which adds file names to the order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Exceptions;
using Quanotra.Banking.Engine.Implementation.Utils;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Engine.Payment;

using LiteDB;

namespace Quanotra.Banking.Engine.Implementation.Payment
{
	/// <summary>
	/// Order commands and queries; writes to the order collection happen only in OnEvent and
	/// AddFileNames, and the command methods only emit events.
	/// </summary>
	internal class OrderEngine : Engine, IOrderEngine
	{
		/// <summary>
		/// Binds the engine to the "Orders" collection with "Identification" as its key field, the
		/// same field GetUnarchivedOrderIds reads back as a Guid.
		/// </summary>
		public OrderEngine(IEngineProvider engineProvider, EngineContext context) : base(engineProvider, context, "Orders", "Identification") { }

		public override void Dispose() { }

		/// <summary>
		/// Dispatches on the event's type string; an unlisted type falls through the switch and
		/// changes nothing. Each case casts with `as`, so an event whose Type string does not match
		/// its runtime type ends in a null dereference.
		/// </summary>
		public override void OnEvent(string evtId, IDomainEvent evt)
		{
			switch (evt.Type)
			{
				case "OrderCreated":
					this.InsertElements((evt as IOrderCreated).Info);
					break;

				case "OrderPaymentsAdded":
					// Appends only the payment id (Item1) of each tuple; duplicates are not
					// filtered here, since AddPayments skips ids already in the order before
					// emitting.
					Collection.UpdateElement(IndexName, (evt as IOrderPaymentsAdded).OrderId, doc =>
						{
							doc["Payments"].AsArray.AddRange((evt as IOrderPaymentsAdded).PaymentIds.Select(p => new BsonValue(p.Item1)));
							return doc;
						});

					break;

				case "OrderPaymentsRemoved":
					Collection.UpdateElement(IndexName, (evt as IOrderPaymentsRemoved).OrderId, doc =>
						{
							// Except has set semantics, so repeated ids left in the array collapse
							// to one: Payments [a,b,a,c] minus [b] becomes [a,c].
							var remainingPayments = doc["Payments"].AsArray.Except((evt as IOrderPaymentsRemoved).PaymentIds.Select(p => new BsonValue(p.Item1)));
							doc["Payments"] = new BsonArray(remainingPayments);
							return doc;
						});

					break;

				case "OrderDeleted":
					this.DeleteElement((evt as IOrderDeleted).OrderId);
					break;

				case "OrderAutomaticallyTransmitted":
					// Only Status and Dates.TransmissionDate are passed; the other order fields
					// are not part of this update object.
					this.UpdateElement(new
					{
						Status = TransmissionStatus.AutomaticallyTransmitted,
						Dates = new
						{
							TransmissionDate = ((IOrderAutomaticallyTransmitted) evt).Date
						}
					}, (evt as IOrderAutomaticallyTransmitted).OrderId);
					break;

				case "OrderManuallyTransmitted":
					this.UpdateElement(new
					{
						Status = TransmissionStatus.ManuallyTransmitted,
						Dates = new
						{
							TransmissionDate = ((IOrderManuallyTransmitted) evt).Date
						}
					}, (evt as IOrderManuallyTransmitted).OrderId);
					break;

				case "OrderUntransmitted":
					// Going back to Untransmitted stamps StatusDate rather than TransmissionDate.
					this.UpdateElement(new
					{
						Status = TransmissionStatus.Untransmitted,
						Dates = new
						{
							StatusDate = ((IOrderUntransmitted) evt).Date
						}
					}, (evt as IOrderUntransmitted).OrderId);
					break;

				case "OrderUnarchived":
					this.UpdateElement(new
					{
						IsArchived = false,
						Dates = new
						{
							StatusDate = ((IOrderUnarchived) evt).Date
						}
					}, (evt as IOrderUnarchived).OrderId);
					break;

				case "OrderArchived":
					// Archiving stamps ArchiveDate and StatusDate with the same event date.
					this.UpdateElement(new
					{
						IsArchived = true,
						Dates = new
						{
							ArchiveDate = ((IOrderArchived) evt).Date,
							StatusDate = ((IOrderArchived) evt).Date
						}
					}, (evt as IOrderArchived).OrderId);
					break;

				case "OrderModified":
					// The event carries a status and an archived flag as well, but only title,
					// description, account, StatusDate and the generation options are written back
					// here.
					var modifiedOrder = evt as IOrderModified;

					this.UpdateElement(new
					{
						modifiedOrder.Title,
						modifiedOrder.Description,
						modifiedOrder.IbanAccountId,
						Dates = new
						{
							StatusDate = modifiedOrder.Date
						},
						GenerationOptions = new
						{
							modifiedOrder.IsSalary,
							modifiedOrder.BatchBooking,
							modifiedOrder.AdviceMode,
							modifiedOrder.IsoSpecifications,
							modifiedOrder.ChargeBearer,
							modifiedOrder.ExpressExecution
						}
					}, (evt as IOrderModified).OrderId);
					
					break;

				// All three payment-result events change the order only by merging their file
				// names into FileNames.
				case "PaymentsAccepted":
					this.AddFileNames((evt as IPaymentsAccepted).OrderId, (evt as IPaymentsAccepted).FileNames);
					break;

				case "PaymentsRejected":
					this.AddFileNames((evt as IPaymentsRejected).OrderId, (evt as IPaymentsRejected).FileNames);
					break;

				case "PaymentsExecuted":
					this.AddFileNames((evt as IPaymentsExecuted).OrderId, (evt as IPaymentsExecuted).FileNames);
					break;
			}


		}

		/// <summary>
		/// Creates a new, untransmitted, unarchived order; a blank or whitespace title is rejected
		/// before any event is emitted.
		/// </summary>
		public void CreateOrder(IUserConfig config, Guid orderId, Guid ibanAccountId, string title, string text, bool isSalary, bool? batchBooking, AdviceMode? adviceMode, IsoSpecifications? isoSpecifications, string chargeBearer)
		{
			if (string.IsNullOrWhiteSpace(title))
			{
				throw new EngineOperationException(string.Format(CultureInfo.InvariantCulture, "Could not create the order with id {0} because no title is specified", orderId));
			}

			var factory = InterfaceProvider.Provide<IOrderInfoFactory>();
			// One local timestamp fills all four order dates, so a fresh order has equal dates.
			var orderCreationDate = DateTime.Now;
			var order = factory.Create(
				orderId, 
				ibanAccountId,
				title,
				text,
				InterfaceProvider.Provide<IOrderDatesFactory>().Create(orderCreationDate, orderCreationDate, orderCreationDate, orderCreationDate),
				TransmissionStatus.Untransmitted,
				InterfaceProvider.Provide<IOrderGenerationOptionsFactory>().Create(isSalary, batchBooking, adviceMode, isoSpecifications, chargeBearer, string.Empty, null, false, false),
				new List<string>(),
				false,
				new List<string>()
			);

			// Nothing is stored until OnEvent handles OrderCreated and inserts the order info.
			EmitEvent(config, EventFactory.OrderCreated(order));
		}

		/// <summary>
		/// Adds payments only while the order is untransmitted. Each id must exist, have no
		/// validation errors and not already be in the order; the others are dropped silently.
		/// </summary>
		public void AddPayments(IUserConfig config, Guid orderId, params string[] paymentsIds)
		{
			var status = GetOrderTransmissionStatus(config, orderId);
			if (status != TransmissionStatus.Untransmitted)
			{
				throw new Exception($"Order with id {orderId} is transmitted and payments cannot be added");
			}

			var ibanAccountId = GetOrderInfo(config, orderId).IbanAccountId;

			var paymentEngine = (PaymentEngine) EngineProvider.Get<IPaymentEngine>();
			// Each kept payment becomes a (Identification, CustomIdentification) tuple, the shape
			// every order payment event takes.
			var pIds = paymentsIds
				.Select(paymentId => paymentEngine.GetPayment(config, paymentId))
				.Where(payment =>
					!payment.Validation.Errors.Any() && // No validation errors
					paymentEngine.PaymentExists(config, payment.Identification) && // The payment exists
					!OrderPaymentExists(config, orderId, payment.Identification) // The payment does not already exist
				).Select(payment => new Tuple<string, string>(payment.Identification, payment.CustomIdentification))
				.ToArray();

			// When no payment passes the filter, no event is emitted and the call has no effect.
			if (pIds.Count() > 0)
			{
				EmitEvent(config, EventFactory.OrderPaymentsAdded(orderId, pIds));
			}
		}

		/// <summary>
		/// Mirror of AddPayments: only on untransmitted orders, and only ids that exist as payments
		/// and are currently in the order are removed.
		/// </summary>
		public void RemovePayments(IUserConfig config, Guid orderId, params string[] paymentsIds)
		{
			var status = GetOrderTransmissionStatus(config, orderId);

			if (status != TransmissionStatus.Untransmitted)
			{
				throw new Exception($"Order with id {orderId} is transmitted and payments cannot be removed");
			}

			var paymentEngine = EngineProvider.Get<IPaymentEngine>() as PaymentEngine;
			var pIds = paymentsIds
				.Where(paymentId =>
					paymentEngine.PaymentExists(config, paymentId) && // The payment exists
					OrderPaymentExists(config, orderId, paymentId) // The payment is present
				).Select(paymentId => new Tuple<string, string>(paymentId, paymentEngine.GetPaymentCustomIdentification(config, paymentId)))
				.ToArray();

			if (pIds.Count() > 0)
			{
				EmitEvent(config, EventFactory.OrderPaymentsRemoved(orderId, pIds));
			}
		}

		/// <summary>
		/// Title must be non-blank in every case. On an untransmitted order all of the caller's
		/// values apply; on a transmitted one the stored account, status, archived flag and
		/// generation options are re-sent, so only title, text and the status date change.
		/// </summary>
		public void ModifyOrder(IUserConfig config, Guid orderId, string title, string text, Guid ibanAccountId, bool? isSalary, bool? batchBooking, AdviceMode? adviceMode, IsoSpecifications? isoSpecifications, string chargeBearer, bool? expressExecution)
		{
			if (string.IsNullOrWhiteSpace(title))
			{
				throw new EngineOperationException(string.Format(CultureInfo.InvariantCulture, "Could not modify the order with id {0} because no title is specified", orderId));
			}

			var orderInfo = GetOrderInfo(config, orderId);
			var status = GetOrderTransmissionStatus(config, orderId);

			if (status == TransmissionStatus.Untransmitted)
			{
				EmitEvent(config, EventFactory.OrderModified(orderId, DateTime.Now, title, text, TransmissionStatus.Untransmitted, false, ibanAccountId, isSalary, batchBooking, adviceMode, isoSpecifications, chargeBearer, expressExecution));
			}
			else
			{
				EmitEvent(config, EventFactory.OrderModified(orderId, DateTime.Now, title, text, orderInfo.Status, orderInfo.IsArchived, orderInfo.IbanAccountId, orderInfo.GenerationOptions?.IsSalary, orderInfo.GenerationOptions?.BatchBooking, orderInfo.GenerationOptions?.AdviceMode, orderInfo.GenerationOptions?.IsoSpecifications, orderInfo.GenerationOptions?.ChargeBearer, orderInfo.GenerationOptions?.ExpressExecution));
			}
		}

		/// <summary>
		/// Switches the transmission status and emits the matching event with the order's current
		/// (id, custom id) tuples.
		/// </summary>
		public void SetOrderTransmissionStatus(IUserConfig config, Guid orderId, TransmissionStatus newStatus)
		{
			var paymentEngine = (PaymentEngine) EngineProvider.Get<IPaymentEngine>();

			var paymentsIds = GetOrderPaymentsIds(config, orderId);
			var orderInfo = GetOrderInfo(config, orderId);

			// Once any file name is recorded on the order, it can no longer go back to
			// Untransmitted.
			if (newStatus == TransmissionStatus.Untransmitted && orderInfo.FileNames != null && orderInfo.FileNames.Any())
			{
				throw new EngineOperationException($"Cannot set to Untransmitted state the order with id {orderId} because there are payments in a state other than Released");
			}

			// An automatically transmitted order can never be reset to Untransmitted; a manual one
			// can, as long as no file names are recorded.
			if (newStatus == TransmissionStatus.Untransmitted && (orderInfo.Status.HasValue && orderInfo.Status.Value == TransmissionStatus.AutomaticallyTransmitted))
			{
				throw new EngineOperationException($"Cannot set to Untransmitted state the order with id {orderId} because it has been transmitted automatically");
			}

			var paymentTuples = paymentsIds.Select(paymentId => new Tuple<string,string>(paymentId, paymentEngine.GetPaymentCustomIdentification(config, paymentId))).ToArray();


			switch (newStatus)
			{
				case TransmissionStatus.AutomaticallyTransmitted:
					
					EmitEvent(config, EventFactory.OrderAutomaticallyTransmitted(orderId, paymentTuples, DateTime.Now));
					break;

				case TransmissionStatus.ManuallyTransmitted:
					EmitEvent(config, EventFactory.OrderManuallyTransmitted(orderId, paymentTuples, DateTime.Now));
					break;

				case TransmissionStatus.Untransmitted:
					EmitEvent(config, EventFactory.OrderUntransmitted(orderId, paymentTuples, DateTime.Now));
					break;

				// Any other enum value passes the checks and emits nothing.
				default:
					break;
			}
		}

		/// <summary>
		/// Deletion is allowed only while the order is untransmitted.
		/// </summary>
		public void DeleteOrder(IUserConfig config, Guid orderId)
		{
			var orderTransmissionStatus = GetOrderTransmissionStatus(config, orderId);

			if (orderTransmissionStatus != TransmissionStatus.Untransmitted)
			{
				throw new EngineOperationException(string.Format(CultureInfo.InvariantCulture, "Order with id {0} cannot be deleted because is transmitted", orderId));
			}

			EmitEvent(config, EventFactory.OrderDeleted(orderId));
		}

		public void ArchiveOrder(IUserConfig config, Guid orderId)
		{
			var paymentEngine = EngineProvider.Get<IPaymentEngine>() as PaymentEngine;

			var paymentsIds = GetOrderPaymentsIds(config, orderId);

			// An untransmitted order can always be archived. A transmitted one only when none of
			// its payments is still Released or Accepted.
			if (GetOrderTransmissionStatus(config, orderId) != TransmissionStatus.Untransmitted &&
				paymentEngine.PaymentsWithStatusesExist(config, paymentsIds, new[] { PaymentStatus.Released, PaymentStatus.Accepted }))
			{
				throw new OrderException($"Cannot archive the order with id {orderId} because there are payments in a state other than Rejected or Executed", OrderException.Errors.ArchiveNoCompletedPayments);
			}

			// Pairs each payment id with its custom identification, in the order stored on the
			// order; the intermediate anonymous object only names the two parts.
			var paymentIds = paymentsIds.Select(paymentId =>
			{
				var customIdentification = paymentEngine.GetPaymentCustomIdentification(config, paymentId);

				return new
				{
					PaymentId = paymentId,
					CustomIdentification = customIdentification
				};
			}).Select(paymentId => new Tuple<string, string>(paymentId.PaymentId, paymentId.CustomIdentification)).ToArray();

			EmitEvent(config, EventFactory.OrderArchived(orderId, paymentIds, DateTime.Now));
		}

		/// <summary>
		/// Unarchiving has no status or payment check; it re-emits the current payment tuples with
		/// the new date.
		/// </summary>
		public void UnarchiveOrder(IUserConfig config, Guid orderId)
		{
			var paymentEngine = EngineProvider.Get<IPaymentEngine>() as PaymentEngine;

			var paymentsIds = GetOrderPaymentsIds(config, orderId);
			var paymentIds = paymentsIds.Select(paymentId =>
			{
				var customIdentification = paymentEngine.GetPaymentCustomIdentification(config, paymentId);

				return new
				{
					PaymentId = paymentId,
					CustomIdentification = customIdentification
				};
			}).Select(paymentId => new Tuple<string, string>(paymentId.PaymentId, paymentId.CustomIdentification)).ToArray();

			EmitEvent(config, EventFactory.OrderUnarchived(orderId, paymentIds, DateTime.Now));
		}

		/// <summary>
		/// Returns (number of payments newly accepted, given file names that the order already had
		/// when the call started). An unknown order gives (0, empty) and emits nothing.
		/// </summary>
		public Tuple<int, IEnumerable<string>> SetPaymentsAccepted(IUserConfig config, Guid orderId, IEnumerable<string> fileNames, params string[] paymentsIds)
		{
			if (OrderExists(config, orderId))
			{
				var paymentEngine = EngineProvider.Get<IPaymentEngine>() as PaymentEngine;
				var orderFileNames = this.GetOrderInfo(config, orderId).FileNames;

				var payments = 0;
				// Skips unknown payments and payments already Accepted or Rejected, so repeated
				// acceptance of the same id counts once.
				var pIds = paymentsIds
					.Where(paymentId => paymentEngine.PaymentExists(config, paymentId)) // The payment exists
					.Where(paymentId =>
					{
						var status = paymentEngine.GetPaymentStatus(config, paymentId);

						return status != PaymentStatus.Accepted && status != PaymentStatus.Rejected; // Not accepted or rejected
					}).Select(paymentId =>
					{
						var customIdentification = paymentEngine.GetPaymentCustomIdentification(config, paymentId);

						return new
						{
							PaymentId = paymentId,
							CustomIdentification = customIdentification
						};
					}).Select(paymentId => new Tuple<string, string>(paymentId.PaymentId, paymentId.CustomIdentification)).ToArray();

				// File names alone are enough to emit the event, so a file with no new payments is
				// still recorded.
				if (pIds.Any() || fileNames.Any())
				{
					// Runs before the acceptance event so that an untransmitted order is first
					// marked as manually transmitted with these payments.
					this.UpdateIfUntansmitted(config, orderId, pIds);
					EmitEvent(config, EventFactory.PaymentsAccepted(orderId, pIds, fileNames));
					payments = pIds.Count();
				}

				// orderFileNames was read before the event, so e.g. stored [f1] and given [f1,f2]
				// returns [f1], the names seen before.
				return new Tuple<int, IEnumerable<string>>(payments, orderFileNames.Intersect(fileNames ?? new List<string>()).ToList());
			}
			else
			{
				return new Tuple<int, IEnumerable<string>>(0, new List<string>());
			}
		}

		/// <summary>
		/// Like SetPaymentsAccepted, but only already Rejected payments are skipped, so an accepted
		/// payment can still be rejected; each rejection carries the given iban data.
		/// </summary>
		public Tuple<int, IEnumerable<string>> SetPaymentsRejected(IUserConfig config, Guid orderId, string iban, string ibanTitle, bool? ibanReconciliationEnabled, IEnumerable<string> fileNames, params string[] paymentsIds)
		{
			if (OrderExists(config, orderId))
			{
				var infoFactory = InterfaceProvider.Provide<IPaymentInfoFactory>();
				var paymentEngine = EngineProvider.Get<IPaymentEngine>() as PaymentEngine;
				var orderFileNames = this.GetOrderInfo(config, orderId).FileNames;

				var payments = 0;
				var infos = paymentsIds
					.Where(paymentId => paymentEngine.PaymentExists(config, paymentId)) // The payment exists
					.Where(paymentId => paymentEngine.GetPaymentStatus(config, paymentId) != PaymentStatus.Rejected) // Not already rejected
					.Select(paymentId =>
					{
						var payment = paymentEngine.GetPayment(config, paymentId);

						return infoFactory.Create(paymentId, payment.CustomIdentification, payment.RequestedExecutionDate, iban, ibanTitle, payment.RemittanceInformation?.Communication, payment.AccountingAccount, ibanReconciliationEnabled);
					}).ToArray();

				var pIds = infos.Select(info => new Tuple<string, string>(info.PaymentId, info.CustomIdentification)).ToArray();

				if (pIds.Any() || fileNames.Any())
				{
					// Here the order is marked transmitted only when at least one payment
					// qualifies, not for file names alone.
					if (pIds.Any())
					{
						this.UpdateIfUntansmitted(config, orderId, pIds);
					}

					EmitEvent(config, EventFactory.PaymentsRejected(orderId, infos, fileNames));
					payments = infos.Count();
				}

				return new Tuple<int, IEnumerable<string>>(payments, orderFileNames.Intersect(fileNames ?? new List<string>()).ToList());
			}
			else
			{
				return new Tuple<int, IEnumerable<string>>(0, new List<string>());
			}
		}

		/// <summary>
		/// Takes (payment id, reported execution date) pairs. Unlike the accepted and rejected
		/// paths, an empty payment list emits nothing even when file names are given; the file-name
		/// overlap is still returned.
		/// </summary>
		public Tuple<int, IEnumerable<string>> SetPaymentsExecuted(IUserConfig config, Guid orderId, string iban, string ibanTitle, bool? ibanReconciliationEnabled, IEnumerable<string> fileNames, params Tuple<string,DateTime?>[] paymentsIds)
		{
			if (OrderExists(config, orderId))
			{
				var infoFactory = InterfaceProvider.Provide<IPaymentExecutionInfoFactory>();
				var paymentEngine = EngineProvider.Get<IPaymentEngine>() as PaymentEngine;
				var orderFileNames = this.GetOrderInfo(config, orderId).FileNames;

				var payments = 0;

				if (paymentsIds.Any())
				{
					var infos = paymentsIds
						.Where(paymentId => paymentEngine.PaymentExists(config, paymentId.Item1)) // The payment exists
						.Select(paymentId =>
						{
							var payment = paymentEngine.GetPayment(config, paymentId.Item1);

							// With no reported date, a rejected payment is dropped and any other
							// is sent with no change type.
							if (paymentId.Item2 == null)
							{
								// We don't want to update the execution date
								var status = paymentEngine.GetPaymentStatus(config, paymentId.Item1);
								var customIdentification = paymentEngine.GetPaymentCustomIdentification(config, paymentId.Item1);

								if (status == PaymentStatus.Rejected)
								{
									return null;
								}

								return infoFactory.Create(paymentId.Item1, customIdentification, payment.RequestedExecutionDate, iban, ibanTitle, payment.RemittanceInformation?.Communication, payment.AccountingAccount, ibanReconciliationEnabled, paymentId.Item2, null);
							}
							else
							{
								// With a reported date, the cases are: not rejected and date
								// differs gives ExecutionDateChanged; not rejected and date equal
								// gives no change type; rejected and date differs gives
								// StatusAndExecutionDateChanged; rejected with an equal date falls
								// through to null and is dropped. E.g. requested D1, reported D2
								// on a released payment gives ExecutionDateChanged.
								if (payment.Status != PaymentStatus.Rejected)
								{
									if (payment.RequestedExecutionDate != paymentId.Item2.Value)
									{
										return infoFactory.Create(paymentId.Item1, payment.CustomIdentification, payment.RequestedExecutionDate, iban, ibanTitle, payment.RemittanceInformation?.Communication, payment.AccountingAccount, ibanReconciliationEnabled, paymentId.Item2, ExecutionChangeType.ExecutionDateChanged);
									}
								}

								if (payment.Status != PaymentStatus.Rejected)
								{
									if (payment.RequestedExecutionDate == paymentId.Item2.Value)
									{
										return infoFactory.Create(paymentId.Item1, payment.CustomIdentification, payment.RequestedExecutionDate, iban, ibanTitle, payment.RemittanceInformation?.Communication, payment.AccountingAccount, ibanReconciliationEnabled, paymentId.Item2, null);
									}
								}

								if (payment.Status == PaymentStatus.Rejected)
								{
									if (payment.RequestedExecutionDate != paymentId.Item2.Value)
									{
										return infoFactory.Create(paymentId.Item1, payment.CustomIdentification, payment.RequestedExecutionDate, iban, ibanTitle, payment.RemittanceInformation?.Communication, payment.AccountingAccount, ibanReconciliationEnabled, paymentId.Item2, ExecutionChangeType.StatusAndExecutionDateChanged);
									}
								}

								return null;
							}
						}).Where(executionInfo => executionInfo != null).ToArray();

					var pIds = infos.Select(info => new Tuple<string, string>(info.PaymentId, info.CustomIdentification)).ToArray();

					if (pIds.Any() || fileNames.Any())
					{
						if (pIds.Any())
						{
							this.UpdateIfUntansmitted(config, orderId, pIds);
						}

						EmitEvent(config, EventFactory.PaymentsExecuted(orderId, infos, fileNames));
						payments = infos.Count();
					}
				}

				return new Tuple<int, IEnumerable<string>>(payments, orderFileNames.Intersect(fileNames ?? new List<string>()).ToList());
			}
			else
			{
				return new Tuple<int, IEnumerable<string>>(0, new List<string>());
			}
		}

		/// <summary>
		/// An unknown order is ignored. Otherwise an untransmitted order is first marked as
		/// manually transmitted with all its current payments, then the validation event is
		/// emitted.
		/// </summary>
		public void ValidatePayment(IUserConfig config, Guid orderId, string paymentId, IValidationReport validation)
		{
			if (OrderExists(config, orderId))
			{
				var paymentEngine = EngineProvider.Get<IPaymentEngine>() as PaymentEngine;
				var customIdentification = paymentEngine.GetPaymentCustomIdentification(config, paymentId);

				this.UpdateIfUntansmitted(config, orderId, null);

				EmitEvent(config, EventFactory.PaymentValidated(paymentId, customIdentification, orderId, validation));
			}
		}

		public bool UnarchivedOrdersWithIbanAccountIdExist(IUserConfig config, Guid ibanAccountId)
		{
			// True when any order that is not archived uses the given account.
			return this.FilteredElementsExist(Query.And(Query.EQ("IsArchived", false), Query.EQ("IbanAccountId", ibanAccountId)));
		}

		public IEnumerable<Guid> GetUnarchivedOrderIds(IUserConfig config)
		{
			// Skip 0 and limit int.MaxValue read every unarchived order and keep only its key.
			return Collection.Find(Query.EQ("IsArchived", false), 0, int.MaxValue).Select(doc => doc["Identification"].AsGuid).ToList();
		}

		public TransmissionStatus GetOrderTransmissionStatus(IUserConfig config, Guid orderId)
		{
			// Status is stored as a string and parsed back into the enum.
			var status = this.ExtractElement(orderId, "Status").AsString;

			return status.ToEnum<TransmissionStatus>();
		}

		public bool OrderExists(IUserConfig config, Guid orderId)
		{
			return this.ElementExists(orderId);
		}

		public IOrderInfo GetOrderInfo(IUserConfig config, Guid orderId)
		{
			var factory = InterfaceProvider.Provide<IOrderInfoFactory>();
			var order = this.GetElement(orderId);

			return factory.CreateFromJson(order);
		}

		public IEnumerable<IAtomicPayment> GetPaymentsFromOrder(IUserConfig config, Guid orderId, PaymentStatus status)
		{
			var paymentEngine = (PaymentEngine) EngineProvider.Get<IPaymentEngine>();
			var paymentsIds = GetOrderPaymentsIds(config, orderId);

			return paymentEngine.GetPaymentsWithStatus(config, paymentsIds, status);
		}

		#region private Methods

		/// <summary>
		/// The string id is compared against the stored BsonValues of the order's Payments array.
		/// </summary>
		private bool OrderPaymentExists(IUserConfig config, Guid orderId, string paymentId)
		{
			return this.ExtractElement(orderId, "Payments").AsArray.Contains(paymentId);
		}

		private IEnumerable<string> GetOrderPaymentsIds(IUserConfig config, Guid orderId)
		{
			// The array is copied to a list first; the conversion to strings stays deferred until
			// enumerated.
			var payments = this.ExtractElement(orderId, "Payments").AsArray.ToList();

			return payments.Select(bValue => bValue.AsString);
		}

		/// <summary>
		/// If the order is untransmitted, emits OrderManuallyTransmitted; otherwise does nothing.
		/// With null tuples, all payments currently in the order are sent.
		/// </summary>
		private void UpdateIfUntansmitted(IUserConfig config, Guid orderId, Tuple<string, string>[] paymentTuples)
		{
			var orderInfo = GetOrderInfo(config, orderId);
			var orderStatus = orderInfo.Status;
			var transmitStatus = GetOrderTransmissionStatus(config, orderId);

			if (transmitStatus == TransmissionStatus.Untransmitted)
			{
				var paymentEngine = EngineProvider.Get<IPaymentEngine>() as PaymentEngine;
				// The ?? applies to the whole chain, so the order's payments are only read and
				// looked up when no tuples were passed.
				var pIds = paymentTuples ?? GetOrderPaymentsIds(config, orderId).Select(paymentId =>
				{
					var customIdentification = paymentEngine.GetPaymentCustomIdentification(config, paymentId);

					return new
					{
						PaymentId = paymentId,
						CustomIdentification = customIdentification
					};
				}).Select(paymentId => new Tuple<string, string>(paymentId.PaymentId, paymentId.CustomIdentification)).ToArray();
				EmitEvent(config, EventFactory.OrderManuallyTransmitted(orderId, pIds, DateTime.Now));
			}
		}

		/// <summary>
		/// Merges new file names into the stored list without duplicates, keeping first occurrences
		/// in order: [a,b] plus [b,c] gives [a,b,c]. A null input adds nothing.
		/// </summary>
		private void AddFileNames(Guid orderId, IEnumerable<string> fileNames)
		{
			Collection.UpdateElement(IndexName, orderId, doc =>
			{
				// When the stored FileNames value yields no array, it is treated as empty so the
				// merge still works.
				var newNames = (doc["FileNames"]?.AsArray ?? new BsonArray()).Select(fileName => fileName.AsString).Concat(fileNames ?? new List<string>()).Distinct().Select(fileName => new BsonValue(fileName));

				doc["FileNames"] = new BsonArray(newNames);

				return doc;
			});
		}

		#endregion
	}
}
