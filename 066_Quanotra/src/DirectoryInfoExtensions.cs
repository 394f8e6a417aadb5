using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Quanotra
{
	/// <summary>
	/// The <c>DirectoryInfoExtensions</c> class defines extension methods for the
	/// <see cref="System.IO.DirectoryInfo"/> class which offer safe methods for
	/// all sorts of operations.
	/// </summary>
	public static class DirectoryInfoExtensions
	{
		/// <summary>
		/// Gets all ancestors of this directory with respect to its path. This is an
		/// approximation, as it is possible to re-arrange the existing hierarchy by
		/// linking directories between each others in ways which modify the actual
		/// ancestry of a directory.
		/// </summary>
		/// <param name="source">The directory whose ancestors are to be retrieved.</param>
		/// <returns>
		/// All the ancestors of this directory with respect to the root, with the parent
		/// as the first element, and the root as the last element, if any.
		/// </returns>
		public static IEnumerable<System.IO.DirectoryInfo> Ancestors(this System.IO.DirectoryInfo source)
		{
			var parentDirectory = source.Parent;

			while (parentDirectory != null)
			{
				yield return parentDirectory;
				parentDirectory = parentDirectory.Parent;
			}
		}

		/// <summary>
		/// Yields the initial element, and all its ancestors. It is essentially a shorthand to
		/// calling <i>Concat(source, source.Ancestors())</i>.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <returns>An enumeration of directories.</returns>
		public static IEnumerable<System.IO.DirectoryInfo> SelfAndAncestors(this System.IO.DirectoryInfo source)
		{
			while (source != null)
			{
				yield return source;
				source = source.Parent;
			}
		}

		/// <summary>
		/// Determines whether two <see cref="System.IO.DirectoryInfo"/> instances are equal.
		/// This does account for case-insensitivity, and culture-sensitivity.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="other">The value to be compared with source.</param>
		/// <returns>
		/// <c>true</c> if the two directories are paths identical (except for
		/// case-insensitivity and culture-sensitivity), else <c>false</c>.
		/// </returns>
		public static bool EqualsEx(this System.IO.DirectoryInfo source, System.IO.DirectoryInfo other)
		{
			return Quanotra.IO.DirectoryInfoComparer.Instance.Equals(source, other);
		}

		/// <summary>
		/// Determines whether or not this directory can be considered empty, i.e. whether or
		/// not it contains any files or subdirectories.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <returns>
		/// <c>true</c> if this directory is considered empty, else <c>false</c>.
		/// </returns>
		public static bool IsEmpty(this System.IO.DirectoryInfo source)
		{
			// A directory that does not exist counts as empty. Any() stops at the first entry, so
			// a large folder is not read in full.
			return source.Exists == false
			    || (source.EnumerateFiles().Any()       == false
			    &&  source.EnumerateDirectories().Any() == false);
		}

		/// <summary>
		/// Gets the path for the parent of this directory.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <returns>The path of the parent directory.</returns>
		public static string ParentPath(this System.IO.DirectoryInfo source)
		{
			// For a root such as C:\ this returns null.
			return System.IO.Path.GetDirectoryName (source.FullName);
		}

		/// <summary>
		/// Gets a new instance with the renamed directory. This will not modify the
		/// actual directory, unless <paramref name="commit"/> is <c>true</c>.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="value">The new name of the directory.</param>
		/// <param name="commit">
		/// If <c>true</c>, this alters the underlying file system and renames the
		/// directory, else the directory is kept as-is, and a new instance is
		/// returned.
		/// </param>
		/// <returns>
		/// A new directory instance if <paramref name="commit"/> is <c>true</c>,
		/// else this directory instance if the new name is identical to the old one,
		/// or a fresh new instance if the name is different.
		/// </returns>
		public static System.IO.DirectoryInfo WithName(this System.IO.DirectoryInfo source, string value, bool commit = false)
		{
			var newPath = System.IO.Path.Combine (source.ParentPath (), value);

			if (commit)
			{
				// With commit, the move always overwrites, so existing content at the target is
				// merged or replaced.
				return source.MoveSafe (newPath, true);
			}
			else if (Helpers.NameComparer.Equals (source.FullName, newPath) == false)
			{
				return new System.IO.DirectoryInfo (newPath);
			}
			else
			{
				return source;
			}
		}

		/// <summary>
		/// Gets a new instance with the renamed directory. This will not modify the
		/// actual directory, unless <paramref name="commit"/> is <c>true</c>.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="value">The new full name (i.e. path) of the directory.</param>
		/// <param name="commit">
		/// If <c>true</c>, this alters the underlying file system and renames the
		/// directory, else the directory is kept as-is, and a new instance is
		/// returned.
		/// </param>
		/// <returns>
		/// A new directory instance if <paramref name="commit"/> is <c>true</c>,
		/// else this directory instance if the new name is identical to the old one,
		/// or a fresh new instance if the name is different.
		/// </returns>
		public static System.IO.DirectoryInfo WithFullName(this System.IO.DirectoryInfo source, string value, bool commit = false)
		{
			if (commit)
			{
				return source.MoveSafe (value, true);
			}
			else if (Helpers.NameComparer.Equals (source.FullName, value) == false)
			{
				return new System.IO.DirectoryInfo (value);
			}
			else
			{
				return source;
			}
		}

		/// <summary>
		/// Gets a new instance with the renamed directory. This will not modify the
		/// actual directory, unless <paramref name="commit"/> is <c>true</c>.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="value">The new parent directory.</param>
		/// <param name="commit">
		/// If <c>true</c>, this alters the underlying file system and renames the
		/// directory, else the directory is kept as-is, and a new instance is
		/// returned.
		/// </param>
		/// <returns>
		/// A new directory instance if <paramref name="commit"/> is <c>true</c>,
		/// else this directory instance if the new name is identical to the old one,
		/// or a fresh new instance if the name is different.
		/// </returns>
		public static System.IO.DirectoryInfo WithParent(this System.IO.DirectoryInfo source, System.IO.DirectoryInfo value, bool commit = false)
		{
			// The folder keeps its own name under the new parent.
			var newPath = System.IO.Path.Combine (value.FullName, source.Name);

			if (commit)
			{
				return source.MoveSafe (newPath, true);
			}
			else if (Helpers.NameComparer.Equals (source.FullName, newPath) == false)
			{
				return new System.IO.DirectoryInfo (newPath);
			}
			else
			{
				return source;
			}
		}

		/// <summary>
		/// Gets a new instance with the same path as the specified
		/// <paramref name="source"/> directory. If the actual file does not already
		/// exist, then the resulting directory will not exist either.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <returns>
		/// A new instance corresponding to the same actual path (not case-sensitive
		/// path) as this <paramref name="source"/> directory.
		/// </returns>
		public static System.IO.DirectoryInfo Actual(this System.IO.DirectoryInfo source)
		{
			return new System.IO.DirectoryInfo (source.FullName);
		}

		/// <summary>
		/// Ensures that this directory exists. This will create all directories
		/// as needed.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <returns>This instance of the directory.</returns>
		public static System.IO.DirectoryInfo EnsureExists(this System.IO.DirectoryInfo source)
		{
			return source.CreateSafe ();
		}

		/// <summary>
		/// Safely creates the specified source directory, if it does not exist.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <returns>This instance of the directory.</returns>
		public static System.IO.DirectoryInfo CreateSafe(this System.IO.DirectoryInfo source)
		{
			return Helpers.RetryUnauthorizedAccess (() => Helpers.Create (source));
		}

		/// <summary>
		/// Safely deletes this directory and all directories it may contain.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <returns>This instance of the directory.</returns>
		public static System.IO.DirectoryInfo DeleteSafe(this System.IO.DirectoryInfo source)
		{
			return Helpers.RetryUnauthorizedAccess (() => Helpers.Delete (source, recursive: true));
		}

		/// <summary>
		/// Safely deletes the contents of this directory and all directories it may contain,
		/// but not the root directory itself.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <returns>This instance of the directory.</returns>
		public static System.IO.DirectoryInfo DeleteContentSafe(this System.IO.DirectoryInfo source)
		{
			// Entries are deleted one by one, so the root folder keeps its identity and
			// attributes. A missing folder is left as it is.
			if (source.Exists)
			{
				foreach (var file in source.EnumerateFiles ())
				{
					file.DeleteSafe ();
				}

				foreach (var subDirectory in source.EnumerateDirectories ())
				{
					subDirectory.DeleteSafe ();
				}
			}

			return source;
		}

		/// <summary>
		/// Safely moves this directory to the destination path.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="destination">The destination directory.</param>
		/// <param name="overwrite">
		/// If <c>true</c>, then the content of the destination directory is deleted if it exists,
		/// else an exception is thrown.
		/// </param>
		/// <returns>A new <c>DirectoryInfo</c> instance for this directory.</returns>
		public static System.IO.DirectoryInfo MoveSafe(this System.IO.DirectoryInfo source, System.IO.DirectoryInfo destination, bool overwrite = false)
		{
			return source.MoveSafe (destination.FullName, overwrite);
		}

		/// <summary>
		/// Safely moves this directory to the destination path.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="destinationPath">The destination directory path.</param>
		/// <param name="overwrite">
		/// If <c>true</c>, then the content of the destination directory is deleted if it exists,
		/// else an exception is thrown.
		/// </param>
		/// <returns>A new <c>DirectoryInfo</c> instance for this directory.</returns>
		public static System.IO.DirectoryInfo MoveSafe(this System.IO.DirectoryInfo source, string destinationPath, bool overwrite)
		{
			System.IO.DirectoryInfo destination;
			source.MoveSafe (out destination, destinationPath, overwrite);
			return destination;
		}

		/// <summary>
		/// Safely moves this directory to the destination path.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="destination">The destination directory.</param>
		/// <param name="destinationPath">The destination directory path.</param>
		/// <param name="overwrite">
		/// If <c>true</c>, then the content of the destination directory is deleted if it exists,
		/// else an exception is thrown.
		/// </param>
		/// <returns>A new <c>DirectoryInfo</c> instance for this directory.</returns>
		public static System.IO.DirectoryInfo MoveSafe(this System.IO.DirectoryInfo source, out System.IO.DirectoryInfo destination, string destinationPath, bool overwrite)
		{
			// When source and destination name the same path (compared case-insensitively with the
			// invariant culture), nothing moves and the source instance is handed back as the
			// destination.
			if (Helpers.NameComparer.Equals (source.FullName, destinationPath))
			{
				destination = source;
			}
			else if (source.Exists)
			{
				// An existing destination cannot take a plain DirectoryInfo.MoveTo, so each entry
				// is merged into it one by one. The source is then deleted, which also removes
				// anything that did not move.
				if (System.IO.Directory.Exists (destinationPath))
				{
					// We first move what we can in the destination directory. If anything remains,
					// delete the remainder in this source directory.
					return source.MoveContentSafe (out destination, destinationPath, overwrite).DeleteSafe ();
				}
				else
				{
					// MoveTo returns fresh instances for both ends, because the cached state of
					// the old source instance is stale after the move.
					var tuple = Helpers.RetryUnauthorizedAccess (() => Helpers.MoveTo (source, destinationPath));

					source      = tuple.Item1;
					destination = tuple.Item2;
				}
			}
			else
			{
				// A missing source moves nothing, yet the caller still gets an instance for the
				// destination path, which may not exist either.
				destination = new System.IO.DirectoryInfo (destinationPath);
			}

			return source;
		}

		/// <summary>
		/// Safely moves this directory content to the destination path.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="destination">The destination directory.</param>
		/// <param name="overwrite">
		/// If <c>true</c>, then the content of the destination directory is deleted if it exists,
		/// else an exception is thrown.
		/// </param>
		/// <returns>A new <c>DirectoryInfo</c> instance for this directory.</returns>
		public static System.IO.DirectoryInfo MoveContentSafe(this System.IO.DirectoryInfo source, System.IO.DirectoryInfo destination, bool overwrite)
		{
			return source.MoveContentSafe (destination.FullName, overwrite);
		}

		/// <summary>
		/// Safely moves this directory content to the destination path.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="destinationPath">The destination directory path.</param>
		/// <param name="overwrite">
		/// If <c>true</c>, then the content of the destination directory is deleted if it exists,
		/// else an exception is thrown.
		/// </param>
		/// <returns>A new <c>DirectoryInfo</c> instance for this directory.</returns>
		public static System.IO.DirectoryInfo MoveContentSafe(this System.IO.DirectoryInfo source, string destinationPath, bool overwrite)
		{
			System.IO.DirectoryInfo destination;
			source.MoveContentSafe (out destination, destinationPath, overwrite);
			return destination;
		}

		/// <summary>
		/// Safely moves this directory content to the destination path.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="destination">The destination directory.</param>
		/// <param name="destinationPath">The destination directory path.</param>
		/// <param name="overwrite">
		/// If <c>true</c>, then the content of the destination directory is deleted if it exists,
		/// else an exception is thrown.
		/// </param>
		/// <returns>A new <c>DirectoryInfo</c> instance for this directory.</returns>
		public static System.IO.DirectoryInfo MoveContentSafe(this System.IO.DirectoryInfo source, out System.IO.DirectoryInfo destination, string destinationPath, bool overwrite)
		{
			if (Helpers.NameComparer.Equals (source.FullName, destinationPath))
			{
				destination = source;
			}
			else if (source.Exists)
			{
				// The destination is created before any entry moves, so an empty source still
				// leaves an empty destination folder behind.
				destination = new System.IO.DirectoryInfo (destinationPath).EnsureExists ();

				foreach (var file in source.EnumerateFiles ())
				{
					System.IO.FileInfo dummy;
					// Files go before subdirectories. Each file move passes the overwrite flag
					// along, and the file-level MoveSafe decides what happens when a name clashes.
					file.MoveSafe (out dummy, System.IO.Path.Combine (destinationPath, file.Name), overwrite);
				}

				foreach (var subDir in source.EnumerateDirectories ())
				{
					System.IO.DirectoryInfo dummy;
					// Each subdirectory recurses through MoveSafe. A subdirectory whose
					// counterpart already exists is merged again through MoveContentSafe, so the
					// merge reaches any depth.
					subDir.MoveSafe (out dummy, System.IO.Path.Combine (destinationPath, subDir.Name), overwrite);
				}
			}
			else
			{
				destination = new System.IO.DirectoryInfo (destinationPath);
			}

			// The source instance is returned still holding whatever failed to move. The caller of
			// MoveSafe deletes it right after.
			return source;
		}

		/// <summary>
		/// Safely copies this directory to the destination path.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="destination">The destination directory.</param>
		/// <param name="overwrite">
		/// If <c>true</c>, then the content of the destination directory is deleted if it exists,
		/// else an exception is thrown.
		/// </param>
		/// <returns>A new <c>DirectoryInfo</c> instance for this directory.</returns>
		public static System.IO.DirectoryInfo CopySafe(this System.IO.DirectoryInfo source, System.IO.DirectoryInfo destination, bool overwrite)
		{
			return source.CopySafe (destination.FullName, overwrite);
		}

		/// <summary>
		/// Safely copies directory to the destination path.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="destinationPath">The destination directory path.</param>
		/// <param name="overwrite">
		/// If <c>true</c>, then the content of the destination directory is deleted if it exists,
		/// else an exception is thrown.
		/// </param>
		/// <returns>A new <c>DirectoryInfo</c> instance for this directory.</returns>
		public static System.IO.DirectoryInfo CopySafe(this System.IO.DirectoryInfo source, string destinationPath, bool overwrite)
		{
			System.IO.DirectoryInfo destination;
			source.CopySafe (out destination, destinationPath, overwrite);
			return destination;
		}

		/// <summary>
		/// Safely copies this directory to the destination path.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="destination">The destination directory.</param>
		/// <param name="destinationPath">The destination directory path.</param>
		/// <param name="overwrite">
		/// If <c>true</c>, then the content of the destination directory is deleted if it exists,
		/// else an exception is thrown.
		/// </param>
		/// <returns>A new <c>DirectoryInfo</c> instance for this directory.</returns>
		public static System.IO.DirectoryInfo CopySafe(this System.IO.DirectoryInfo source, out System.IO.DirectoryInfo destination, string destinationPath, bool overwrite)
		{
			if (Helpers.NameComparer.Equals (source.FullName, destinationPath))
			{
				destination = source;
			}
			else if (source.Exists)
			{
				// Copying mirrors MoveContentSafe, except that the source is left in place. The
				// destination tree is built first, then files, then subdirectories recursively.
				destination = new System.IO.DirectoryInfo (destinationPath).EnsureExists ();

				foreach (var file in source.EnumerateFiles ())
				{
					System.IO.FileInfo dummy;
					file.CopySafe (out dummy, System.IO.Path.Combine (destinationPath, file.Name), overwrite);
				}

				foreach (var subDir in source.EnumerateDirectories ())
				{
					System.IO.DirectoryInfo dummy;
					subDir.CopySafe (out dummy, System.IO.Path.Combine (destinationPath, subDir.Name), overwrite);
				}
			}
			else
			{
				destination = new System.IO.DirectoryInfo (destinationPath);
			}

			// The source is returned, and the destination goes out through the out parameter. The
			// two-argument overload returns the destination instead.
			return source;
		}

		/// <summary>
		/// Gets the path to the file or directory corresponding to the specified
		/// name in this directory.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="name">The name of the file or directory.</param>
		/// <returns>
		/// The path to the file or directory. This does not create or modify the
		/// underlying file system.
		/// </returns>
		public static string GetSubpath(this System.IO.DirectoryInfo source, string name)
		{
			return System.IO.Path.Combine (source.FullName, name);
		}

		/// <summary>
		/// Gets the directory information for the directory with the specified name located as
		/// a subdirectory in this directory. This does not actually create the specified
		/// subdirectory.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="subdirectoryName">The name of the subdirectory.</param>
		/// <returns>
		/// A <c>DirectoryInfo</c> instance pointing to the subdirectory. This does not create or
		/// modify the underlying file system.
		/// </returns>
		public static System.IO.DirectoryInfo GetSubdirectory(this System.IO.DirectoryInfo source, string subdirectoryName)
		{
			return new System.IO.DirectoryInfo (GetSubpath (source, subdirectoryName));
		}

		/// <summary>
		/// Gets the directory information for the file with the specified name located as a
		/// file in this directory. This does not actually create the specified file.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="fileName">The name of the file.</param>
		/// <returns>
		/// A <c>FileInfo</c> instance pointing to the file. This does not create or modify the
		/// underlying file system.
		/// </returns>
		public static System.IO.FileInfo GetFile(this System.IO.DirectoryInfo source, string fileName)
		{
			return new System.IO.FileInfo (GetSubpath (source, fileName));
		}

		/// <summary>
		/// Creates a subdirectory whose name follows the convention
		/// "[<paramref name="prefix"/>]{GUID }[<paramref name="suffix"/>]",
		/// returns a GUID, and the created subdirectory.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="guid">The GUID of the created subdirectory.</param>
		/// <param name="prefix">Optional prefix for the subdirectory name.</param>
		/// <param name="suffix">Optional suffix for the subdirectory name.</param>
		/// <returns>The information on the created subdirectory.</returns>
		public static System.IO.DirectoryInfo CreateGuidDSubdirectory(this System.IO.DirectoryInfo source, out System.Guid guid, string prefix = null, string suffix = null)
		{
			System.IO.DirectoryInfo subdirectory;
			source.CreateGuidDSubdirectory (out guid, out subdirectory, prefix, suffix);
			return subdirectory;
		}

		/// <summary>
		/// Creates a subdirectory whose name follows the convention
		/// "[<paramref name="prefix"/>]{GUID }[<paramref name="suffix"/>]",
		/// returns a GUID, and a new instance of this directory. Use the GUID or the
		/// new instance to gain access to the subdirectory for any future operation.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="guid">The GUID of the created subdirectory.</param>
		/// <param name="subdirectory">The information on the subdirectory.</param>
		/// <param name="prefix">Optional prefix for the subdirectory name.</param>
		/// <param name="suffix">Optional suffix for the subdirectory name.</param>
		/// <returns>A new <c>DirectoryInfo</c> instance for the current directory.</returns>
		public static System.IO.DirectoryInfo CreateGuidDSubdirectory(this System.IO.DirectoryInfo source, out System.Guid guid, out System.IO.DirectoryInfo subdirectory, string prefix = null, string suffix = null)
		{
			subdirectory = source.GetGuidDSubdirectory (out guid, prefix, suffix).EnsureExists ();
			return source.Clone ();
		}

		/// <summary>
		/// Creates a file whose name follows the convention
		/// "[<paramref name="prefix"/>]{GUID }[<paramref name="suffix"/>]",
		/// returns a GUID, and the created file.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="guid">The GUID of the created file.</param>
		/// <param name="prefix">Optional prefix for the file name.</param>
		/// <param name="suffix">Optional suffix for the file name.</param>
		/// <returns>The information on the created file.</returns>
		public static System.IO.FileInfo CreateGuidDFile(this System.IO.DirectoryInfo source, out System.Guid guid, string prefix = null, string suffix = null)
		{
			System.IO.FileInfo file;
			source.CreateGuidDFile (out guid, out file, prefix, suffix);
			return file;
		}

		/// <summary>
		/// Creates a file whose name follows the convention
		/// "[<paramref name="prefix"/>]{GUID }[<paramref name="suffix"/>]",
		/// returns a GUID, and a new instance of this directory. Use the GUID or the
		/// new instance to gain access to the file for any future operation.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="guid">The GUID of the created file.</param>
		/// <param name="file">The information on the file.</param>
		/// <param name="prefix">Optional prefix for the file name.</param>
		/// <param name="suffix">Optional suffix for the file name.</param>
		/// <returns>A new <c>DirectoryInfo</c> instance for the current directory.</returns>
		public static System.IO.DirectoryInfo CreateGuidDFile(this System.IO.DirectoryInfo source, out System.Guid guid, out System.IO.FileInfo file, string prefix = null, string suffix = null)
		{
			file = source.GetGuidDFile (out guid, prefix, suffix).EnsureExists ();
			return source.Clone ();
		}

		/// <summary>
		/// Creates a subdirectory whose name follows the convention
		/// "[<paramref name="prefix"/>]{GUID }[<paramref name="suffix"/>]".
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="prefix">Optional prefix for the subdirectory name.</param>
		/// <param name="suffix">Optional suffix for the subdirectory name.</param>
		/// <returns>The information on the created subdirectory.</returns>
		public static System.IO.DirectoryInfo CreateGuidDSubdirectory(this System.IO.DirectoryInfo source, string prefix = null, string suffix = null)
		{
			System.Guid guid;
			return source.CreateGuidDSubdirectory (out guid, prefix, suffix);
		}

		/// <summary>
		/// Creates a subdirectory whose name follows the convention
		/// "[<paramref name="prefix"/>]{GUID }[<paramref name="suffix"/>]".
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="subdirectory">The information on the subdirectory.</param>
		/// <param name="prefix">Optional prefix for the subdirectory name.</param>
		/// <param name="suffix">Optional suffix for the subdirectory name.</param>
		/// <returns>A new <c>DirectoryInfo</c> instance for the current directory.</returns>
		public static System.IO.DirectoryInfo CreateGuidDSubdirectory(this System.IO.DirectoryInfo source, out System.IO.DirectoryInfo subdirectory, string prefix = null, string suffix = null)
		{
			System.Guid guid;
			return source.CreateGuidDSubdirectory (out guid, out subdirectory, prefix, suffix);
		}

		/// <summary>
		/// Creates a file whose name follows the convention
		/// "[<paramref name="prefix"/>]{GUID }[<paramref name="suffix"/>]".
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="prefix">Optional prefix for the file name.</param>
		/// <param name="suffix">Optional suffix for the file name.</param>
		/// <returns>The information on the created file.</returns>
		public static System.IO.FileInfo CreateGuidDFile(this System.IO.DirectoryInfo source, string prefix = null, string suffix = null)
		{
			System.Guid guid;
			return source.CreateGuidDFile (out guid, prefix, suffix);
		}

		/// <summary>
		/// Creates a file whose name follows the convention
		/// "[<paramref name="prefix"/>]{GUID }[<paramref name="suffix"/>]".
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="file">The information on the file.</param>
		/// <param name="prefix">Optional prefix for the file name.</param>
		/// <param name="suffix">Optional suffix for the file name.</param>
		/// <returns>A new <c>DirectoryInfo</c> instance for the current directory.</returns>
		public static System.IO.DirectoryInfo CreateGuidDFile(this System.IO.DirectoryInfo source, out System.IO.FileInfo file, string prefix = null, string suffix = null)
		{
			System.Guid guid;
			return source.CreateGuidDFile (out guid, out file, prefix, suffix);
		}

		/// <summary>
		/// Creates a subdirectory whose name follows the convention
		/// "[<paramref name="prefix"/>]{TimeStamp }[<paramref name="suffix"/>]",
		/// returns tick count, and the created subdirectory.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="ticks">The tick count of the created subdirectory.</param>
		/// <param name="prefix">Optional prefix for the subdirectory name.</param>
		/// <param name="suffix">Optional suffix for the subdirectory name.</param>
		/// <returns>The information on the created subdirectory.</returns>
		public static System.IO.DirectoryInfo CreateTimeStampedSubdirectory(this System.IO.DirectoryInfo source, out long ticks, string prefix = null, string suffix = null)
		{
			System.IO.DirectoryInfo subdirectory;
			source.CreateTimeStampedSubdirectory (out ticks, out subdirectory, prefix, suffix);
			return subdirectory;
		}

		/// <summary>
		/// Creates a subdirectory whose name follows the convention
		/// "[<paramref name="prefix"/>]{TimeStamp }[<paramref name="suffix"/>]",
		/// returns tick count, and a new instance of this directory. Use the tick count
		/// or the new instance to gain access to the subdirectory for any future
		/// operation.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="ticks">The tick count of the created subdirectory.</param>
		/// <param name="subdirectory">The information on the subdirectory.</param>
		/// <param name="prefix">Optional prefix for the subdirectory name.</param>
		/// <param name="suffix">Optional suffix for the subdirectory name.</param>
		/// <returns>A new <c>DirectoryInfo</c> instance for the current directory.</returns>
		public static System.IO.DirectoryInfo CreateTimeStampedSubdirectory(this System.IO.DirectoryInfo source, out long ticks, out System.IO.DirectoryInfo subdirectory, string prefix = null, string suffix = null)
		{
			do
			{
				// The timestamp is read again until a free name turns up. Two calls within the
				// same tick would otherwise collide, since DateTime.Now ticks can repeat.
				ticks        = System.DateTime.Now.Ticks;
				subdirectory = source.GetSubdirectory (prefix + Helpers.FormatTicks (ticks) + suffix);
			}
			while (subdirectory.Exists);

			// Between the Exists check and the creation, another process can take the name. The
			// creation then just reuses the existing folder.
			subdirectory = subdirectory.EnsureExists ();

			return source.Clone ();
		}

		/// <summary>
		/// Creates a file whose name follows the convention
		/// "[<paramref name="prefix"/>]{TimeStamp }[<paramref name="suffix"/>]",
		/// returns tick count, and the created file.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="ticks">The tick count of the created file.</param>
		/// <param name="prefix">Optional prefix for the file name.</param>
		/// <param name="suffix">Optional suffix for the file name.</param>
		/// <returns>The information on the created file.</returns>
		public static System.IO.FileInfo CreateTimeStampedFile(this System.IO.DirectoryInfo source, out long ticks, string prefix = null, string suffix = null)
		{
			System.IO.FileInfo file;
			source.CreateTimeStampedFile (out ticks, out file, prefix, suffix);
			return file;
		}

		/// <summary>
		/// Creates a file whose name follows the convention
		/// "[<paramref name="prefix"/>]{TimeStamp }[<paramref name="suffix"/>]",
		/// returns tick count, and a new instance of this directory. Use the tick count
		/// or the new instance to gain access to the file for any future operation.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="ticks">The tick count of the created file.</param>
		/// <param name="file">The information on the file.</param>
		/// <param name="prefix">Optional prefix for the file name.</param>
		/// <param name="suffix">Optional suffix for the file name.</param>
		/// <returns>A new <c>DirectoryInfo</c> instance for the current directory.</returns>
		public static System.IO.DirectoryInfo CreateTimeStampedFile(this System.IO.DirectoryInfo source, out long ticks, out System.IO.FileInfo file, string prefix = null, string suffix = null)
		{
			do
			{
				ticks = System.DateTime.Now.Ticks;
				file  = source.GetFile (prefix + Helpers.FormatTicks (ticks) + suffix);
			}
			while (file.Exists);

			// The file is created only after the loop has found a name that no existing file uses.
			file = file.EnsureExists ();

			return source.Clone ();
		}

		/// <summary>
		/// Creates a subdirectory whose name follows the convention
		/// "[<paramref name="prefix"/>]{TimeStamp }[<paramref name="suffix"/>]".
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="prefix">Optional prefix for the subdirectory name.</param>
		/// <param name="suffix">Optional suffix for the subdirectory name.</param>
		/// <returns>The information on the created subdirectory.</returns>
		public static System.IO.DirectoryInfo CreateTimeStampedSubdirectory(this System.IO.DirectoryInfo source, string prefix = null, string suffix = null)
		{
			long ticks;
			return source.CreateTimeStampedSubdirectory (out ticks, prefix, suffix);
		}

		/// <summary>
		/// Creates a subdirectory whose name follows the convention
		/// "[<paramref name="prefix"/>]{TimeStamp }[<paramref name="suffix"/>]".
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="subdirectory">The information on the subdirectory.</param>
		/// <param name="prefix">Optional prefix for the subdirectory name.</param>
		/// <param name="suffix">Optional suffix for the subdirectory name.</param>
		/// <returns>A new <c>DirectoryInfo</c> instance for the current directory.</returns>
		public static System.IO.DirectoryInfo CreateTimeStampedSubdirectory(this System.IO.DirectoryInfo source, out System.IO.DirectoryInfo subdirectory, string prefix = null, string suffix = null)
		{
			long ticks;
			return source.CreateTimeStampedSubdirectory (out ticks, out subdirectory, prefix, suffix);
		}

		/// <summary>
		/// Creates a file whose name follows the convention
		/// "[<paramref name="prefix"/>]{TimeStamp }[<paramref name="suffix"/>]".
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="prefix">Optional prefix for the file name.</param>
		/// <param name="suffix">Optional suffix for the file name.</param>
		/// <returns>The information on the created file.</returns>
		public static System.IO.FileInfo CreateTimeStampedFile(this System.IO.DirectoryInfo source, string prefix = null, string suffix = null)
		{
			long ticks;
			return source.CreateTimeStampedFile (out ticks, prefix, suffix);
		}

		/// <summary>
		/// Creates a file whose name follows the convention
		/// "[<paramref name="prefix"/>]{TimeStamp }[<paramref name="suffix"/>]".
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="file">The information on the file.</param>
		/// <param name="prefix">Optional prefix for the file name.</param>
		/// <param name="suffix">Optional suffix for the file name.</param>
		/// <returns>A new <c>DirectoryInfo</c> instance for the current directory.</returns>
		public static System.IO.DirectoryInfo CreateTimeStampedFile(this System.IO.DirectoryInfo source, out System.IO.FileInfo file, string prefix = null, string suffix = null)
		{
			long ticks;
			return source.CreateTimeStampedFile (out ticks, out file, prefix, suffix);
		}

		/// <summary>
		/// Creates a subdirectory whose name follows the convention
		/// "[<paramref name="prefix"/>]{index} [<paramref name="suffix"/>]",
		/// returns the numeric index used, and the created subdirectory.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="index">The numbering index that was used for the subdirectory name.</param>
		/// <param name="prefix">Optional prefix for the subdirectory name.</param>
		/// <param name="suffix">Optional suffix for the subdirectory name.</param>
		/// <param name="escaped">
		/// <c>true</c> if prefix and suffix should be used as-is, else they are considered to
		/// be regular <see cref="System.String"/> instances whose characters should be escaped
		/// as needed to create a regular expression.
		/// </param>
		/// <returns>The information on the created subdirectory.</returns>
		public static System.IO.DirectoryInfo CreateIndexedSubdirectory(this System.IO.DirectoryInfo source, out int index, string prefix = null, string suffix = null, bool escaped = false)
		{
			System.IO.DirectoryInfo subdirectory;
			source.CreateIndexedSubdirectory (out index, out subdirectory, prefix, suffix, escaped);
			return subdirectory;
		}

		/// <summary>
		/// Creates a subdirectory whose name follows the convention
		/// "[<paramref name="prefix"/>]{index} [<paramref name="suffix"/>]",
		/// returns the numeric index used, and a new instance of this directory.
		/// Use the index or the new instance to gain access to the subdirectory
		/// for any future operation.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="index">The numbering index that was used for the subdirectory name.</param>
		/// <param name="subdirectory">The information on the subdirectory.</param>
		/// <param name="prefix">Optional prefix for the subdirectory name.</param>
		/// <param name="suffix">Optional suffix for the subdirectory name.</param>
		/// <param name="escaped">
		/// <c>true</c> if prefix and suffix should be used as-is, else they are considered to
		/// be regular <see cref="System.String"/> instances whose characters should be escaped
		/// as needed to create a regular expression.
		/// </param>
		/// <returns>A new <c>DirectoryInfo</c> instance for the current directory.</returns>
		public static System.IO.DirectoryInfo CreateIndexedSubdirectory(this System.IO.DirectoryInfo source, out int index, out System.IO.DirectoryInfo subdirectory, string prefix = null, string suffix = null, bool escaped = false)
		{
			subdirectory = source.GetIndexedSubdirectory (out index, prefix, suffix, escaped).EnsureExists ();
			return source.Clone ();
		}

		/// <summary>
		/// Creates a file whose name follows the convention
		/// "[<paramref name="prefix"/>]{index} [<paramref name="suffix"/>]",
		/// returns the numeric index used, and the created file.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="index">The numbering index that was used for the file name.</param>
		/// <param name="prefix">Optional prefix for the file name.</param>
		/// <param name="suffix">Optional suffix for the file name.</param>
		/// <param name="escaped">
		/// <c>true</c> if prefix and suffix should be used as-is, else they are considered to
		/// be regular <see cref="System.String"/> instances whose characters should be escaped
		/// as needed to create a regular expression.
		/// </param>
		/// <returns>The information on the created file.</returns>
		public static System.IO.FileInfo CreateIndexedFile(this System.IO.DirectoryInfo source, out int index, string prefix = null, string suffix = null, bool escaped = false)
		{
			System.IO.FileInfo file;
			source.CreateIndexedFile (out index, out file, prefix, suffix, escaped);
			return file;
		}

		/// <summary>
		/// Creates a file whose name follows the convention
		/// "[<paramref name="prefix"/>]{index} [<paramref name="suffix"/>]",
		/// returns the numeric index used, and a new instance of this directory.
		/// Use the index or the new instance to gain access to the file
		/// for any future operation.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="index">The numbering index that was used for the file name.</param>
		/// <param name="file">The information on the file.</param>
		/// <param name="prefix">Optional prefix for the file name.</param>
		/// <param name="suffix">Optional suffix for the file name.</param>
		/// <param name="escaped">
		/// <c>true</c> if prefix and suffix should be used as-is, else they are considered to
		/// be regular <see cref="System.String"/> instances whose characters should be escaped
		/// as needed to create a regular expression.
		/// </param>
		/// <returns>A new <c>DirectoryInfo</c> instance for the current directory.</returns>
		public static System.IO.DirectoryInfo CreateIndexedFile(this System.IO.DirectoryInfo source, out int index, out System.IO.FileInfo file, string prefix = null, string suffix = null, bool escaped = false)
		{
			file = source.GetIndexedFile (out index, prefix, suffix, escaped).EnsureExists ();
			return source.Clone ();
		}

		/// <summary>
		/// Creates a subdirectory whose name follows the convention
		/// "[<paramref name="prefix"/>]{index} [<paramref name="suffix"/>]",
		/// and where "index" is the smallest unused number. This numering index.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="prefix">Optional prefix for the subdirectory name.</param>
		/// <param name="suffix">Optional suffix for the subdirectory name.</param>
		/// <param name="escaped">
		/// <c>true</c> if prefix and suffix should be used as-is, else they are considered to
		/// be regular <see cref="System.String"/> instances whose characters should be escaped
		/// as needed to create a regular expression.
		/// </param>
		/// <returns>The information on the created subdirectory.</returns>
		public static System.IO.DirectoryInfo CreateIndexedSubdirectory(this System.IO.DirectoryInfo source, string prefix = null, string suffix = null, bool escaped = false)
		{
			int index;
			return source.CreateIndexedSubdirectory (out index, prefix, suffix, escaped);
		}

		/// <summary>
		/// Creates a subdirectory whose name follows the convention
		/// "[<paramref name="prefix"/>]{index} [<paramref name="suffix"/>]",
		/// and where "index" is the smallest unused number. This numering index.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="subdirectory">The information on the subdirectory.</param>
		/// <param name="prefix">Optional prefix for the subdirectory name.</param>
		/// <param name="suffix">Optional suffix for the subdirectory name.</param>
		/// <param name="escaped">
		/// <c>true</c> if prefix and suffix should be used as-is, else they are considered to
		/// be regular <see cref="System.String"/> instances whose characters should be escaped
		/// as needed to create a regular expression.
		/// </param>
		/// <returns>A new <c>DirectoryInfo</c> instance for the current directory.</returns>
		public static System.IO.DirectoryInfo CreateIndexedSubdirectory(this System.IO.DirectoryInfo source, out System.IO.DirectoryInfo subdirectory, string prefix = null, string suffix = null, bool escaped = false)
		{
			int index;
			return source.CreateIndexedSubdirectory (out index, out subdirectory, prefix, suffix, escaped);
		}

		/// <summary>
		/// Creates a file whose name follows the convention
		/// "[<paramref name="prefix"/>]{index} [<paramref name="suffix"/>]",
		/// and where "index" is the smallest unused number.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="prefix">Optional prefix for the file name.</param>
		/// <param name="suffix">Optional suffix for the file name.</param>
		/// <param name="escaped">
		/// <c>true</c> if prefix and suffix should be used as-is, else they are considered to
		/// be regular <see cref="System.String"/> instances whose characters should be escaped
		/// as needed to create a regular expression.
		/// </param>
		/// <returns>The information on the created file.</returns>
		public static System.IO.FileInfo CreateIndexedFile(this System.IO.DirectoryInfo source, string prefix = null, string suffix = null, bool escaped = false)
		{
			int index;
			return source.CreateIndexedFile (out index, prefix, suffix, escaped);
		}

		/// <summary>
		/// Creates a file whose name follows the convention
		/// "[<paramref name="prefix"/>]{index} [<paramref name="suffix"/>]",
		/// and where "index" is the smallest unused number.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="file">The information on the file.</param>
		/// <param name="prefix">Optional prefix for the file name.</param>
		/// <param name="suffix">Optional suffix for the file name.</param>
		/// <param name="escaped">
		/// <c>true</c> if prefix and suffix should be used as-is, else they are considered to
		/// be regular <see cref="System.String"/> instances whose characters should be escaped
		/// as needed to create a regular expression.
		/// </param>
		/// <returns>A new <c>DirectoryInfo</c> instance for the current directory.</returns>
		public static System.IO.DirectoryInfo CreateIndexedFile(this System.IO.DirectoryInfo source, out System.IO.FileInfo file, string prefix = null, string suffix = null, bool escaped = false)
		{
			int index;
			return source.CreateIndexedFile (out index, out file, prefix, suffix, escaped);
		}

		/// <summary>
		/// Extracts the indexes from the file names.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="prefix">Optional prefix for the file name.</param>
		/// <param name="suffix">Optional suffix for the file name.</param>
		/// <param name="escaped">
		/// <c>true</c> if prefix and suffix should be used as-is, else they are considered to
		/// be regular <see cref="System.String"/> instances whose characters should be escaped
		/// as needed to create a regular expression.
		/// </param>
		/// <returns>All the found numeric indexes.</returns>
		public static IEnumerable<int> ExtractFileIndexes(this System.IO.DirectoryInfo source, string prefix = null, string suffix = null, bool escaped = false)
		{
			return source.EnumerateFiles ().Select (f => f.Name).ExtractInt (prefix, suffix, escaped);
		}

		public static System.IO.DirectoryInfo CreateSubdirectorySafe(this System.IO.DirectoryInfo source, string subdirectoryName)
		{
			System.IO.DirectoryInfo subdirectory;
			source.CreateSubdirectorySafe (out subdirectory, subdirectoryName);
			return subdirectory;
		}

		/// <summary>
		/// Called to safely create a subdirectory. The subdirectory is created if it does
		/// not already exist.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="subdirectory">The subdirectory.</param>
		/// <param name="subdirectoryName">Name of the subdirectory.</param>
		/// <returns>A new <c>DirectoryInfo</c> instance for the current directory.</returns>
		public static System.IO.DirectoryInfo CreateSubdirectorySafe(this System.IO.DirectoryInfo source, out System.IO.DirectoryInfo subdirectory, string subdirectoryName)
		{
			subdirectory = source.GetSubdirectory (subdirectoryName).EnsureExists ();
			return source.Clone ();
		}

		/// <summary>
		/// Creates the file as a child of this directory.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="fileName">The name of the file to be created.</param>
		/// <returns>The information on the created file.</returns>
		public static System.IO.FileInfo CreateFileSafe(this System.IO.DirectoryInfo source, string fileName)
		{
			System.IO.FileInfo file;
			source.CreateFileSafe (out file, fileName);
			return file;
		}

		/// <summary>
		/// Creates the file as a child of this directory.
		/// </summary>
		/// <param name="source">The source directory.</param>
		/// <param name="file">The file to be created.</param>
		/// <param name="fileName">The name of the file to be created.</param>
		/// <returns>A new <c>DirectoryInfo</c> instance for the current directory.</returns>
		public static System.IO.DirectoryInfo CreateFileSafe(this System.IO.DirectoryInfo source, out System.IO.FileInfo file, string fileName)
		{
			file = source.GetFile (fileName).EnsureExists ();
			return source.Clone ();
		}

		private static System.IO.DirectoryInfo GetGuidDSubdirectory(this System.IO.DirectoryInfo source, out System.Guid guid, string prefix, string suffix)
		{
			return new System.IO.DirectoryInfo (source.GetGuidDSubpath (out guid, prefix, suffix));
		}

		private static System.IO.FileInfo GetGuidDFile(this System.IO.DirectoryInfo source, out System.Guid guid, string prefix, string suffix)
		{
			return new System.IO.FileInfo (source.GetGuidDSubpath (out guid, prefix, suffix));
		}

		private static string GetGuidDSubpath(this System.IO.DirectoryInfo source, out System.Guid guid, string prefix, string suffix)
		{
			prefix = prefix ?? string.Empty;
			suffix = suffix ?? string.Empty;

			guid = System.Guid.NewGuid ();

			// The "D" format gives the hyphenated 36-character form, for example
			// 3f2504e0-4f89-11d3-9a0c-0305e82c3301, with no braces.
			string name = prefix + guid.ToString ("D") + suffix;
			return source.GetSubpath (name);
		}
		private static System.IO.DirectoryInfo GetIndexedSubdirectory(this System.IO.DirectoryInfo source, out int index, string prefix, string suffix, bool escaped)
		{
			return new System.IO.DirectoryInfo (source.GetIndexedSubdirectoryPath (out index, prefix, suffix, escaped));
		}

		private static System.IO.FileInfo GetIndexedFile(this System.IO.DirectoryInfo source, out int index, string prefix, string suffix, bool escaped)
		{
			return new System.IO.FileInfo (source.GetIndexedFilePath (out index, prefix, suffix, escaped));
		}

		private static string GetIndexedSubdirectoryPath(this System.IO.DirectoryInfo source, out int index, string prefix, string suffix, bool escaped)
		{
			// Only subdirectory names are read here, so a file with a matching name does not push
			// the index up.
			var existingNames = source.EnumerateDirectories ().Select (dir => dir.Name);
			return source.GetIndexedSubpath (out index, existingNames, prefix, suffix, escaped);
		}

		private static string GetIndexedFilePath(this System.IO.DirectoryInfo source, out int index, string prefix, string suffix, bool escaped)
		{
			var existingNames = source.EnumerateFiles ().Select (dir => dir.Name);
			return source.GetIndexedSubpath (out index, existingNames, prefix, suffix, escaped);
		}

		/// <summary>
		/// The index is one more than the highest number found among matching names, not the first
		/// gap. For example, names "log1", "log2" and "log7" with prefix "log" give 8. With no
		/// match the index is 1.
		/// </summary>
		private static string GetIndexedSubpath(this System.IO.DirectoryInfo source, out int index, IEnumerable<string> existingNames, string prefix, string suffix, bool escaped)
		{
			prefix = prefix ?? string.Empty;
			suffix = suffix ?? string.Empty;

			// We need to ensure that we actually check on the file system!
			source.EnsureExists ();

			// A name only counts when the prefix, the digits and the suffix make up the whole
			// name, because the pattern is anchored with ^ and $. The match ignores case, so
			// "LOG3" counts for prefix "log".
			var regex         = Helpers.NumberExtractorRegex (prefix, suffix, escaped);
			var usedIndexes   = Helpers.ExtractInt (existingNames, regex);

			// Max is only called when Any is true, because Max throws on an empty sequence. Both
			// calls run the query again, so the directory is enumerated twice.
			index = (usedIndexes.Any () ? (usedIndexes.Max () + 1) : 1);

			// The index is written with the current culture's ToString, while the ticks in
			// FormatTicks use the invariant culture.
			string name = prefix + index.ToString () + suffix;
			return source.GetSubpath (name);
		}

		private static IEnumerable<int> ExtractInt(this IEnumerable<string> names, string prefix, string suffix, bool escaped)
		{
			prefix = prefix ?? string.Empty;
			suffix = suffix ?? string.Empty;

			var regex = Helpers.NumberExtractorRegex (prefix, suffix, escaped);

			return Helpers.ExtractInt (names, regex);
		}

		private static System.IO.DirectoryInfo Clone(this System.IO.DirectoryInfo source)
		{
			return new System.IO.DirectoryInfo (source.FullName);
		}

		private static class Helpers
		{
			public static IEqualityComparer<string> NameComparer
			{
				get
				{
					// Paths are compared with the invariant culture and ignoring case, so "C:\A"
					// and "c:\a" are treated as the same directory.
					return System.StringComparer.InvariantCultureIgnoreCase;
				}
			}

			public static string FormatTicks(long ticks)
			{
				return ticks.ToString (System.Globalization.CultureInfo.InvariantCulture);
			}

			public static string FormattedTicks
			{
				get
				{
					return Helpers.FormatTicks (System.DateTime.Now.Ticks);
				}
			}

			/// <summary>
			/// When escaped is false, regex characters in the prefix and suffix count as literal
			/// text. For example, "a.b" then matches only a dot, not any character. When escaped is
			/// true, the caller's text is used as a pattern as it stands.
			/// </summary>
			public static Regex NumberExtractorRegex(string prefix, string suffix, bool escaped)
			{
				if (escaped == false)
				{
					prefix = System.Text.RegularExpressions.Regex.Escape (prefix);
					suffix = System.Text.RegularExpressions.Regex.Escape (suffix);
				}

				var buffer = new System.Text.StringBuilder ("^");

				buffer.Append (prefix);
				// Group 1 holds the digits, and ExtractInt and ExtractLong read their number from
				// it.
				buffer.Append (@"(\d+)");
				buffer.Append (suffix);
				buffer.Append ('$');

				return new Regex (buffer.ToString (), RegexOptions.IgnoreCase);
			}

			public static int? ExtractInt(string value, Regex extractor)
			{
				var match = extractor.Match (value);

				if (match.Success == false)
				{
					return null;
				}

				// int.Parse throws OverflowException for a digit run longer than int can hold,
				// such as "99999999999". One such name makes the whole index lookup fail.
				return int.Parse (match.Groups[1].Value);
			}

			public static long? ExtractLong(string value, Regex extractor)
			{
				var match = extractor.Match (value);

				if (match.Success == false)
				{
					return null;
				}

				return long.Parse (match.Groups[1].Value);
			}

			public static IEnumerable<int> ExtractInt(IEnumerable<string> values, Regex extractor)
			{
				// Names that do not match the pattern are dropped, and only the parsed numbers are
				// kept. The result is lazy, so the regex runs again on each enumeration.
				return values.Select (v => Helpers.ExtractInt (v, extractor)).Where (i => i.HasValue).Select (i => i.Value);
			}

			public static IEnumerable<long> ExtractLong(IEnumerable<string> values, Regex extractor)
			{
				return values.Select (v => Helpers.ExtractLong (v, extractor)).Where (i => i.HasValue).Select (i => i.Value);
			}

			public static System.IO.DirectoryInfo Create(System.IO.DirectoryInfo source)
			{
				if (source.Exists == false)
				{
					// The work goes through a fresh instance so that Exists and other cached state
					// read from the file system now, not from an older snapshot.
					source.Clone ().Create ();
					// The return is another fresh instance, so the caller sees the directory as
					// existing. The original instance may still report Exists as false.
					return source.Clone ();
				}
				else
				{
					return source;
				}
			}

			public static System.IO.DirectoryInfo Delete(System.IO.DirectoryInfo source, bool recursive)
			{
				if (source.Exists)
				{
					source.Clone ().Delete (recursive);
					return source.Clone ();
				}
				else
				{
					return source;
				}
			}

			public static System.Tuple<System.IO.DirectoryInfo, System.IO.DirectoryInfo> MoveTo(System.IO.DirectoryInfo source, string destinationPath)
			{
				System.IO.DirectoryInfo destination;

				if (Helpers.NameComparer.Equals (source.FullName, destinationPath))
				{
					destination = source;
				}
				else
				{
					destination = new System.IO.DirectoryInfo (destinationPath);

					if (source.Exists)
					{
						// The destination's parent is created first, because DirectoryInfo.MoveTo
						// needs it to exist. A root destination has a null Parent here.
						destination.Parent.EnsureExists ();

						source.Clone ().MoveTo (destinationPath);
						source = source.Clone ();
					}
				}

				return System.Tuple.Create (source, destination);
			}

			/// <summary>
			/// Only UnauthorizedAccessException is retried, with a pause of 10 ms between tries.
			/// Any other exception goes straight to the caller. A retries value below 1 is raised
			/// to 1. The last failure is rethrown with its original stack.
			/// </summary>
			public static T RetryUnauthorizedAccess<T>(System.Func<T> func, int retries = 10)
			{
				// Because the file system is going to be very busy with indexing and all sorts
				// of anti-virus scans, when running parallel unit tests, we'll implement a kind
				// of "try 10 times" with a pause of 10 ms between each "shot"...

				retries = System.Math.Max (retries, 1);

				// The counter runs down from retries, so attempt 1 is the final try and its
				// exception is rethrown.
				for (int attempt = retries; attempt > 0; attempt--)
				{
					try
					{
						return func ();
					}
					catch (System.UnauthorizedAccessException)
					{
						if (attempt == 1)
						{
							throw;
						}
						else
						{
							System.Threading.Thread.Sleep (10);
							continue;
						}
					}
				}

				// This won't even be executed, but the C# compiler doesn't understand that...

				return default (T);
			}
		}
	}
}
