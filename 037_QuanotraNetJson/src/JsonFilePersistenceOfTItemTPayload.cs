using System;
using System.IO;
using System.Text.Json;

#nullable disable

namespace Quanotra.Net.Json;

/// <summary>
/// Persists a <see cref="IJsonFilePersistable{T,T}"/> instance
/// to a JSON file.
/// </summary>
/// <typeparam name="TItem">The type of the persisted item.</typeparam>
/// <typeparam name="TPayload">The type of the payload.</typeparam>
public class JsonFilePersistence<TItem, TPayload>
	where TItem : class, IJsonFilePersistable<TItem, TPayload>
	where TPayload : class
{
	/// <summary>
	/// Guards current, lastSavedState and the event delegates; file IO and serialization run
	/// outside it except for the final write.
	/// </summary>
	private readonly object exclusion = new object();
	private readonly IJsonSupport jsonSupport;
	private readonly string path;
	private EventHandler<RepositorySwitchEventArgs<TItem>> currentAdding;
	private EventHandler<RepositorySwitchEventArgs<TItem>> currentRemoved;
	private TItem current;
	private object lastSavedState;

	/// <summary>
	/// Initializes a new instance of the <see cref="JsonFilePersistence{T,T2}"/> class.
	/// </summary>
	/// <param name="current">The instance to persist.</param>
	/// <param name="path">The path to the JSON persistence file.</param>
	/// <param name="jsonSupport">The json serialisation support.</param>
	/// <exception cref="System.ArgumentNullException">
	/// current
	/// or
	/// path
	/// or
	/// jsonSupport
	/// </exception>
	public JsonFilePersistence(TItem current, string path, IJsonSupport jsonSupport)
	{
		this.current = current ?? throw new ArgumentNullException(nameof(current));
		this.jsonSupport = jsonSupport ?? throw new ArgumentNullException(nameof(jsonSupport));
		this.path = path ?? throw new ArgumentNullException(nameof(path));
		// The initial item counts as already saved, so Save on an unchanged freshly created item
		// writes no file.
		this.lastSavedState = this.Current.GetState();
	}

	/// <summary>
	/// Gets the current item being persisted.
	/// </summary>
	public TItem Current
	{
		get
		{
			return this.current;
		}
	}

	/// <summary>
	/// Raised when the <see cref="Current"/> item is about to change.
	/// </summary>
	public event System.EventHandler<RepositorySwitchEventArgs<TItem>> CurrentAdding
	{
		add
		{
			lock (this.exclusion)
			{
				this.currentAdding += value;
			}
		}
		remove
		{
			lock (this.exclusion)
			{
				this.currentAdding -= value;
			}
		}
	}

	/// <summary>
	/// Raised when the <see cref="Current"/> item was removed.
	/// </summary>
	public event System.EventHandler<RepositorySwitchEventArgs<TItem>> CurrentRemoved
	{
		add
		{
			lock (this.exclusion)
			{
				this.currentRemoved += value;
			}
		}
		remove
		{
			lock (this.exclusion)
			{
				this.currentRemoved -= value;
			}
		}
	}

	/// <summary>
	/// Saves the <see cref="Current"/> item.
	/// </summary>
	/// <exception cref="System.IO.IOException"></exception>
	public void Save()
	{
		TItem current;
		object oldState;

		lock (this.exclusion)
		{
			current = this.Current;
			oldState = this.lastSavedState;
		}

		// The new state is taken before serializing, so a change made during serialization is
		// detected again on the next Save.
		var newState = current.GetState();

		// The comparison uses the snapshot read under the lock, not the field, which another
		// thread may update meanwhile.
		if (current.HasChanged(oldState))
		{
			this.SerializeAndSave(oldState, current, newState);
		}
	}

	/// <summary>
	/// Deletes the json file.
	/// </summary>
	public void Delete()
	{
		File.Delete(this.path);
	}

	/// <summary>
	/// Tries to re-load an item from its file system representation.
	/// </summary>
	/// <param name="allocator">A factory used to allocate an item,
	/// if its file system representation does not exist.</param>
	/// <param name="factory">A factory used to allocate an item, from
	/// its payload, if its file system representation exists.</param>
	/// <returns>
	/// <c>true</c> if the repository was loaded; otherwise <c>false</c>
	/// (basically, the file does not exist).
	/// </returns>
	/// <exception cref="System.ArgumentNullException">
	/// allocator
	/// or
	/// factory
	/// </exception>
	public bool TryLoad(System.Func<TItem> allocator, System.Func<TPayload, TItem> factory)
	{
		if (allocator == null)
		{
			throw new ArgumentNullException(nameof(allocator));
		}

		if (factory == null)
		{
			throw new ArgumentNullException(nameof(factory));
		}

		if (File.Exists(this.path))
		{
			this.Reload(factory);
			return true;
		}
		else
		{
			this.Replace(allocator());
			return false;
		}
	}

	private void Reload(System.Func<TPayload, TItem> factory)
	{
		var repository = JsonFilePersistence.Load(factory, this.path, this.jsonSupport);
		this.Replace(repository.Current);
	}

	private void Replace(TItem current)
	{
		if (current is null)
		{
			throw new ArgumentNullException(nameof(current));
		}

		// Retries until no other swap slipped in between reading the current item and taking the
		// lock.
		do
		{
			var state = current.GetState();
			var comparisonValue = this.current;

			if (this.Update(current, state, comparisonValue))
			{
				break;
			}
		}
		while (true);
	}

	private bool Update(TItem current, object state, TItem comparisonValue)
	{
		if (current == null)
		{
			throw new ArgumentNullException(nameof(current));
		}

		// Unlocked fast check, repeated under the lock before the swap is committed.
		if (this.current == comparisonValue)
		{
			lock (this.exclusion)
			{
				if (this.current == comparisonValue)
				{
					var oldRepository = this.current;
					var newRepository = current;

					// Handlers run inside the lock, so they see the old Current while adding and
					// the new one while removed, and must not block on this instance from another
					// thread.
					this.NotifyRepositoryAdding(newRepository);
					this.current = current;
					// The loaded or allocated item is treated as matching the file, so it is not
					// resaved until it changes.
					this.lastSavedState = state;
					this.NotifyRepositoryRemoved(oldRepository);
					return true;
				}
			}
		}

		return false;
	}

	private void NotifyRepositoryAdding(TItem current)
	{
		this.currentAdding?.Invoke(this, new RepositorySwitchEventArgs<TItem>(current));
	}

	private void NotifyRepositoryRemoved(TItem current)
	{
		this.currentRemoved?.Invoke(this, new RepositorySwitchEventArgs<TItem>(current));
	}

	private void SerializeAndSave(object oldState, TItem current, object newState)
	{
		var directory = Path.GetDirectoryName(this.path);
		if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
		{
			Directory.CreateDirectory(directory);
		}

		var bytes = JsonSerializer.SerializeToUtf8Bytes(current.GetSavePayload(), this.jsonSupport.SerializerOptions);

		// If another Save or a Replace moved lastSavedState since the snapshot, this write is
		// dropped so an older payload never overwrites a newer one.
		if (this.lastSavedState == oldState)
		{
			lock (this.exclusion)
			{
				if (this.lastSavedState == oldState)
				{
					try
					{
						SafeFileWriter.WriteAllBytes(this.path, bytes);
						// Updated only after the write succeeds; on an IOException the old state
						// stays and the next Save retries.
						this.lastSavedState = newState;
					}
					catch (IOException)
					{
						// IO failures are passed on to the caller of Save, with the old state
						// kept.
						throw;
					}
				}
			}
		}
	}
}
