namespace Quanotra.Bus;

/// <summary>
/// Lets one caller at a time through; a second caller entering before the first left gets an
/// exception instead of running concurrently.
/// </summary>
public sealed class SafetyFence
{
	public Lease EnterOrThrow()
	{
		if (System.Threading.Interlocked.CompareExchange (ref this.entered, 1, 0) != 0)
		{
			throw new System.InvalidOperationException ("Concurrent entry through a safety fence");
		}

		return new Lease (this);
	}

	public readonly struct Lease(SafetyFence fence) : System.IDisposable
	{
		public void Dispose() => System.Threading.Volatile.Write (ref fence.entered, 0);
	}

	private int entered;
}
