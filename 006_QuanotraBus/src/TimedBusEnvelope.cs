/*
 * Pairs a UnixSeconds timestamp with an envelope, in a non-generic form and a typed form. Both
 * constructors reject a null envelope, but a default struct still carries a null Envelope. Two
 * values are equal only when they have the same time and equal envelopes. WithMessageId keeps the
 * time and delegates the id change to the inner envelope.
 */
using Quanotra.Net.Utilities;

namespace Quanotra.Bus;

/// <summary>
/// A timed envelope model (also known as ITimedCopiable).
/// </summary>
public readonly struct TimedBusEnvelope(UnixSeconds time, BusEnvelope envelope)
	: System.IEquatable<TimedBusEnvelope>, ITimedBusEnvelope
{
	public UnixSeconds Time { get; } = time;

	public BusEnvelope Envelope { get; } = envelope ?? throw new System.ArgumentNullException (nameof (envelope));

	public TimedBusEnvelope WithMessageId(Schemas.MessageId messageId)
	{
		// Returns a new struct each call, even when the inner envelope hands back its same
		// instance because the id did not change.
		return new TimedBusEnvelope (this.Time, this.Envelope.WithMessageId (messageId));
	}
	
	//	IEquatable

	public override bool Equals(object? obj)
	{
		return obj is TimedBusEnvelope other
		       && this.Equals (other);
	}
	
	//	Operator implementations

	public static bool operator == (TimedBusEnvelope a, TimedBusEnvelope b)
	{
		return a.Equals (b);
	}
	
	public static bool operator != (TimedBusEnvelope a, TimedBusEnvelope b)
	{
		return ! (a == b);
	}
	
	public bool Equals(TimedBusEnvelope other)
	{
		// object.Equals accepts nulls on both sides, so two default values compare equal here.
		return this.Time == other.Time
		       && System.Object.Equals (this.Envelope, other.Envelope);
	}

	public override int GetHashCode()
	{
		// Combines the hashes as (47 * 53) ^ timeHash, which is 2491 ^ timeHash, and then
		// multiplies by 53 and XORs in the envelope hash. The envelope step is skipped for a
		// default value whose Envelope is null.
		var hash = 47;

		hash = (hash * 53) ^ System.Collections.Generic.EqualityComparer<UnixSeconds>.Default.GetHashCode (this.Time);

		if (this.Envelope is not null)
		{
			hash = (hash * 53) ^ System.Collections.Generic.EqualityComparer<BusEnvelope>.Default.GetHashCode (this.Envelope);
		}

		return hash;
	}
}

/// <summary>
/// A timed envelope model (also known as ITimedCopiable).
/// </summary>
public readonly struct TimedBusEnvelope<TMessage> (UnixSeconds time, BusEnvelope<TMessage> envelope)
	: System.IEquatable<TimedBusEnvelope<TMessage>>, ITimedBusEnvelope
	where TMessage : class, System.IEquatable<TMessage>
{
	public UnixSeconds Time { get; } = time;
	
	public BusEnvelope<TMessage> Envelope { get; } = envelope ?? throw new System.ArgumentNullException (nameof (envelope));


	//	IEquatable

	public override bool Equals(object? obj)
	{
		return obj is TimedBusEnvelope<TMessage> other
		       && this.Equals (other);
	}

	public override int GetHashCode()
	{
		// HashCode.Combine hashes the envelope through its own GetHashCode, that is, its message
		// id and message.
		return System.HashCode.Combine (this.Time, this.Envelope);
	}
	
	//	Operator implementations

	public static bool operator == (TimedBusEnvelope<TMessage> a, TimedBusEnvelope<TMessage> b)
	{
		return a.Equals (b);
	}

	public static bool operator != (TimedBusEnvelope<TMessage> a, TimedBusEnvelope<TMessage> b)
	{
		return ! (a == b);
	}

	public bool Equals(TimedBusEnvelope<TMessage> other)
	{
		// Uses the typed envelope's Equals, which compares the message id and then T's equality on
		// the messages.
		return this.Time == other.Time
		       && this.Envelope.Equals (other.Envelope);
	}
}
