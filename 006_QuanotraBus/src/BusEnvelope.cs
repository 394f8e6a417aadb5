/*
 * Base type for envelopes that pair a bus message with a MessageId. The factories build a typed
 * BusEnvelope<T> in one of two ways: from a generic argument, or by reflection from a
 * BusMessageType known only at run time. CreateTimed also wraps the result in a TimedBusEnvelope
 * stamped with a clock's current time. Subclasses supply the message object, its type,
 * compatibility checks, typed views and id rewriting through the abstract members. Equality and
 * hashing combine the MessageId with whatever GetMessageObject returns.
 */
using Quanotra.Bus.Schemas;
using Quanotra.Net.Utilities;

namespace Quanotra.Bus;

/// <summary>
/// A bus envelope abstracts pub/sub message.
/// It incorporates a message that will be send over the bus.
/// </summary>
public abstract class BusEnvelope(MessageId messageId)
	: IBusEnvelope, System.IEquatable<BusEnvelope>
{
	public static BusEnvelope Create<TMessage> (TMessage message, MessageId messageId = default) where TMessage : class, System.IEquatable<TMessage>
	{
		return new BusEnvelope<TMessage> (message, messageId);
	}

	public static TimedBusEnvelope CreateTimed<TMessage>(TMessage message, IUnixClock clock, MessageId messageId = default) where TMessage : class, System.IEquatable<TMessage>
	{
		if (clock is null)
		{
			throw new System.ArgumentNullException (nameof (clock));
		}

		return new TimedBusEnvelope (clock.Now, Create (message, messageId));
	}

	/// <summary>
	/// Uses UnixClock.Instance as the clock, so the timestamp comes from the shared clock.
	/// </summary>
	public static TimedBusEnvelope CreateTimed<TMessage>(TMessage message, MessageId messageId = default) where TMessage : class, System.IEquatable<TMessage>
	{
		return CreateTimed (message, UnixClock.Instance, messageId);
	}

	public static BusEnvelope Create
	(
		object			message,
		BusMessageType	messageType,
		MessageId		messageId
	)
	{
		if (message is null)
		{
			throw new System.ArgumentNullException (nameof (message));
		}

		// A wildcard type has no SystemType, so it cannot pick a concrete envelope class and
		// throws here.
		var type = messageType.SystemType
		           ?? throw new System.InvalidOperationException ();

		// Closes BusEnvelope<> over the runtime type and looks for the (type, MessageId)
		// constructor; an optional parameter still counts in the signature.
		if (typeof (BusEnvelope<>).MakeGenericType (type).GetConstructor (new System.Type[] { type, typeof (MessageId) }) is not { } constructor)
		{
			throw new System.InvalidOperationException ($"Cannot get constructor for {nameof(BusEnvelope)}<{type.Name}>");
		}

		// If the message object is not an instance of the resolved type, this reflective invoke
		// fails with an exception.
		return (BusEnvelope) constructor.Invoke (new object[] { message, messageId });
	}

	public MessageId						MessageId { get; } = messageId;

	BusMessageType IBusEnvelope.MessageType => this.GetMessageType ();
	
	object IBusEnvelope.Message => this.GetMessageObject ();

	public abstract bool IsCompatibleWith(BusMessageType type);

	public abstract BusEnvelope<TMessage>	AsType<TMessage>() where TMessage : class, System.IEquatable<TMessage>;

	public abstract BusMessageType			GetMessageType();

	public abstract BusEnvelope				WithMessageId(MessageId messageId);

	protected abstract object				GetMessageObject();

	//	IEquatable

	public bool Equals(BusEnvelope? other)
	{
		if (other is null)
		{
			return false;
		}

		// Compares the message objects through object.Equals, so the subclass's own equality for
		// the message decides the result.
		return this.MessageId == other.MessageId
			&& System.Object.Equals (this.GetMessageObject (), other.GetMessageObject ());
	}

	public override bool Equals(object? obj)
	{
		return obj is BusEnvelope other
		       && this.Equals (other);
	}

	public override int GetHashCode()
	{
		return System.HashCode.Combine (this.MessageId, this.GetMessageObject ());
	}

	//	Operator implementations

	public static bool operator == (BusEnvelope? a, BusEnvelope? b)
	{
		// Both null gives true, one null gives false, and only when both are present is value
		// equality used.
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

	public static bool operator != (BusEnvelope? a, BusEnvelope? b)
	{
		return ! (a == b);
	}
}
