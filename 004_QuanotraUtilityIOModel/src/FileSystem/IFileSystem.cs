/*
 * Abstraction over file operations: creating readers and writers by path, reading and setting
 * FileMetaInfo, existence checks, listing files by pattern (asynchronously as an array or as a
 * sequence) and full-path resolution.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Utility.IO.Model.FileSystem
{
	public interface IFileSystem
	{
		IFileReader CreateReader(string path);
		IFileWriter CreateWriter(string path);
		FileMetaInfo GetFileMeta(string path);
		bool FileExists(string path);
		void SetFileMeta(string path, FileMetaInfo meta);

		Task<string[]> GetDirectoryFiles(string path, string pattern, CancellationToken ct);
		IEnumerable<string> GetFiles(string path, string pattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly);
		
		string GetFullPath(string path);
	}
}
