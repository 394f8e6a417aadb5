using System;

#nullable disable

namespace Quanotra.Net.Json
{
	/// <summary>
	/// The <see cref="EventArgs"/> class for <see cref="JsonFilePersistence{T}"/>
	/// events.
	/// </summary>
	/// <typeparam name="TRepo">The type of the handled repository.</typeparam>
	public class RepositorySwitchEventArgs<TRepo> : System.EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RepositorySwitchEventArgs{TRepo}"/> class.
		/// </summary>
		/// <param name="repository">The repository.</param>
		public RepositorySwitchEventArgs(TRepo repository)
		{
			// Holds the incoming item for CurrentAdding and the outgoing one for CurrentRemoved.
			this.Repository = repository;
		}

		/// <summary>
		/// Gets the repository.
		/// </summary>
		public TRepo Repository { get; }
	}
}
