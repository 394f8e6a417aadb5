/*
 * Keeps a LiteDB projection of payment file definitions, keyed by order id and built from domain
 * events. The public write methods never touch the collection. They check whether the order and
 * the definition exist, then emit created, updated or deleted events. OnEvent applies those
 * events, plus related order and raw-file events, to the stored documents. Readers query the same
 * collection and rebuild definitions from JSON through a factory.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Engine.Implementation.Utils;
using Quanotra.Banking.Engine.Payment;

using LiteDB;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Base;

namespace Quanotra.Banking.Engine.Implementation.Payment
{
	internal class PaymentFileDefinitionEngine : Engine, IPaymentFileDefinitionEngine
	{
		public PaymentFileDefinitionEngine(IEngineProvider engineProvider, EngineContext context)
			: base (engineProvider, context, "PaymentFilesDefinitions", "OrderId") {}


		public override void Dispose() {}

		/// <summary>
		/// Event types not listed here are ignored. Creating or updating a raw file sets
		/// AvoidPersistance to true on the order's definition, and untransmitting the order sets it
		/// back to false. Deleting the order also removes its definition.
		/// </summary>
		public override void OnEvent(string evtId, IDomainEvent evt)
		{
			switch (evt.Type)
			{
				case "PaymentFileDefinitionCreated"	: this.InsertElements((evt as IPaymentFileDefinitionCreated).Definition); break;
				case "PaymentFileDefinitionUpdated"	: this.UpdateDefinition((evt as IPaymentFileDefinitionUpdated).Definition); break;
				case "PaymentFileDefinitionDeleted"	: this.DeleteElement((evt as IPaymentFileDefinitionDeleted).OrderId); break;
				case "OrderDeleted"					: this.DeleteElement((evt as IOrderDeleted).OrderId); break;
				case "RawPaymentFileCreated"		: this.UpdateFilePersistance((evt as IRawPaymentFileCreated).OrderId, true); break;
				case "RawPaymentFileUpdated"		: this.UpdateFilePersistance((evt as IRawPaymentFileUpdated).OrderId, true); break;
				case "OrderUntransmitted"			: this.UpdateFilePersistance((evt as IOrderUntransmitted).OrderId, false); break;
			}
		}

		/// <summary>
		/// Definitions whose order does not exist are skipped without any signal. For each
		/// remaining one, the stored state chooses the event: no definition for that order id gives
		/// a created event, and an existing one gives an updated event. An empty array emits
		/// nothing.
		/// </summary>
		public void SetDefinitions(IUserConfig config, params IPaymentFileDefinition[] definitions)
		{
			foreach (var definition in definitions)
			{
				if (this.EngineProvider.Get<IOrderEngine>().OrderExists(config, definition.OrderId))
				{
					if (!this.DefinitionExists(config, definition.OrderId))
					{
						this.EmitEvent(config, EventFactory.PaymentFileDefinitionCreated(definition));
					}
					else
					{
						this.EmitEvent(config, EventFactory.PaymentFileDefinitionUpdated(definition));
					}
				}
			}
		}

		public void DeleteDefinition(IUserConfig config, Guid orderId)
	    {
			if (DefinitionExists(config, orderId))
			{
				this.EmitEvent(config, EventFactory.PaymentFileDefinitionDeleted(orderId));
			}
	    }

	    public IEnumerable<IPaymentFileDefinition> GetUnarchivedDefinitions(IUserConfig config) 
	    {
			var orderEngine		  = (OrderEngine)this.EngineProvider.Get<IOrderEngine>();
		    var factory			  = InterfaceProvider.Provide<IPaymentFileDefinitionFactory>();
			var unarchivedOrderIds = orderEngine.GetUnarchivedOrderIds(config);

			// Wraps each unarchived order id as a BsonValue for an In query, so only definitions
			// of those orders are returned, each mapped back through the factory.
			var unarchivedDefinitions = Collection.Find(Query.In("OrderId", unarchivedOrderIds.Select(orderId => new BsonValue(orderId))))
				                                  .ToList(factory.CreateFromJson);

		    return unarchivedDefinitions;
	    }

		public IPaymentFileDefinition GetDefinition(IUserConfig config, Guid orderId)
		{
			var factory = InterfaceProvider.Provide<IPaymentFileDefinitionFactory>();
		    var json	= this.GetElement(orderId);

			return factory.CreateFromJson(json);
		}

		public bool DefinitionExists(IUserConfig config, Guid orderId)
		{
			return this.ElementExists(orderId);
		}

		
		private void UpdateDefinition(IPaymentFileDefinition definition)
	    {
			// Only Orders and, when present, GenerationSequenceNumber are rewritten on the
			// document found by OrderId. A definition without a sequence number leaves the stored
			// number as it was.
			var update = Collection.FindOne(Query.EQ("OrderId", definition.OrderId))
				                   .Update("Orders", BsonMapper.Global.ToDocument(definition.Orders));

		    if (definition.GenerationSequenceNumber.HasValue)
		    {
			    update = update.Update("GenerationSequenceNumber", new BsonValue(definition.GenerationSequenceNumber.Value));
		    }
			
			Collection.Update(update);
		}


		private void UpdateFilePersistance(Guid orderId, bool avoidPersistance)
		{
			this.UpdateElement(new { AvoidPersistance = avoidPersistance }, orderId);
		}
	}
}
