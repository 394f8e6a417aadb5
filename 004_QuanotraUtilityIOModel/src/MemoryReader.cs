/*
 * Pushes a byte array to an IOutputStream in chunks of up to 16384 bytes, then closes the output
 * and disposes its stream, so CopyTo works only once.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Utility.IO.Model
{
	public class MemoryReader
	{
		readonly MemoryStream stream;

		public MemoryReader(byte[] itemData)
		{
			this.stream = new MemoryStream (itemData);
		}

		public async Task CopyTo(IOutputStream output, CancellationToken ct)
		{
			var buffer = new byte[16384];

			while (true)
			{
				var length = await this.stream.ReadAsync(buffer, 0, buffer.Length, ct);

				if (length == 0)
				{
					break;
				}

				// The same buffer is refilled by the next read.
				await output.Write(buffer, length, ct);
			}

			await output.Close(ct);

			this.stream.Dispose();
		}
	}
}
