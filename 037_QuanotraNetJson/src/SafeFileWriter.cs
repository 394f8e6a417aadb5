using System.IO;

namespace Quanotra.Net.Json;

/// <summary>
/// Writes a file through a temporary file in the same folder, so that a failed write never leaves
/// a truncated file behind.
/// </summary>
public static class SafeFileWriter
{
	public static void WriteAllBytes(string path, byte[] bytes)
	{
		var temp = path + ".tmp";
		File.WriteAllBytes(temp, bytes);
		File.Move(temp, path, overwrite: true);
	}
}
