using System.Collections.Concurrent;
using Quanotra.Bus.Schemas;
using Quanotra.Net.Json;
using Quanotra.Net.Utilities;

namespace Quanotra.Bus;

public sealed class BusEventListener
	: System.IDisposable, IJsonFilePersistable<BusEventListener, BusEventListenerPayload>
{
	/// <summary>
	/// An empty messageId leaves the consumer's start position untouched.
	/// </summary>
	public BusEventListener(BusTopic topic, IBusConsumer consumer, MessageId messageId = default)
	{
		this.topic    = topic;
		this.consumer = consumer ?? throw new System.ArgumentNullException (nameof (consumer));

		if (!messageId.IsEmpty ())
		{
			this.SetLastMessageId (messageId);
		}
	}

	public MessageId					LastMessageId => this.lastMessageId;

	/// <summary>
	/// Resets the duplicate counter. The message carrying this id is then accepted again once per
	/// registration, for example after restoring saved state.
	/// </summary>
	public void SetLastMessageId(MessageId id)
	{
		this.lastMessageId = id;
		this.notificationCount = 0;

		this.consumer.ConfigureStartMessageId (this.topic, id);
	}

	public void OnEvent<TEvent>(System.Action<TEvent> handler) where TEvent : class, System.IEquatable<TEvent>
	{
		this.Register<TEvent> ((m, _) => {

			handler (m.Envelope.Message);
			return default;
		});
	}

	public void OnEvent<TEvent>(System.Func<TEvent, System.Threading.CancellationToken, System.Threading.Tasks.ValueTask> handler)
		where TEvent : class, System.IEquatable<TEvent>
	{
		this.Register<TEvent> ((m, ct) => handler (m.Envelope.Message, ct));
	}

	public void OnEnvelope<TEvent>(System.Action<TimedBusEnvelope<TEvent>> handler)
		where TEvent : class, System.IEquatable<TEvent>
	{
		this.Register<TEvent> ((m, _) => {

			handler (m);
			return default;
		});
	}

	public void OnEnvelope<TEvent>(System.Func<TimedBusEnvelope<TEvent>, System.Threading.CancellationToken, System.Threading.Tasks.ValueTask> handler)
		where TEvent : class, System.IEquatable<TEvent>
	{
		this.Register<TEvent> ((m, ct) => handler (m, ct));
	}

	public void Dispose()
	{
		while (this.disposables.TryPop (out var disposable))
		{
			disposable.Dispose ();
		}
	}

	public BusEventListener Configure(BusEventListenerPayload payload)
	{
		if (payload is null)
		{
			throw new System.ArgumentNullException (nameof (payload));
		}

		this.SetLastMessageId(new MessageId (payload.Counter));
		return this;
	}

	void Register<TEvent>(System.Func<TimedBusEnvelope<TEvent>, System.Threading.CancellationToken, System.Threading.Tasks.ValueTask> handler)
		where TEvent : class, System.IEquatable<TEvent>
	{
		var subscription = this.consumer
			.Subscribe<TEvent> (
				this.topic,
				(message, ct) => {

					using var lease = this.fence.EnterOrThrow ();

					// The same message id arrives once per registration, so an id equal to
					// lastMessageId is accepted up to registrationCount times. With two
					// registrations, counts 0 and 1 pass and a third delivery is dropped.
					var messageId = message.Envelope.MessageId;

					//	If the new message ID is already below our current target last message ID,
					//	ignore it (it is already inside our persisted state).

					if (messageId < this.lastMessageId)
					{
						return default;
					}

					//	If the new message ID is already equal to our target last message ID,
					//	we only accept the message if it is one of the registered duplicates.

					if (messageId == this.lastMessageId)
					{
						if (this.notificationCount >= this.registrationCount)
						{
							return default;
						}
					}
					else
					{
						// A higher id starts a new round of duplicates.
						this.notificationCount = 0;
					}

					//	If we had never seen this message ID before, try and invoke the handler
					//	to deal with it.

					var task = handler (message, ct);

					//	Confirm this message ID as being the last one of importance.

					this.lastMessageId = messageId;

					// Reached only if the handler returned. A synchronous throw leaves
					// lastMessageId and the count unchanged, but a task that faults later does
					// not.
					System.Threading.Interlocked.Increment (ref this.notificationCount);

					return task;
				});

		//	Important: ensure we know how many registrations we have so that we
		//	know how many duplicates we can accept.

		System.Threading.Interlocked.Increment (ref this.registrationCount);
		// Dispose pops these, so subscriptions end in reverse order of registration.
		this.disposables.Push (subscription);
	}

	public object GetState()
	{
		return this.lastMessageId;
	}

	public BusEventListenerPayload GetSavePayload()
	{
		// Only the id is saved, not the duplicate count. Restoring therefore replays that id's
		// message to each registration.
		return new BusEventListenerPayload (this.lastMessageId.Value);
	}

	private readonly BusTopic						topic;
    private readonly IBusConsumer               	consumer;
    private readonly System.Collections.Concurrent.ConcurrentStack<System.IDisposable> disposables = new ();
	private readonly SafetyFence						fence = new ();

    private MessageId							lastMessageId;
	private int								registrationCount;
    private int								notificationCount;
}

public sealed class BusEventListenerPayload(long counter)
{
	public long Counter { get; } = counter;
}
