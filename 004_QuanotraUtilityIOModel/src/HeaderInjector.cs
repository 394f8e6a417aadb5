/*
 * Prefixes the data written through it with a two-byte big-endian length and the header bytes.
 * This happens once, before the first Write, or at Close if nothing was written.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Utility.IO.Model
{
	public class HeaderInjector : IOutputStream
	{
		readonly IOutputStream output;
		byte[] header;

		public HeaderInjector(IOutputStream output, string header)
			: this (output, Encoding.UTF8.GetBytes (header))
		{
		}

		public HeaderInjector(IOutputStream output, byte[] header)
		{
			if (header == null)
			{
				throw new ArgumentNullException (nameof (header));
			}
			// Rejects headers longer than 32767 bytes; any accepted length fits the two-byte
			// prefix.
			if (header.Length > ushort.MaxValue / 2)
			{
				throw new ArgumentException ("Header is too large.");
			}

			this.output = output;
			this.header = header;
		}

		public async Task Close(CancellationToken ct)
		{
			await this.InjectHeader (ct);
			await this.output.Close (ct);
		}

		public async Task Write(byte[] buffer, int length, CancellationToken ct)
		{
			await this.InjectHeader (ct);
			await this.output.Write (buffer, length, ct);
		}

		async Task InjectHeader(CancellationToken ct)
		{
			if (this.header != null)
			{
				var headerLength = this.header.Length;
				// High byte first: a 300-byte header gives the prefix 0x01, 0x2C.
				var headerPrefix = new byte[2] {(byte) (headerLength >> 8), (byte) headerLength};

				await this.output.Write (headerPrefix, 2, ct);
				await this.output.Write (this.header, this.header.Length, ct);

				// Clearing the header marks it as written, so later Write and Close calls skip
				// injection.
				this.header = null;
			}
		}
	}
}
