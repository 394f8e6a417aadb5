using Quanotra.Diagnostics;

using System;
using System.Collections.Generic;
using System.IO;

namespace Quanotra.IO
{
	/// <summary>
	/// Like FileInfoComparer, but trailing separators are stripped so "C:\a\" and "C:\a" compare by
	/// the same path.
	/// </summary>
	public class DirectoryInfoComparer : IComparer<DirectoryInfo>, IEqualityComparer<DirectoryInfo>
	{
		public static DirectoryInfoComparer Instance
		{
			get
			{
				return DirectoryInfoComparer.instance;
			}
		}

		public int Compare(DirectoryInfo x, DirectoryInfo y)
		{
			// Only x is checked; a null y still throws on FullName below.
			Contract.ThrowIfNull (x);

			var a = Normalize (x.FullName);
			// Paths are normalized the same way here and in GetHashCode so Equals and hashing
			// agree.
			var b = Normalize (y.FullName);

			var pc = StringComparer.OrdinalIgnoreCase.Compare (a, b);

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

		public bool Equals(DirectoryInfo x, DirectoryInfo y)
		{
			return this.Compare (x, y) == 0;
		}

		public int GetHashCode(DirectoryInfo obj)
		{
			var a = Normalize (obj.FullName);
			return StringComparer.OrdinalIgnoreCase.GetHashCode (a);
		}
		
		private static string Normalize(string name)
		{
			// Only the platform's primary separator is trimmed; an alternate separator stays.
			return name.TrimEnd (System.IO.Path.DirectorySeparatorChar);
		}
		
		private static readonly DirectoryInfoComparer instance = new DirectoryInfoComparer ();
	}
}
