using System;
using System.IO;
using System.Text.Json;

#nullable disable

namespace Quanotra.Net.Json;

/// <summary>
/// Constructs instances of <see cref="JsonFilePersistence{T}"/>.
/// </summary>
public static class JsonFilePersistence
{
	/// <summary>Loads a persisted object from its JSON file representation.</summary>
	/// <typeparam name="TItem">The type of the root item.</typeparam>
	/// <param name="path">The path to the JSON file system.</param>
	/// <param name="jsonSupport">The json deserialization options.</param>
	/// <returns>The <see cref="JsonFilePersistence{T}"/>.</returns>
	/// <exception cref="System.ArgumentNullException">path</exception>
	/// <exception cref="System.InvalidOperationException">Deserialization failure</exception>
	public static JsonFilePersistence<TItem> Load<TItem>(string path, IJsonSupport jsonSupport)
		where TItem : class, IJsonFilePersistable<TItem, TItem>
	{
		if (path is null)
		{
			throw new ArgumentNullException(nameof(path));
		}

		if (jsonSupport is null)
		{
			throw new System.ArgumentNullException(nameof(jsonSupport));
		}

		// A JSON literal null deserializes to null rather than throwing, hence the check below;
		// missing files and malformed JSON surface as the IO and JsonException thrown here.
		TItem current = JsonSerializer.Deserialize<TItem>(
			utf8Json: File.ReadAllBytes(path),
			options: jsonSupport.DeserializerOptions);

		if (current is null)
		{
			throw new System.InvalidOperationException("Deserialization failure");
		}

		// Returns the single-parameter subclass, unlike the other loaders.
		return JsonFilePersistence.Create1(current, path, jsonSupport);
	}

	/// <summary>Loads a persisted object from its JSON file representation or
	/// creates a new instance if it does not exist.</summary>
	/// <typeparam name="TItem">The type of the root item.</typeparam>
	/// <param name="path">The path to the JSON file system.</param>
	/// <param name="jsonSupport">The json deserialization options.</param>
	/// <param name="factory">A factory creating a new instance of an item.</param>
	/// <returns>The <see cref="JsonFilePersistence{T}"/>.</returns>
	/// <exception cref="System.ArgumentNullException">path</exception>
	/// <exception cref="System.InvalidOperationException">Deserialization failure</exception>
	public static JsonFilePersistence<TItem, TItem> LoadOrCreate<TItem>(
		string path,
		IJsonSupport jsonSupport,
		System.Func<TItem> factory)
		where TItem : class, IJsonFilePersistable<TItem, TItem>
	{
		if (path is null)
		{
			throw new ArgumentNullException(nameof(path));
		}

		if (jsonSupport is null)
		{
			throw new System.ArgumentNullException(nameof(jsonSupport));
		}

		if (factory is null)
		{
			throw new System.ArgumentNullException(nameof(factory));
		}

		// A missing file yields a fresh item without writing anything; the file appears only on
		// the first Save that sees a change.
		if (!File.Exists(path))
		{
			return JsonFilePersistence.Create<TItem, TItem>(factory(), path, jsonSupport);
		}

		TItem current = JsonSerializer.Deserialize<TItem>(
			utf8Json: File.ReadAllBytes(path),
			options: jsonSupport.DeserializerOptions);

		if (current is null)
		{
			throw new System.InvalidOperationException("Deserialization failure");
		}

		return JsonFilePersistence.Create<TItem, TItem>(current, path, jsonSupport);
	}

