namespace Quanotra
{
	/// <summary>
	/// The <c>FileInfoExtensions</c> class defines extension methods for the
	/// <see cref="System.IO.FileInfo"/> class, the file counterparts of
	/// <see cref="DirectoryInfoExtensions"/>.
	/// </summary>
	public static class FileInfoExtensions
	{
		/// <summary>
		/// Ensures that this file exists, creating an empty file and its directories as needed.
		/// </summary>
		/// <returns>A new instance of the file.</returns>
		public static System.IO.FileInfo EnsureExists(this System.IO.FileInfo source)
		{
			if (source.Exists == false)
			{
				source.Directory.EnsureExists ();
				System.IO.File.Open (source.FullName, System.IO.FileMode.OpenOrCreate).Dispose ();
			}

			return new System.IO.FileInfo (source.FullName);
		}

		/// <summary>
		/// Deletes this file if it exists.
		/// </summary>
		/// <returns>A new instance of the file.</returns>
		public static System.IO.FileInfo DeleteSafe(this System.IO.FileInfo source)
		{
			System.IO.File.Delete (source.FullName);
			return new System.IO.FileInfo (source.FullName);
		}

		/// <summary>
		/// Moves this file to the destination path. An existing destination file is replaced if
		/// <paramref name="overwrite"/> is <c>true</c>, else an exception is thrown.
		/// </summary>
		/// <returns>A new instance for the source path.</returns>
		public static System.IO.FileInfo MoveSafe(this System.IO.FileInfo source, out System.IO.FileInfo destination, string destinationPath, bool overwrite)
		{
			return source.Transfer (out destination, destinationPath, overwrite, move: true);
		}

		/// <summary>
		/// Copies this file to the destination path. An existing destination file is replaced if
		/// <paramref name="overwrite"/> is <c>true</c>, else an exception is thrown.
		/// </summary>
		/// <returns>This instance of the file.</returns>
		public static System.IO.FileInfo CopySafe(this System.IO.FileInfo source, out System.IO.FileInfo destination, string destinationPath, bool overwrite)
		{
			return source.Transfer (out destination, destinationPath, overwrite, move: false);
		}

		private static System.IO.FileInfo Transfer(this System.IO.FileInfo source, out System.IO.FileInfo destination, string destinationPath, bool overwrite, bool move)
		{
			if (System.StringComparer.InvariantCultureIgnoreCase.Equals (source.FullName, destinationPath))
			{
				destination = source;
				return source;
			}

			destination = new System.IO.FileInfo (destinationPath);
			destination.Directory.EnsureExists ();

			if (move)
			{
				if (overwrite)
				{
					destination.DeleteSafe ();
				}

				System.IO.File.Move (source.FullName, destinationPath);
			}
			else
			{
				System.IO.File.Copy (source.FullName, destinationPath, overwrite);
			}

			destination = new System.IO.FileInfo (destinationPath);
			return new System.IO.FileInfo (source.FullName);
		}
	}
}
