/*
 * Tests BusEventListener with an in-memory consumer that stores subscribed handlers and calls them
 * synchronously on Publish. The listener is saved and reloaded through JsonFilePersistence to
 * check the last message id and the start id it hands back to the consumer. A second test checks
 * that a BusEnvelopeAny keeps its data when its message id is replaced.
 */
using Quanotra.Bus.Schemas;
using Quanotra.Net.Json;
using Quanotra.Net.Utilities;
using Xunit;

namespace Quanotra.Bus.Tests;

[SchemaSubject("order-placed")]
public sealed record OrderPlaced(string OrderId);

public class BusTests
{
	/// <summary>Hands every published envelope to the subscribed handlers, as the bus would.</summary>
	private sealed class Consumer : IBusConsumer
	{
		/// <summary>
		/// Stored with the OrderPlaced type, so this consumer only serves OrderPlaced subscribers.
		/// </summary>
		public readonly List<Func<TimedBusEnvelope<OrderPlaced>, CancellationToken, ValueTask>> Handlers = [];
		public MessageId Start;

		public void ConfigureStartMessageId(BusTopic topic, MessageId messageId) => this.Start = messageId;

		public IDisposable Subscribe<TEvent>(BusTopic topic, Func<TimedBusEnvelope<TEvent>, CancellationToken, ValueTask> handler)
			where TEvent : class, IEquatable<TEvent>
		{
			// The cast goes through object because TEvent is generic; any other event type fails
			// here at run time.
			this.Handlers.Add((Func<TimedBusEnvelope<OrderPlaced>, CancellationToken, ValueTask>)(object)handler);
			// Any IDisposable satisfies the signature. Disposing it does not remove the handler.
			return new MemoryStream();
		}

		public void Publish(long id, string order)
		{
			// Builds a timed envelope, then rewraps it typed as OrderPlaced so handlers receive it
			// directly.
			var timed = BusEnvelope.CreateTimed(new OrderPlaced(order), new MessageId(id));
			var envelope = new TimedBusEnvelope<OrderPlaced>(timed.Time, timed.Envelope.AsType<OrderPlaced>());
			this.Handlers.ForEach(h => h(envelope, default));
		}
	}

	private sealed record BusTopicHolder(string Name);

	[Fact]
	public void Listener_SkipsMessagesAlreadySeenAndPersistsTheLastId()
	{
		var consumer = new Consumer();
		var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "listener.json");
		var received = new List<string>();
		var persistence = JsonFilePersistence.Create<BusEventListener, BusEventListenerPayload>(
			new BusEventListener(BusTopics.Billing, consumer, new MessageId(2)), path, new JsonSupport());
		persistence.Current.OnEvent<OrderPlaced>(m => received.Add(m.OrderId));

		// Id 1 is below the start id 2 and is skipped. Id 3 is delivered, and the second id 3 is a
		// repeat and skipped, so only "new" arrives.
		consumer.Publish(1, "old");
		consumer.Publish(3, "new");
		consumer.Publish(3, "duplicate");
		persistence.Save();

		Assert.Equal(["new"], received);
		// Configure applies the loaded payload to a fresh listener, and that sends the stored id 3
		// to the consumer as its start.
		var reloaded = JsonFilePersistence.Load<BusEventListener, BusEventListenerPayload>(p => new BusEventListener(BusTopics.Billing, consumer).Configure(p), path, new JsonSupport());
		Assert.Equal(new MessageId(3), reloaded.Current.LastMessageId);
		Assert.Equal(new MessageId(3), consumer.Start);
	}

	[Fact]
	public void AnyEnvelope_KeepsItsDataWhenTheMessageIdChanges()
	{
		var data = new BusEnvelopeData(UnixSeconds.FromSeconds(1_700_000_000), new SchemaId(7), new MessageId(1), "orders", """{"orderId":"A1"}""");

		var envelope = (BusEnvelopeAny)BusEnvelopeAny.CreateTimedBusEnvelope(data).WithMessageId(new MessageId(2)).Envelope;

		Assert.Equal(new MessageId(2), envelope.MessageId);
		// The data equals the original with only the message id changed to 2.
		Assert.Equal(data.WithMessageId(new MessageId(2)), envelope.Data);
	}
}
