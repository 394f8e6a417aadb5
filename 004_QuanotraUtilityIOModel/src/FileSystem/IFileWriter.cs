namespace Quanotra.Utility.IO.Model.FileSystem
{
	/// <summary>
	/// Sink that writes a file's contents; Close completes the file.
	/// </summary>
	public interface IFileWriter : IOutputStream
	{
	}
}
