/*
 * Asynchronous producer contract with two single-message entry points: a typed event, and raw JSON
 * under a subject. The default batch method sends the messages one after another and awaits each
 * before starting the next, so a failure stops the rest of the batch.
 */
namespace Quanotra.Bus;

/// <summary>
/// A bus event dispatcher (also known as producer).
/// </summary>
public interface IBusEventDispatcher
{
	System.Threading.Tasks.Task ProduceAsync<TEvent>
	(
		BusTopic						topic,
		TEvent							message,
		System.Threading.CancellationToken	ct = default
	)
		where TEvent : class, System.IEquatable<TEvent>;
	
	System.Threading.Tasks.Task ProduceAsync(BusTopic topic, string subject, string messageJson, System.Threading.CancellationToken ct = default);
	
	public async System.Threading.Tasks.Task ProduceAsync<TEvent>
	(
		BusTopic						topic,
		System.Collections.Generic.IEnumerable<TEvent>	messages,
		System.Threading.CancellationToken	ct = default
	)
		where TEvent : class, System.IEquatable<TEvent>
	{
		// A null sequence throws before anything is sent; an empty sequence sends nothing and
		// completes.
		System.ArgumentNullException.ThrowIfNull (messages);

		foreach (var message in messages)
		{
			await this
				.ProduceAsync (topic, message, ct)
				.ConfigureAwait (false);
		}
	}
}
