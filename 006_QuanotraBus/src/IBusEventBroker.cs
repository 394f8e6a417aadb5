namespace Quanotra.Bus;

/// <summary>
/// A bus event producer (also known as broker).
/// </summary>
public interface IBusEventBroker
{
	void Produce<TEvent>(BusTopic topic, TEvent message)
		where TEvent : class, System.IEquatable<TEvent>;

	void Produce<TEvent>(BusTopic topic, System.Collections.Generic.IEnumerable<TEvent> messages)
		where TEvent : class, System.IEquatable<TEvent>
	{
		// Produces one message at a time in enumeration order. A throw stops the rest, and earlier
		// messages are already produced.
		System.ArgumentNullException.ThrowIfNull (messages);

		foreach (var message in messages)
		{
			this.Produce (topic, message);
		}
	}
}
