/*
 * Output that collects written bytes in memory; ReadToEnd returns a copy of them.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Utility.IO.Model
{
	public class MemoryWriter : IOutputStream
	{
		readonly MemoryStream stream;

		public MemoryWriter()
		{
			this.stream = new MemoryStream ();
		}

		public async Task Close(CancellationToken ct)
		{
			await this.stream.FlushAsync (ct);
			this.stream.Dispose ();
		}

		public async Task Write(byte[] buffer, int length, CancellationToken ct)
		{
			await this.stream.WriteAsync (buffer, 0, length, ct);
		}

		public byte[] ReadToEnd()
		{
			// MemoryStream.ToArray still works after disposal, so this can be called after Close.
			return this.stream.ToArray ();
		}
	}
}
