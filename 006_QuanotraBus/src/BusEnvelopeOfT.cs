/*
 * Typed envelope around a non-null message of class type T. Compatibility is judged against the
 * static type T, while GetMessageType reports the message's runtime type. AsType re-wraps the same
 * message under another type argument and keeps the MessageId. Equality requires the same message
 * id and T's own Equals to return true.
 */
using Quanotra.Bus.Schemas;

namespace Quanotra.Bus;

public class BusEnvelope<T>(T message, MessageId messageId = default) : BusEnvelope (messageId), System.IEquatable<BusEnvelope<T>>
	where T : class, System.IEquatable<T>
{
	public T							Message { get; } = message ?? throw new System.ArgumentNullException (nameof (message));

	public override bool IsCompatibleWith(BusMessageType type)
	{
		if (type.IsWildcard)
		{
			return true;
		}
		else
		{
			// Uses the static T rather than the runtime type, so a BusEnvelope<Base> holding a
			// Derived matches type Base but not type Derived.
			return type.IsAssignableFrom (typeof (T));
		}
	}

	public override BusEnvelope<TMessage> AsType<TMessage>()
	{
		// Succeeds when the runtime message object is a TMessage, for example a base type or
		// interface it implements; otherwise InvalidCastException is thrown.
		if (this.Message is TMessage message)
		{
			return new BusEnvelope<TMessage> (message, this.MessageId);
		}
		
		throw new System.InvalidCastException ();
	}

	public override BusMessageType GetMessageType()
	{
		// Resolves from the runtime type, so a Derived message in a BusEnvelope<Base> reports
		// Derived.
		return BusMessageType.Resolve (this.Message.GetType ());
	}

	public override BusEnvelope WithMessageId(MessageId messageId)
	{
		// Returns this same instance when the id is unchanged; otherwise builds a new envelope
		// with the same message.
		if (this.MessageId == messageId)
		{
			return this;
		}
		else
		{
			return new BusEnvelope<T> (this.Message, messageId);
		}
	}

	protected override object GetMessageObject()
	{
		return this.Message;
	}

	//	Equality

	public override bool Equals(object? obj)
	{
		// Equality needs the exact same closed generic type; a BusEnvelope<T> with a different T
		// is never equal here.
		return obj is BusEnvelope<T> other
		       && this.Equals (other);
	}

	//	Operator implementations

	public static bool operator == (BusEnvelope<T>? a, BusEnvelope<T>? b)
	{
		if ((a is not null) &&
		    (b is not null))
		{
			return a.Equals (b);
		}
		else
		{
			return object.ReferenceEquals (a, b);
		}
	}

	public static bool operator != (BusEnvelope<T>? a, BusEnvelope<T>? b)
	{
		return ! (a == b);
	}


	public bool Equals(BusEnvelope<T>? other)
	{
		if (other is null)
		{
			return false;
		}

		return this.MessageId == other.MessageId
		       && this.Message.Equals (other.Message);
	}

	public override int GetHashCode()
	{
		return System.HashCode.Combine (this.MessageId, this.Message);
	}
}
