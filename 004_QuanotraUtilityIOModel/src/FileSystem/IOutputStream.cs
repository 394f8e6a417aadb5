/*
 * Push-based sink: Write receives the first length bytes of buffer, and Close ends the sequence.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Utility.IO.Model.FileSystem
{
	public interface IOutputStream
	{
		Task Write(byte[] buffer, int length, CancellationToken ct);
		Task Close(CancellationToken ct);
	}
}
