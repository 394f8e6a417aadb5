/*
 * Detects a GestionPE directory: a file named exactly pe.ini (case-sensitive) must exist there,
 * and its content must start with the automatic-generation header.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;

namespace Quanotra.Synchro.Processor.PE;

public class Identifier
{
	public static async Task<bool> IsGestionPE(string cresusDirectory, IFileSystem fileSystem)
	{
		string salxFiles =
			(await fileSystem.GetDirectoryFiles(cresusDirectory, "*").ConfigureAwait(false)
			).Where(f => System.IO.Path.GetFileName(f) == "pe.ini")
			.FirstOrDefault();
		if (salxFiles == null)
		{
			return false;
		}
		return await IsValidPeIni(salxFiles, fileSystem).ConfigureAwait(false);
	}

	private static async Task<bool> IsValidPeIni(string iniPath, IFileSystem fileSystem)
	{
		var reader = fileSystem.CreateReader(iniPath);
		var lines = await reader.ReadFile(null).ConfigureAwait(false);
		// The header must come first in the text; anything before it, even whitespace, makes the
		// file invalid.
		if (lines.StartsWith("// Generated automatically by GestionPE"))
		{
			return true;
		}
		return false;
	}
}
