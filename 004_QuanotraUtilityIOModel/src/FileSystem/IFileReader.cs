/*
 * Contract for a reader that copies its content into an IOutputStream.
 */
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Utility.IO.Model.Adapters;

namespace Quanotra.Utility.IO.Model.FileSystem
{
	public interface IFileReader
	{
		Task CopyTo(IOutputStream output, CancellationToken ct);
	}
}
