/*
 * Selects, from a set of paths, the .tcc files (extension matched case-insensitively) that share a
 * base name with a given file; a base name drops a trailing underscore plus three characters.
 */
using System.Collections.Generic;
using System.IO;

namespace Quanotra.Sync.Client.ExchangeFiles.CresusFileIO
{
	public static class CurrencyFileResolver
	{
		public static List<string> FilterAll(IEnumerable<string> collection, string localChangeName)
		{
			var localChangeNameWithoutStatus = GetBaseName(localChangeName);

			var result=new List<string>();

			foreach (var file in collection)
			{
				if (IsTcc(file) && localChangeNameWithoutStatus.Equals(GetBaseName(file)))
				{
					result.Add(file);
				}
			}

			return result;
		}

		public static bool IsTcc(string t)
		{
			return Path.GetExtension(t).ToLowerInvariant().Equals(".tcc");
		}
		
		/// <summary>
		/// Example: "Rates_001.tcc" becomes "Rates_001", whose character at Length-4 is '_', giving
		/// "Rates"; names of four characters or fewer are returned unchanged.
		/// </summary>
		public static string GetBaseName(string name)
		{
			name = Path.GetFileNameWithoutExtension(name);

			if (name.Length > 4)
			{
				if (name[name.Length -4].Equals('_'))
				{
					return name.Substring(0, name.Length - 4);
				}
			}

			return name;
		}
	}
}
