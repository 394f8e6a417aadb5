using Quanotra.Bus.Schemas;
using Quanotra.Net.Utilities;

namespace Quanotra.Bus;

public interface IBusEnvelope
{
	MessageId MessageId { get; }

	BusMessageType MessageType { get; }

	object Message { get; }
}

public interface ITimedBusEnvelope
{
	UnixSeconds Time { get; }
}

/// <summary>
/// Receives the messages of a topic from the bus.
/// </summary>
public interface IBusConsumer
{
	/// <summary>Messages before this id are not delivered again.</summary>
	void ConfigureStartMessageId(BusTopic topic, MessageId messageId);

	/// <summary>The handler receives each message of the topic that carries a <typeparamref name="TEvent"/>; disposing the result ends the subscription.</summary>
	System.IDisposable Subscribe<TEvent>(BusTopic topic, System.Func<TimedBusEnvelope<TEvent>, System.Threading.CancellationToken, System.Threading.Tasks.ValueTask> handler)
		where TEvent : class, System.IEquatable<TEvent>;
}

/// <summary>
/// Turns an envelope into the JSON form sent over the bus.
/// </summary>
public interface IBusEnvelopeSerializer
{
	bool TryToData(BusTopic busTopic, UnixSeconds time, BusEnvelope envelope, [System.Diagnostics.CodeAnalysis.NotNullWhen (true)] out BusEnvelopeData data);
}
