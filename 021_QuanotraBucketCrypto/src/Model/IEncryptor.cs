using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Utility.Crypto.Model
{
	/// <summary>
	/// Wraps an output so that what is written to the returned stream reaches it encrypted.
	/// </summary>
	public interface IEncryptor
	{
		IOutputStream EncryptTo(IOutputStream output);
	}
}
