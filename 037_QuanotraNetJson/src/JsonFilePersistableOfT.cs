/*
 * Lets an item be its own payload: saving serializes the instance, and loading returns the payload
 * unchanged.
 */
using System.Text.Json.Nodes;

#nullable disable

namespace Quanotra.Net.Json;

public abstract class JsonFilePersistable<T> : IJsonFilePersistable<T, T>
		where T : JsonFilePersistable<T>
{
	public virtual object GetState()
	{
		return this;
	}

	public T GetSavePayload()
	{
		return (T)this;
	}

	public T Configure(T payload)
	{
		return payload;
	}

}
