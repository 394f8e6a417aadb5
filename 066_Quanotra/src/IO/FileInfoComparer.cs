using System;
using System.Collections.Generic;
using System.IO;

namespace Quanotra.IO
{
	/// <summary>
	/// Orders by full path ignoring case, then puts non-existing files before existing ones.
	/// </summary>
	public class FileInfoComparer : IComparer<FileInfo>
	{
		public static FileInfoComparer Instance
		{
			get
			{
				return FileInfoComparer.instance;
			}
		}

		public int Compare(FileInfo x, FileInfo y)
		{
			// Both arguments must be non-null; FullName is read without checks.
			var pc = StringComparer.OrdinalIgnoreCase.Compare (x.FullName, y.FullName);

			if (pc == 0)
			{
				//	We get here for duplicate entries in some case-insensitive file
				//	systems, which regard 'Foo.bar' as the same file as 'foo.bar'.

				//	We do not want to treat duplicate entries as equal, but rather
				//	order the missing files first.

				pc = Comparer<bool>.Default.Compare (x.Exists, y.Exists);
			}

			return pc;
		}

		/// <summary>
		/// Equal only for same path ignoring case and same Exists state.
		/// </summary>
		public bool Equals(FileInfo x, FileInfo y)
		{
			return this.Compare (x, y) == 0;
		}

		public int GetHashCode(FileInfo obj)
		{
			// Hash ignores Exists, which stays consistent with Equals since equal items share a
			// path.
			return StringComparer.OrdinalIgnoreCase.GetHashCode (obj.FullName);
		}

		private static readonly FileInfoComparer instance = new FileInfoComparer ();
	}
}
