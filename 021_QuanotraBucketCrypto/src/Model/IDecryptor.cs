using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Utility.Crypto.Model
{
	/// <summary>
	/// Wraps an output so that encrypted bytes written to the returned stream reach it in plain.
	/// </summary>
	public interface IDecryptor
	{
		IOutputStream DecryptTo(IOutputStream output);
	}
}
