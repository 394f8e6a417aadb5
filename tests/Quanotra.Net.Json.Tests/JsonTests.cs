/*
 * Defines small types and tests for the JSON layer. Items go to a dictionary store saved as
 * items.json under a root folder. Migration strategies rename a property and fill a missing
 * constructor argument. The generic converter handles number keys, a struct with settable
 * properties and the choice of constructor. Unknown properties are skipped only with a strategy,
 * an interface is read through a $type id, and dates and enums are written as text. Read uses the
 * shared JsonSupport deserializer options.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text.Json;
using Quanotra.Net.Json;
using Quanotra.Net.Json.MigrationStrategies;
using Quanotra.Net.Utilities;
using Xunit;

[assembly: ContainsRuntimeTypes]

namespace Quanotra.Net.Json.Tests;

/// <summary>
/// Id serves as the store's key.
/// </summary>
public sealed record Item(string Id, string Name) : IValueId<string>;

public sealed class ItemRepository : DictionaryRepository<string, Item, ItemRepository>
{
	public ItemRepository() { }

	public ItemRepository(IEnumerable<Item> items) : base(items) { }
}

/// <summary>
/// The file name comes from GetFileName, under the root path the provider gives.
/// </summary>
public sealed class ItemStore(IRootPathProvider root) : DictionaryStore<string, Item, ItemRepository>(root, new JsonSupport())
{
	protected override string GetFileName() => "items.json";
}

public sealed record Root(string RootPath) : IRootPathProvider;

public interface IShape { }

/// <summary>
/// This GUID must match the one the interface test encodes.
/// </summary>
[RuntimeType("5b0f3c52-9a53-4d4e-b3c7-0f1f7a6c2d11")]
public sealed class Circle(int radius) : IShape
{
	public int Radius { get; } = radius;
}

/// <summary>Version 2 of a saved type: "title" became "name", and "retries" was added.</summary>
public sealed class Settings(string name, int retries)
{
	public string Name { get; } = name;
	public int Retries { get; } = retries;

	/// <summary>
	/// Each call returns a new Migration.
	/// </summary>
	public static IMigrationStrategy GetMigrationStrategy() => new Migration();

	private sealed class Migration : IMigrationStrategy, IMigrationReadArgument, IMigrationMissingArgument
	{
		public bool CanRenameParameter => true;
		/// <summary>
		/// A renamed property maps to the constructor parameter called name.
		/// </summary>
		public string CurrentParameterName => "name";

		public bool TryResolveMigrationReadArgument(string normalizedPropName, [NotNullWhen(true)] out IMigrationReadArgument migration)
		{
			// Only a property named title is mapped, with this instance as the migration. Any
			// other name gets null and false.
			migration = normalizedPropName == "title" ? this : null;
			return migration is not null;
		}

		public bool TryResolveMigrationMissingArgument([NotNullWhen(true)] out IMigrationMissingArgument migration)
		{
			// Always offers itself; TryMapMissingArgument then decides per parameter.
			migration = this;
			return true;
		}

		public bool TryMapMissingArgument(ParameterInfo parameter, [NotNullWhen(true)] out object value)
		{
			// Only retries gets a value, 3, and any other missing parameter stays unmapped. For
			// {"title":"old name"}, name is "old name" and retries is 3.
			value = parameter.Name == "retries" ? 3 : null;
			return value is not null;
		}
	}
}

public sealed class Tolerant(string name)
{
	public string Name { get; } = name;

	/// <summary>
	/// Takes the shared strategy that ignores unknown properties.
	/// </summary>
	public static IMigrationStrategy GetMigrationStrategy() => MigrationStrategyProvider.Resolve<IgnoreUnknownPropsMigrationStrategy>();
}

public sealed class Strict(string name)
{
	/// <summary>
	/// Has no GetMigrationStrategy, so unknown properties are an error.
	/// </summary>
	public string Name { get; } = name;
}

public sealed class Counts(Dictionary<int, string> names)
{
	public Dictionary<int, string> Names { get; } = names;
}

/// <summary>Read by the serializer itself (no constructor), its list by the generic converter.</summary>
public struct Batch
{
	/// <summary>
	/// Read through the property setters, as the struct has no constructor with parameters.
	/// </summary>
	public List<Strict> Items { get; set; }
	public int Count { get; set; }
}

/// <summary>The longer constructor needs a port that the migration can't supply.</summary>
public sealed class Limits
{
	public Limits(string name, int retries) { this.Name = name; this.Retries = retries; }
	/// <summary>
	/// For {"name":"x"}, no value can be mapped for port, so the two-argument constructor is used
	/// with retries 3.
	/// </summary>
	public Limits(string name, int retries, int port) : this(name, retries) { this.Port = port; }

	public string Name { get; }
	public int Retries { get; }
	public int Port { get; }

	/// <summary>
	/// Reuses the Settings strategy: title becomes name, and retries defaults to 3.
	/// </summary>
	public static IMigrationStrategy GetMigrationStrategy() => Settings.GetMigrationStrategy();
}

public class JsonTests
{
	private static T Read<T>(string json) => JsonSerializer.Deserialize<T>(json, JsonSupport.Instance.DeserializerOptions);

	[Fact]
	public async Task DictionaryStore_SavesItemsAndLoadsThemBack()
	{
		var root = new Root(Directory.CreateTempSubdirectory().FullName);
		var store = new ItemStore(root);
		var changes = new List<RepositoryUpdateOp>();
		// Records the operation of each change in order.
		store.ItemChanged += (_, e) => changes.Add(e.Op);

		await store.Add(new Item("a", "first"));
		// Same key "a": Add then AddOrReplace gives Added, then Replaced.
		await store.AddOrReplace(new Item("a", "second"));
		await store.Save();

		Assert.Equal([RepositoryUpdateOp.Added, RepositoryUpdateOp.Replaced], changes);
		// A new store on the same root reads the saved file back.
		Assert.Equal("second", new ItemStore(root).Get("a").Name);
		// Adding a key already present straight to the repository throws ArgumentException.
		Assert.Throws<ArgumentException>(() => store.Repository.Current.Add(new Item("a", "again")));
	}

	[Fact]
	public void Migration_RenamesPropertyAndFillsMissingArgument()
	{
		var settings = Read<Settings>("""{"title":"old name"}""");

		Assert.Equal("old name", settings.Name);
		Assert.Equal(3, settings.Retries);
	}

	[Fact]
	public void GenericConverter_ReadsNumberKeysListsAndPicksAConstructorItCanFill()
	{
		Assert.Equal("a", Read<Counts>("""{"names":{"1":"a"}}""").Names[1]);
		Assert.Equal("x", Read<Batch>("""{"items":[{"name":"x"}],"count":1}""").Items.Single().Name);
		Assert.Equal(3, Read<Limits>("""{"name":"x"}""").Retries);
	}

	[Fact]
	public async Task DictionaryStore_SaveReportsAFailedWrite()
	{
		var root = new Root(Directory.CreateTempSubdirectory().FullName);
		// A folder named items.json blocks writing the file.
		Directory.CreateDirectory(Path.Combine(root.RootPath, "items.json"));
		var store = new ItemStore(root);

		await store.Add(new Item("a", "first"));

		// ThrowsAnyAsync also accepts subclasses of IOException.
		await Assert.ThrowsAnyAsync<IOException>(async () => await store.Save());
	}

	[Fact]
	public void UnknownProperty_IsSkippedOnlyWithAMigrationStrategy()
	{
		// The unknown value is a nested object holding an array, and it is skipped whole.
		Assert.Equal("x", Read<Tolerant>("""{"gone":{"a":[1,2]},"name":"x"}""").Name);
		Assert.Throws<JsonException>(() => Read<Strict>("""{"gone":1,"name":"x"}"""));
	}

	[Fact]
	public void Interface_IsReadAsTheTypeNamedByTypeId()
	{
		// The $type value is the Circle GUID in base64url form.
		var id = Base64UrlConverter.Encode(new Guid("5b0f3c52-9a53-4d4e-b3c7-0f1f7a6c2d11"));

		var shape = Read<IShape>($$"""{"$type":"{{id}}","radius":2}""");

		Assert.Equal(2, Assert.IsType<Circle>(shape).Radius);
		// An id that no type carries makes the read throw InvalidOperationException.
		Assert.Throws<InvalidOperationException>(() => Read<IShape>($$"""{"$type":"{{Base64UrlConverter.Encode(Guid.NewGuid())}}"}"""));
	}

	[Fact]
	public void JsonSupport_WritesDatesAndEnumsAsText()
	{
		var json = JsonSerializer.Serialize(new { Day = new DateOnly(2024, 1, 31), Op = RepositoryUpdateOp.Added }, JsonSupport.Instance.SerializerOptions);

		// Names come out in camelCase, the date as yyyy-MM-dd, and the enum as lower-case text.
		Assert.Equal("""{"day":"2024-01-31","op":"added"}""", json);
	}
}