	/// <summary>Loads a persisted object from its JSON file representation.</summary>
	/// <typeparam name="TItem">The type of the root item.</typeparam>
	/// <typeparam name="TPayload">The type of the payload.</typeparam>
	/// <param name="factory">A factory turning the payload into an item.</param>
	/// <param name="path">The path to the JSON file system.</param>
	/// <param name="jsonSupport">The json deserialization options.</param>
	/// <returns>The <see cref="JsonFilePersistence{T}"/>.</returns>
	/// <exception cref="System.ArgumentNullException">path</exception>
	/// <exception cref="System.InvalidOperationException">Deserialization failure</exception>
	public static JsonFilePersistence<TItem, TPayload> Load<TItem, TPayload>(
		System.Func<TPayload, TItem> factory,
		string path,
		IJsonSupport jsonSupport)
		where TItem : class, IJsonFilePersistable<TItem, TPayload>
		where TPayload : class
	{
		if (path is null)
		{
			throw new ArgumentNullException(nameof(path));
		}

		if (jsonSupport is null)
		{
			throw new System.ArgumentNullException(nameof(jsonSupport));
		}

		if (factory is null)
		{
			throw new System.ArgumentNullException(nameof(factory));
		}

		TPayload payload = JsonSerializer.Deserialize<TPayload>(
			utf8Json: File.ReadAllBytes(path),
			options: jsonSupport.DeserializerOptions);

		if (payload is null)
		{
			throw new System.InvalidOperationException("Deserialization failure");
		}

		// The factory result is checked for null by Create, which throws ArgumentNullException
		// rather than InvalidOperationException.
		return JsonFilePersistence.Create<TItem, TPayload>(factory(payload), path, jsonSupport);
	}

	/// <summary>Creates a new persisted object from the item.</summary>
	/// <typeparam name="TItem">The type of the root item.</typeparam>
	/// <param name="item">The item.</param>
	/// <param name="path">The path to the JSON file system.</param>
	/// <param name="jsonSupport">The json deserialization options.</param>
	/// <returns>The <see cref="JsonFilePersistence{T}"/>.</returns>
	/// <exception cref="System.ArgumentNullException">
	/// item
	/// or
	/// path
	/// </exception>
	public static JsonFilePersistence<TItem, TItem> Create<TItem>(TItem item, string path, IJsonSupport jsonSupport)
		where TItem : class, IJsonFilePersistable<TItem, TItem>
	{
		if (item is null)
		{
			throw new ArgumentNullException(nameof(item));
		}

		if (path is null)
		{
			throw new ArgumentNullException(nameof(path));
		}

		if (jsonSupport is null)
		{
			throw new System.ArgumentNullException(nameof(jsonSupport));
		}

		return JsonFilePersistence.Create<TItem, TItem>(item, path, jsonSupport);
	}

	/// <summary>Creates a new persisted object from the item.</summary>
	/// <typeparam name="TItem">The type of the root item.</typeparam>
	/// <typeparam name="TPayload">The type of the payload.</typeparam>
	/// <param name="item">The item.</param>
	/// <param name="path">The path to the JSON file system.</param>
	/// <param name="jsonSupport">The json deserialization options.</param>
	/// <returns>The <see cref="JsonFilePersistence{T}"/>.</returns>
	/// <exception cref="System.ArgumentNullException">
	/// item
	/// or
	/// path
	/// </exception>
	public static JsonFilePersistence<TItem, TPayload> Create<TItem, TPayload>(TItem item, string path, IJsonSupport jsonSupport)
		where TItem : class, IJsonFilePersistable<TItem, TPayload>
		where TPayload : class
	{
		if (item is null)
		{
			throw new ArgumentNullException(nameof(item));
		}

		if (path is null)
		{
			throw new ArgumentNullException(nameof(path));
		}

		if (jsonSupport is null)
		{
			throw new System.ArgumentNullException(nameof(jsonSupport));
		}

		return new JsonFilePersistence<TItem, TPayload>(item, path, jsonSupport);
	}

	/// <summary>Creates a new persisted object from the item.</summary>
	/// <typeparam name="TItem">The type of the root item.</typeparam>
	/// <param name="item">The item.</param>
	/// <param name="path">The path to the JSON file system.</param>
	/// <param name="jsonSupport">The json deserialization options.</param>
	/// <returns>The <see cref="JsonFilePersistence{T}"/>.</returns>
	private static JsonFilePersistence<TItem> Create1<TItem>(TItem item, string path, IJsonSupport jsonSupport)
		where TItem : class, IJsonFilePersistable<TItem, TItem>
	{
		if (item is null)
		{
			throw new ArgumentNullException(nameof(item));
		}

		if (path is null)
		{
			throw new ArgumentNullException(nameof(path));
		}

		if (jsonSupport is null)
		{
			throw new System.ArgumentNullException(nameof(jsonSupport));
		}

		return new JsonFilePersistence<TItem>(item, path, jsonSupport);
	}
}
