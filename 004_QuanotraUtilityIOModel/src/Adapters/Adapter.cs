/*
 * Bridges between System.IO streams and the push-based IOutputStream. ToOutput(Stream) writes
 * straight through to a stream and disposes it on Close. ToOutput(push) buffers all writes in
 * memory and hands the rewound buffer to the callback only on Close. ToStream wraps an output as a
 * write-only Stream whose disposal closes that output, which is how Forward copies any readable
 * stream into any output.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Utility.IO.Model.Adapters
{
	public static class Adapter
	{
		public static IOutputStream ToOutput(Stream stream)
		{
			return new StreamToOutputAdapter (stream);
		}

		public static Stream ToStream(IOutputStream output)
		{
			return new InputStreamAdapter (output);
		}

		public static IOutputStream ToOutput(Func<Stream, CancellationToken, Task> push)
		{
			return new OutputStreamAdapter (push);
		}

		public static async Task Forward(Stream stream, IOutputStream output, CancellationToken ct)
		{
			// Disposing the adapter at the end of the using block closes the output, both after a
			// finished copy and when CopyToAsync throws.
			using (var target = Adapter.ToStream(output))
			{
				// 10240 is the copy buffer size in bytes; each chunk reaches the output through
				// InputStreamAdapter.WriteAsync.
				await stream.CopyToAsync (target, 10240, ct);
			}
		}
	}

	class OutputStreamAdapter : IOutputStream
	{
		private readonly Stream stream;
		private readonly Func<Stream, CancellationToken, Task> push;

		public OutputStreamAdapter(Func<Stream, CancellationToken, Task> push)
		{
			this.push = push;
			// Collects every Write until Close, so nothing reaches the callback earlier.
			this.stream = new MemoryStream ();
		}

		public Task Close(CancellationToken ct)
		{
			// Rewinds so the callback reads from the first byte written rather than from the end.
			this.stream.Position = 0;
			return this.push (stream, ct);
		}

		public Task Write(byte[] buffer, int length, CancellationToken ct)
		{
			this.stream.Write(buffer, 0, length);
			return Task.FromResult (true);
		}
	}

	class StreamToOutputAdapter : IOutputStream
	{
		readonly Stream stream;

		public StreamToOutputAdapter(Stream stream)
		{
			this.stream = stream;
		}

		public async Task Close(CancellationToken ct)
		{
			// Takes ownership: the wrapped stream is flushed and disposed, so it cannot be used
			// after Close.
			await this.stream.FlushAsync (ct);
			this.stream.Dispose ();
		}

		public async Task Write(byte[] buffer, int length, CancellationToken ct)
		{
			await this.stream.WriteAsync (buffer, 0, length, ct);
		}
	}

	/// <summary>
	/// Write-only stream that hands every write to the output and closes the output when disposed.
	/// </summary>
	class InputStreamAdapter : Stream
	{
		readonly IOutputStream output;
		bool closed;

		public InputStreamAdapter(IOutputStream output)
		{
			this.output = output;
		}

		public override bool CanRead => false;
		public override bool CanSeek => false;
		public override bool CanWrite => true;
		public override long Length => throw new NotSupportedException ();
		public override long Position
		{
			get => throw new NotSupportedException ();
			set => throw new NotSupportedException ();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			this.WriteAsync (buffer, offset, count, CancellationToken.None).GetAwaiter ().GetResult ();
		}

		public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken ct)
		{
			if (offset != 0)
			{
				// IOutputStream.Write takes no offset, so the slice is copied to a new array.
				var slice = new byte[count];
				Array.Copy (buffer, offset, slice, 0, count);
				buffer = slice;
			}

			return this.output.Write (buffer, count, ct);
		}

		public override void Flush()
		{
		}

		protected override void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls close the output only once.
			if (disposing && !this.closed)
			{
				this.closed = true;
				this.output.Close (CancellationToken.None).GetAwaiter ().GetResult ();
			}

			base.Dispose (disposing);
		}

		public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException ();
		public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException ();
		public override void SetLength(long value) => throw new NotSupportedException ();
	}
}
