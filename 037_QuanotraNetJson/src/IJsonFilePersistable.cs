using System;

#nullable disable

namespace Quanotra.Net.Json;

/// <summary>This interface is implemented by classes that want to
/// save portions of themselves in a JSON file.</summary>
/// <typeparam name="TItem">The type of the item which serves
/// as the container for the data to deserialize.</typeparam>
/// <typeparam name="TPayload">The type of the object which actually contains the data.</typeparam>
/// <remarks>See <see cref="JsonFilePersistable{TElement}"/> for details.</remarks>
public interface IJsonFilePersistable<TItem, TPayload>
	where TItem : class, IJsonFilePersistable<TItem, TPayload>
	where TPayload : class
{

	/// <summary>
	/// Gets the state which is to be compared in <see cref="JsonFilePersistence"/> in order to decide
	/// whether the item needs to be resaved or not.
	/// </summary>
	/// <returns>The state.</returns>
	/// <remarks>If this method is not overriden, the <see cref="GetState"/> will return the item itself,
	/// and the <see cref="object.Equals(object)"/> method will be used instead.</remarks>
	public abstract object GetState();

	/// <summary>Gets the save payload.</summary>
	/// <returns>The payload.</returns>
	public abstract TPayload GetSavePayload();

	/// <summary>
	/// Configures this JsonFilePersistable instance.
	/// </summary>
	/// <param name="payload">The payload.</param>
	/// <returns>The configured object.</returns>
	public abstract TItem Configure(TPayload payload);

	/// <summary>
	/// Determines whether the state of this instance changed.
	/// </summary>
	/// <param name="state">The old state.</param>
	/// <returns>
	///   <c>true</c> if the state of this instance changed; otherwise, <c>false</c>.
	/// </returns>
	public bool HasChanged(object state)
	{
		// The default implementation compares the current state against the given snapshot, so an
		// implementer only has to make GetState return a value whose Equals reflects every field
		// worth saving.
		return JsonFilePersistable.HasChanged(GetState(), state);
	}
}
