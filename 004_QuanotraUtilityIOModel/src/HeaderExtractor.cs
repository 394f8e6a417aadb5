/*
 * Splits an incoming byte sequence into a header and a body. The first two bytes give the header
 * length, big-endian; the next that many bytes are the header; everything after is forwarded.
 * Bytes are parsed one at a time across Write calls, so the prefix and header may be split over
 * any chunking. Once the header is complete, the selector picks the output the body goes to,
 * reading the format HeaderInjector writes.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Utility.IO.Model
{
	public class HeaderExtractor : IOutputStream
	{
		readonly Func<byte[], IOutputStream> selector;

		enum State
		{
			Empty,
			Length,
			Header,
			Forward
		}

		IOutputStream output;
		State state;
		byte[] header;
		int headerLength;
		int offset;

		public HeaderExtractor(IOutputStream output)
		{
			this.selector = header => output;
		}

		public HeaderExtractor(IOutputStream output, Func<byte[], IOutputStream, IOutputStream> selector)
		{
			this.selector = header => selector (header, output);
		}

		public HeaderExtractor(IOutputStream output, Func<string, IOutputStream, IOutputStream> selector)
		{
			this.selector = header => selector (Encoding.UTF8.GetString (header, 0, header.Length), output);
		}

		public byte[] Header
		{
			get
			{
				return this.header;
			}
		}

		public string HeaderText
		{
			get
			{
				return Encoding.UTF8.GetString (this.header, 0, this.header.Length);
			}
		}

		public async Task Close(CancellationToken ct)
		{
			await this.output.Close (ct);
		}

		public async Task Write(byte[] buffer, int length, CancellationToken ct)
		{
			var start = 0;

			// Feeds header bytes to the state machine until the body starts; start then indexes
			// the first body byte.
			while (this.state != State.Forward && start < length)
			{
				this.ConsumeByte (buffer[start++]);
			}

			if (start < length)
			{
				if (start > 0)
				{
					var target = new byte[length - start];

					var targetLength = 0;

					while (start < length)
					{
						target[targetLength++] = buffer[start++];
					}

					buffer = target;
					length = targetLength;
				}

				await this.output.Write (buffer, length, ct);
			}
		}

		void ConsumeByte(byte value)
		{
			switch (this.state)
			{
				case State.Empty:
					this.headerLength = value;
					this.state = State.Length;
					break;

				case State.Length:
					// The second prefix byte is the low byte: 0x01 then 0x02 gives 258.
					this.headerLength = this.headerLength << 8 | value;
					this.header = new byte[this.headerLength];
					this.state = this.headerLength == 0 ? State.Forward : State.Header;
					// An empty header has no bytes to wait for, so the output is chosen right
					// away.
					if (this.headerLength == 0)
					{
						this.SelectOutput (this.header);
					}
					break;

				case State.Header:
					this.header[this.offset++] = value;
					if (this.headerLength == this.offset)
					{
						this.state = State.Forward;
						this.SelectOutput (header);
					}
					break;
			}
		}

		void SelectOutput(byte[] header)
		{
			this.output = this.selector (header);
		}
	}
}
