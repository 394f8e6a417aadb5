/*
 * Static helpers: a Mono runtime check, joining strings, reading an embedded resource as bytes,
 * building file paths in a folder, creating a folder, and comparing folder paths.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Quanotra.Brirelio3.ToolBox
{
	/// <summary>
	/// Small file, resource and runtime helpers shared by the engine, the screens and the program.
	/// </summary>
	public static class Tools
	{
		public static bool IsMono()
		{
			return Runtime.IsMono();
		}

		public static string Join(string[] values, string separator)
		{
			return string.Join(separator, values);
		}

		public static byte[] GetResourceData(Assembly assembly, string resourceName)
		{
			using (var stream = assembly.GetManifestResourceStream(resourceName))
			{
				// An unknown resource name gives a null stream; this turns it into a
				// FileNotFoundException that names the resource.
				if (stream == null)
				{
					throw new FileNotFoundException("Resource not found: " + resourceName);
				}
				using (var memory = new MemoryStream())
				{
					stream.CopyTo(memory);
					// The bytes are copied out before both streams are disposed, so the caller
					// owns an independent array.
					return memory.ToArray();
				}
			}
		}

		public static FileInfo GetFileInfo(this DirectoryInfo folder, string fileName)
		{
			return new FileInfo(Path.Combine(folder.FullName, fileName));
		}

		public static void EnsureExistence(DirectoryInfo folder)
		{
			// Refresh drops cached state so that Exists reflects the disk now, not when the
			// DirectoryInfo was created.
			folder.Refresh();
			if (!folder.Exists)
			{
				folder.Create();
			}
		}

		public static bool AreDirectoryEqual(DirectoryInfo first, DirectoryInfo second)
		{
			var separators = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
			// Trailing separators are trimmed and case is ignored, so "C:\Data\" and "c:\data"
			// compare equal; no other normalization is applied beyond FullName.
			return string.Equals(first.FullName.TrimEnd(separators), second.FullName.TrimEnd(separators), StringComparison.OrdinalIgnoreCase);
		}
	}
}
