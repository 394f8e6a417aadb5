/*
 * Duplicates one output into two: each Write and Close is issued to both at once and completes
 * when both have finished, and both receive the same buffer array.
 */
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Utility.IO.Model
{
	public class Tee : IOutputStream
	{
		private readonly IOutputStream a;
		private readonly IOutputStream b;

		public Tee(IOutputStream a, IOutputStream b)
		{
			this.a = a;
			this.b = b;
		}

		public Task Close(CancellationToken ct)
		{
			return Task.WhenAll (a.Close (ct), b.Close (ct));
		}

		public Task Write(byte[] buffer, int length, CancellationToken ct)
		{
			return Task.WhenAll (a.Write (buffer, length, ct), b.Write (buffer, length, ct));
		}
	}
}
