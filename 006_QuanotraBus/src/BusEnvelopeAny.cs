/*
 * Holds a message in untyped form instead of as a typed object: either raw bytes, or serialized
 * BusEnvelopeData with its JSON. It always reports the wildcard message type, and it rejects every
 * attempt to reach a typed message.
 */
using Quanotra.Bus.Schemas;

namespace Quanotra.Bus;

public sealed class BusEnvelopeAny : BusEnvelope
{
	public BusEnvelopeAny(System.ReadOnlyMemory<byte> message, MessageId messageId = default) : base (messageId)
	{
		this.Message = message;
		this.Data    = BusEnvelopeData.Empty;
	}

	/// <summary>
	/// Takes the MessageId from the data and leaves Message as empty bytes.
	/// </summary>
	public BusEnvelopeAny(BusEnvelopeData data) : base (data.MessageId)
	{
		this.Message = System.ReadOnlyMemory<byte>.Empty;
		this.Data    = data;
	}

	private BusEnvelopeAny(System.ReadOnlyMemory<byte> message, BusEnvelopeData data, MessageId messageId) : base (messageId)
	{
		this.Message = message;
		this.Data    = data;
	}

	public System.ReadOnlyMemory<byte> Message { get; }

	public BusEnvelopeData Data { get; }

	public override BusEnvelope WithMessageId(MessageId messageId)
	{
		if (this.MessageId == messageId)
		{
			return this;
		}
		else
		{
			// Empty data has a null Json, so envelopes built from raw bytes keep Data unchanged;
			// otherwise the id inside the data is rewritten to match.
			return new BusEnvelopeAny (this.Message, this.Data.Json is null ? this.Data : this.Data.WithMessageId (messageId), messageId);
		}
	}

	public override BusEnvelope<TMessage> AsType<TMessage>()
	{
		throw new System.NotSupportedException ();
	}

	public override BusMessageType GetMessageType()
	{
		return BusMessageType.Wildcard;
	}

	public override bool IsCompatibleWith(BusMessageType type)
	{
		// Matches only the wildcard type, because no concrete message type is known.
		return type.IsWildcard;
	}

	/// <summary>
	/// The base class's Equals and GetHashCode call this, so they throw for this envelope type as
	/// well.
	/// </summary>
	protected override object GetMessageObject()
	{
		throw new System.NotSupportedException ();
	}

	public static TimedBusEnvelope CreateTimedBusEnvelope(BusEnvelopeData data)
	{
		var anyEnvelope = new BusEnvelopeAny (data);
		// The envelope's timestamp comes from the serialized data rather than from a clock.
		var time        = data.Time;

		return new TimedBusEnvelope (time, anyEnvelope);
	}
}
