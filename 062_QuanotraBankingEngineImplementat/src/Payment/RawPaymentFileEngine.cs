/*
 * Tracks which orders have a raw payment file, keyed by order id and driven by events. SetRawFile
 * and DeleteRawFile check existence and emit events, and OnEvent adds or removes the matching
 * stored entry.
 */
using System;

using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Engine.Implementation.Utils;


namespace Quanotra.Banking.Engine.Implementation.Payment
{
	internal class RawPaymentFileEngine : Engine, IRawPaymentFileEngine
	{
		public RawPaymentFileEngine(IEngineProvider engineProvider, EngineContext context)
			: base (engineProvider, context, "RawPaymentFiles", "OrderId") {}


		public override void Dispose() {}

		public override void OnEvent(string evtId, IDomainEvent evt)
		{
			switch (evt.Type)
			{
				// Only the order id is stored, so the entry serves as an existence marker and the
				// file content stays in the event. RawPaymentFileUpdated is not handled, since the
				// entry holds no content.
				case "RawPaymentFileCreated"	: this.InsertElements(new { OrderId = (evt as IRawPaymentFileCreated).OrderId }); break;
				case "RawPaymentFileDeleted"	: this.DeleteElement((evt as IRawPaymentFileDeleted).OrderId); break;
				case "OrderDeleted"				: this.DeleteElement((evt as IOrderDeleted).OrderId); break;
			}
		}

		/// <summary>
		/// Raw files for unknown orders are ignored. Otherwise, an existing entry for the order
		/// selects an update event instead of a create event.
		/// </summary>
		public void SetRawFile(IUserConfig config, Guid orderId, IFile rawFile)
		{
			if (this.EngineProvider.Get<IOrderEngine>().OrderExists(config, orderId))
			{
				if (!this.RawFileExists(config, orderId))
				{
					this.EmitEvent(config, EventFactory.RawPaymentFileCreated(orderId, rawFile.Content));
				}
				else
				{
					this.EmitEvent(config, EventFactory.RawPaymentFileUpdated(orderId, rawFile.Content));
				}
			}
		}

		public void DeleteRawFile(IUserConfig config, Guid orderId)
		{
			if (RawFileExists(config, orderId))
			{
				this.EmitEvent(config, EventFactory.RawPaymentFileDeleted(orderId));
			}
		}

		public bool RawFileExists(IUserConfig config, Guid orderId)
		{
			return this.ElementExists(orderId);
		}
	}
}
