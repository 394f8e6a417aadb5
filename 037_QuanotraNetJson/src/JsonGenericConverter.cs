/*
 * A System.Text.Json converter that reads JSON objects by collecting property values and passing
 * them to the best-fitting public constructor. It writes values by serializing their runtime type
 * again with this converter removed from the options. Object and interface targets get their
 * concrete type from a leading "$type" property. Dictionaries and lists are read into
 * Dictionary<,> or List<> and then adapted to the declared type by TryConvert. Unknown properties
 * and missing constructor arguments go to a migration strategy, which is found through a static
 * GetMigrationStrategy method and kept in a static per-type cache. ReadDictionary and ReadList are
 * entered on the value's first token and leave the reader on the token after it.
 */
using System.Collections;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using Quanotra.Net.Utilities;

namespace Quanotra.Net.Json
{
  /// <summary>
  /// Registered as a JsonConverter&lt;object&gt;, so the serializer asks CanConvert about each
  /// type. Each instance holds its own nullability mode and write-options cache, while the type
  /// cache is static and shared by all instances.
  /// </summary>
  public sealed class JsonGenericConverter : System.Text.Json.Serialization.JsonConverter<object>
  {
    /// <summary>
    /// Relaxed makes Read, ReadDictionary and ReadList turn a null token into a null result. In
    /// Strict mode, CannotAssign also rejects constructors that would receive null for a parameter
    /// the analyzer does not report as nullable.
    /// </summary>
    public JsonGenericConverter(JsonGenericConverterNullability mode = JsonGenericConverterNullability.Strict)
    {
      this.mode = mode;
    }

    /// <summary>
    /// The order of checks matters: interfaces are accepted first so they can be resolved through
    /// "$type". Value-like types are refused before the collection test, so List&lt;int&gt; is
    /// taken over while int[] is not, because its element type is value-like.
    /// </summary>
    public override bool CanConvert(System.Type typeToConvert)
    {
      if (typeToConvert is null)
      {
        throw new ArgumentNullException(nameof(typeToConvert));
      }

      if (typeToConvert.IsInterface)
      {
        return true;
      }

      if (IsValueConvertable(typeToConvert))
      {
        return false;
      }

      if (typeof(IDictionary).IsAssignableFrom(typeToConvert) || typeof(IList).IsAssignableFrom(typeToConvert) || typeToConvert.IsArray)
      {
        return true;
      }

      // Any other type qualifies only if it has a public constructor whose parameters each
      // name-match a property. A parameterless constructor always qualifies.
      return GetBestConstructor(typeToConvert) is not null;
    }

    /// <summary>
    /// Lookup key for a public constructor or static Parse method taking exactly one string.
    /// </summary>
    private static readonly Type[] SingleStringType = new[]
    {
      typeof(string),
    };

    /// <summary>
    /// Builds the function that turns a JSON property name into a dictionary key. Strings pass
    /// through, a public (string) constructor is preferred next, and a public static Parse(string)
    /// comes last. For example, an int key has no string constructor, so "42" goes through
    /// int.Parse and yields 42.
    /// </summary>
    private static Func<string, object> CreateKeyConverter(Type type)
    {
      if (type == typeof(string))
      {
        return x => x;
      }

      var constructor = type.GetConstructor(SingleStringType);

      if (constructor is not null)
      {
        return x => constructor.Invoke(new object[] { x });
      }

      var parser = type.GetMethod("Parse", BindingFlags.Static | BindingFlags.Public, SingleStringType);

      if (parser is not null)
      {
        return x => parser.Invoke(null, new object[] { x }) ?? throw new JsonException($"Parser returned null");
      }

      // This throws while the converter is being created, before any entry is read, so even an
      // empty JSON object fails for a key type that has no route.
      throw new JsonException($"Don't know how to convert string to {type}");
    }

    /// <summary>
    /// Handles null wrappers, collections and plain objects. For objects it gathers values keyed by
    /// PropertyInfo, then selects a constructor and fills its argument array.
    /// </summary>
    public override System.Object Read(
      ref Utf8JsonReader reader,
      System.Type typeToConvert,
      JsonSerializerOptions options)
    {
      if (options is null)
      {
        throw new ArgumentNullException(nameof(options));
      }

      if (typeToConvert is null)
      {
        throw new ArgumentNullException(nameof(typeToConvert));
      }

      // For a nullable value type, a null token yields null in either mode. Any other token is
      // read by recursion as the type's single generic argument.
      if (typeToConvert.IsNullableValueType())
      {
        var nonNullableType = typeToConvert.GetGenericArguments().Single();

        if (reader.TokenType == JsonTokenType.Null)
        {
          reader.Read();
          return null;
        }
        return Read(ref reader, nonNullableType, options);
      }
      // In Strict mode a null token falls through and is rejected later, either by the collection
      // readers (acceptNullValue is false) or by the StartObject check.
      if (reader.TokenType == JsonTokenType.Null && mode == JsonGenericConverterNullability.Relaxed)
      {
        reader.Read();
        return null;
      }

      if (typeof(IDictionary).IsAssignableFrom(typeToConvert))
      {
        // The reader is a struct, so this copy advances on its own. ReadDictionary stops one token
        // past the closing brace, while TrySkip moves the original from the opening brace to the
        // matching closing brace, where a converter is expected to stop.
        var dictionaryReader = reader;
        var dictionaryResult = ReadDictionary(ref dictionaryReader, typeToConvert, options, acceptNullValue: false);
        reader.TrySkip();
        return dictionaryResult;
      }
      
      // Lists and arrays follow the same copy-then-skip pattern as dictionaries.
      if (typeof(IList).IsAssignableFrom(typeToConvert))
      {
        var listReader = reader;
        var listResult = ReadList(ref listReader, typeToConvert, options, acceptNullValue: false);
        reader.TrySkip();
        return listResult;
      }

      // Any remaining target must arrive as a JSON object; for example, a number for a class type
      // throws here.
      if (reader.TokenType != JsonTokenType.StartObject)
      {
        throw new JsonException($"Cannot handle token {reader.TokenType} for {typeToConvert.FullName}");
      }

      // Moves onto the first property name, or onto the closing brace of an empty object.
      reader.Read();

      // ResolveTypeFromTypeId consumes the "$type" pair, so the property loop below never sees it.
      if (typeToConvert == typeof(object) || typeToConvert.IsInterface)
      {
        typeToConvert = ResolveTypeFromTypeId(ref reader);
      }

      // A property repeated in the JSON keeps its last value. Values whose property matches no
      // constructor parameter are read and then dropped.
      var valueOfProperties = new Dictionary<PropertyInfo, object>();
      var namedPropertiesMapping = GetNamedProperties(options, typeToConvert);

      // Each pass starts on a property name and ends on the token after its value. The loop
      // therefore stops on the object's closing brace, which stays the current token.
      while (reader.TokenType == JsonTokenType.PropertyName || reader.TokenType == JsonTokenType.String)
      {
        // A false result means a migration already handled the property, possibly storing a value,
        // and moved the reader past it.
        if (TryResolvePropertyOrMigrate(typeToConvert, ref reader, options, namedPropertiesMapping, valueOfProperties, out var originalPropertyName, out var propertyInfo))
        {
          var dstType = propertyInfo.PropertyType;

          // Collection-typed properties, apart from strings and types with their own
          // JsonConverterAttribute, go through this converter's collection readers. These accept
          // null in either mode.
          if (dstType != typeof(string)
            && typeof(IEnumerable).IsAssignableFrom(dstType)
            && dstType.GetCustomAttribute<JsonConverterAttribute>() is null)
          {
            // IDictionary<,> is tested separately because the generic interface does not derive
            // from non-generic IDictionary. Every other enumerable, including
            // IEnumerable<KeyValuePair<,>>, goes to ReadList.
            if (typeof(IDictionary).IsAssignableFrom(dstType)
              || (dstType.IsGenericType && dstType.GetGenericTypeDefinition() == typeof(IDictionary<,>)))
            {
              // Steps from the name onto the value token, which ReadDictionary requires.
              // ReadDictionary returns already past the value, so no further Read follows.
              reader.Read();

              var dictionary = ReadDictionary(ref reader, dstType, options, acceptNullValue: true);

              valueOfProperties[propertyInfo] = dictionary;
            }
            else
            {
              reader.Read();

              var list = ReadList(ref reader, dstType, options, acceptNullValue: true);

              valueOfProperties[propertyInfo] = list;
            }
          }
          else
          {
            // Deserialize accepts a reader on a property name and advances to the value. It stops
            // on the value's last token, hence the Read that follows.
            var value = JsonSerializer.Deserialize(ref reader, dstType, options);
            reader.Read();
            valueOfProperties[propertyInfo] = value;
          }
        }
      }

      

      // This overload also checks the collected values. Among public constructors, the one with
      // the most parameters whose names, value types and nullability fit is chosen.
      var constructorInfo = GetBestConstructor(typeToConvert, valueOfProperties);

      if (constructorInfo is null)
      {
        throw new JsonException("No matching constructor could be found for type " + typeToConvert.Name);
      }

      // Slots left unassigned stay null; a nullable parameter with no JSON value receives that
      // null.
      var args = new object[constructorInfo.GetParameters().Length];
      var parameters = constructorInfo.GetParameters();

      for (int i = 0; i < parameters.Length; i++)
      {
        var parameter = parameters[i];
        var parameterName = parameter.Name ?? "";

        // Parameters are matched through NamesMatch, so parameter firstName takes property
        // FirstName. Zero matches or several matches both fall to the default-value and migration
        // branches.
        var valuesOfProperties = valueOfProperties.Where(prop => NamesMatch(prop.Key.Name, parameterName)).ToList();

        if (valuesOfProperties.Count == 1)
        {
          var value = valuesOfProperties[0].Value;

          // When the runtime type differs from the parameter type, TryConvert adapts the value.
          // For example, a List<int> stored for an IEnumerable<int> property reaches an int[]
          // parameter through ToArray.
          if (value is not null && value.GetType() != parameter.ParameterType)
          {
            if (!TryConvert(parameter.ParameterType, value, out value))
            {
              var valueType = value?.GetType().Name ?? "null";
              throw new JsonException("Cannot convert from " + valueType + " to " + parameter.ParameterType.Name);
            }
          }

          args[i] = value;
        }
        else if (parameter.HasDefaultValue)
        {
          // An unmatched parameter uses its declared default value.
          args[i] = parameter.DefaultValue;
        }
        else if (!parameter.HasNullableType())
        {
          // An unmatched, non-nullable parameter without a default can only be supplied by the
          // type's migration strategy; otherwise reading fails.
          if (TryGetMigrationMissingArgument(typeToConvert, out var missing)
            && missing.TryMapMissingArgument(parameter, out var missingValue))
          {
            args[i] = missingValue;
          }
          else
          {
            throw new JsonException("Don't know how to handle missing argument " + parameterName + " for type " + typeToConvert.Name);
          }
        }
      }

      // Reflection wraps an exception thrown by the constructor in a TargetInvocationException.
      return constructorInfo.Invoke(args);
    }

    /// <summary>
    /// Resolves the current property name to a PropertyInfo, or hands it to the type's migration.
    /// It returns true only when the caller still has to read the value.
    /// </summary>
    private static bool TryResolvePropertyOrMigrate(
      Type typeToConvert,
      ref Utf8JsonReader reader,
      JsonSerializerOptions options,
      IReadOnlyDictionary<string, PropertyInfo> namedPropertiesMapping,
      Dictionary<PropertyInfo, object> valueOfProperties,
      out string jsonPropName,
      [NotNullWhen(true)] out PropertyInfo? obProp)
    {
      // GetString returns the property name without moving the reader.
      jsonPropName = reader.GetString() ?? throw new JsonException("Deserialization failure");
      var propName = ConvertAndNormalizeName(jsonPropName, options);

      // With a camelCase policy and case-sensitive names, FirstName is stored under "firstName".
      // JSON "firstName" hits the first lookup, while "FirstName" misses it and hits the second
      // after ConvertName.
      if (namedPropertiesMapping.TryGetValue(NormalizeName(jsonPropName, options), out var prop)
        || namedPropertiesMapping.TryGetValue(propName, out prop))
      {
        obProp = prop;
        return true;
      }
        
      // The migration is queried with the name after the naming policy has been applied.
      if (TryGetMigrationStrategy(typeToConvert, out var migration)
        && migration.TryResolveMigrationReadArgument(propName, out var migrationJsonProperty))
      {
        // A rename is retried only under the current name after conversion. If that still finds
        // nothing, the migration's TryRead is tried next.
        if (migrationJsonProperty.CanRenameParameter)
        {
          jsonPropName = migrationJsonProperty.CurrentParameterName;
          propName = ConvertAndNormalizeName(jsonPropName, options);

          if (namedPropertiesMapping.TryGetValue(propName, out prop))
          {
            obProp = prop;
            return true;
          }
        }

        // Values that TryRead produces are stored here directly, because the caller skips its own
        // read on a false result.
        if (migrationJsonProperty.TryRead(ref reader, options, out obProp, out var value))
        {
          reader.Read();
          valueOfProperties[obProp] = value;
        }
        else 
        {
          reader.Read();
          obProp = null;
        }

        return false;
      }

      // Without a migration, an unknown property is an error rather than being ignored.
      throw new JsonException($"No fall-back for unknown property {typeToConvert}.{propName}");
    }

    /// <summary>
    /// Requires "$type" to be the very first property, so a "$type" placed later still fails.
    /// Consumes the name and its string value, leaving the reader on the next property or the
    /// closing brace.
    /// </summary>
    private static Type ResolveTypeFromTypeId(ref Utf8JsonReader reader)
    {
      if (reader.TokenType != JsonTokenType.PropertyName && reader.TokenType != JsonTokenType.String)
      {
        throw new JsonException("Cannot identify type of object");
      }

      var propName = reader.GetString();

      if (propName is null)
      {
        throw new JsonException("Deserialization failure");
      }

      reader.Read();

      Type resolvedType;

      // Utf8JsonReader.GetString throws InvalidOperationException when the value token is not a
      // string or null.
      var propValue = reader.GetString() ?? throw new JsonException("Deserialization failure");
      reader.Read();

      if (propName == "$type")
      {
        resolvedType = RuntimeTypeResolver.Instance.ResolveType(propValue);
      }
      else
      {
        throw new JsonException("Cannot identify type of object; no $type property found");
      }

      return resolvedType;
    }

    /// <summary>
    /// Reads a JSON object into a Dictionary&lt;K,V&gt;, with K and V taken from the target's
    /// IDictionary&lt;,&gt;, and then converts it to the target type.
    /// </summary>
    private object? ReadDictionary(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options, bool acceptNullValue)
    {
      if (reader.TokenType == JsonTokenType.Null && (acceptNullValue || mode == JsonGenericConverterNullability.Relaxed))
      {
        reader.Read();
        return null;
      }

      var types = GetDictionaryKeyValueTypes(typeToConvert);

      var keyType = types[0];
      var valueType = types[1];

      // Created before the token check, so an unsupported key type fails before the JSON is
      // inspected.
      var keyConverter = CreateKeyConverter(keyType);

      var dictionary = CreateGenericDictionary(keyType, valueType);

      if (reader.TokenType == JsonTokenType.StartObject)
      {
        reader.Read();
      }
      else
      {
        throw new JsonException($"Cannot handle token {reader.TokenType} for {typeToConvert.FullName}");
      }

      // Each pass turns the name into a key, deserializes the value, then reads onto the next name
      // or the closing brace.
      while (true)
      {
        if (reader.TokenType == JsonTokenType.EndObject)
        {
          reader.Read();
          break;
        }
        if (reader.TokenType != JsonTokenType.PropertyName && reader.TokenType != JsonTokenType.String)
        {
          throw new JsonException($"Cannot handle token {reader.TokenType} for {typeToConvert.FullName}");
        }

        var key = keyConverter(reader.GetString() ?? throw new JsonException("Deserialization failure"));
        // Deserialize steps from the name to the value. A null value is rejected here for every
        // value type, even a nullable one.
        var value = JsonSerializer.Deserialize(ref reader, valueType, options) ?? throw new JsonException("Deserialization failure");

        // For duplicate keys, the indexer keeps the last value.
        dictionary[key] = value;

        reader.Read();
      }

      // For an ImmutableDictionary<string,int> target, TryConvert goes through the
      // KeyValuePair<string,int> cache record.
      if (TryConvert(typeToConvert, dictionary, out var value1))
      {
        return value1;
      }
      else
      {
        throw new JsonException($"Cannot produce expected type {typeToConvert}");
      }
    }

    /// <summary>
    /// Reads a JSON array into a List&lt;T&gt; and converts it to the target type. Unlike
    /// dictionary values, null elements are not rejected here.
    /// </summary>
    private object? ReadList(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options, bool acceptNullValue)
    {
      if (reader.TokenType == JsonTokenType.Null && (acceptNullValue || mode == JsonGenericConverterNullability.Relaxed))
      {
        reader.Read();
        return null;
      }

      // IReadOnlyList<string> yields string through its IEnumerable<string> interface, and int[]
      // yields int.
      var elementType = GetEnumerableElementType(typeToConvert);

      var list = CreateGenericList(elementType);

      if (reader.TokenType == JsonTokenType.StartArray)
      {
        reader.Read();
      }
      else
      {
        throw new JsonException($"Cannot handle token {reader.TokenType} for {typeToConvert.FullName}");
      }

      while (true)
      {
        if (reader.TokenType == JsonTokenType.EndArray)
        {
          reader.Read();
          break;
        }

        // Deserialize starts on the element's first token and stops on its last, so the Read below
        // moves on to the next element or the closing bracket.
        var value = JsonSerializer.Deserialize(ref reader, elementType, options);

        list.Add(value);

        reader.Read();
      }

      // For an int[] target, the List<int> becomes an array through the cached ToArray converter.
      if (TryConvert(typeToConvert, list, out var value1))
      {
        return value1;
      }
      else
      {
        throw new JsonException($"Cannot produce expected type {typeToConvert}");
      }
    }

    /// <summary>
    /// Uses the first IEnumerable&lt;&gt; that reflection reports; First throws
    /// InvalidOperationException for a type such as ArrayList that implements none.
    /// </summary>
    private static Type GetEnumerableElementType(Type type)
    {
      if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
      {
        return type.GetGenericArguments()[0];
      }

      return type.GetInterfaces()
        .Where(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>))
        .Select(t => t.GetGenericArguments()[0])
        .First();
    }

    /// <summary>
    /// Returns the key type and then the value type. First throws InvalidOperationException for a
    /// dictionary such as Hashtable that implements no IDictionary&lt;,&gt;.
    /// </summary>
    private static Type[] GetDictionaryKeyValueTypes(Type type)
    {
      // Quick path: Given type is dictionary interface itself
      if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IDictionary<,>))
      {
        return type.GetGenericArguments();
      }

      return type.GetInterfaces()
        .Where(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IDictionary<,>))
        .Select(t => t.GetGenericArguments())
        .First();
    }

    /// <summary>
    /// Returned as non-generic IList so elements can be added as object.
    /// </summary>
    private static IList CreateGenericList(Type elementType)
    {
      var type = typeof(List<>).MakeGenericType(elementType);

      return (IList)(Activator.CreateInstance(type) ?? throw new JsonException("Cannot instanciate type " + type.FullName));
    }

    /// <summary>
    /// Returned as non-generic IDictionary so entries can be set with object keys and values.
    /// </summary>
    private static IDictionary CreateGenericDictionary(Type keyType, Type valueType)
    {
      var type = typeof(Dictionary<,>).MakeGenericType(keyType, valueType);

      return (IDictionary)(Activator.CreateInstance(type) ?? throw new JsonException("Cannot instanciate type " + type.FullName));
    }

    /// <summary>
    /// Serializes with the value's runtime type, so members of derived types are written as well.
    /// </summary>
    public override void Write(
      Utf8JsonWriter writer,
      System.Object value,
      JsonSerializerOptions options)
    {
      if (value is null)
      {
        throw new ArgumentNullException(nameof(value));
      }

      if (options is null)
      {
        throw new ArgumentNullException(nameof(options));
      }

      JsonSerializer.Serialize(writer, value, value.GetType(), GetWriteOptions(options));
    }

    /// <summary>
    /// Single-entry cache keyed by options reference: passing a different options instance replaces
    /// it.
    /// </summary>
    private JsonSerializerOptions? cacheInputOptions;
    private JsonSerializerOptions? cacheWriteOptions;

    private JsonSerializerOptions GetWriteOptions(JsonSerializerOptions options)
    {
      if (this.cacheWriteOptions is not null && this.cacheInputOptions == options)
      {
        return this.cacheWriteOptions;
      }

      // Only the listed settings are copied, and all others take their defaults. Nulls are always
      // omitted from the output here.
      var writeOptions = new JsonSerializerOptions
      {
        AllowTrailingCommas = options.AllowTrailingCommas,
        DefaultBufferSize = options.DefaultBufferSize,
        DictionaryKeyPolicy = options.DictionaryKeyPolicy,
        Encoder = options.Encoder,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        IgnoreReadOnlyProperties = options.IgnoreReadOnlyProperties,
        MaxDepth = options.MaxDepth,
        PropertyNameCaseInsensitive = options.PropertyNameCaseInsensitive,
        PropertyNamingPolicy = options.PropertyNamingPolicy,
        ReadCommentHandling = options.ReadCommentHandling,
        WriteIndented = options.WriteIndented,
      };

      // Leaving out this instance keeps Serialize from calling this Write again for the same
      // value, which would recurse without end. Other instances of this class in the list are
      // kept.
      foreach (var converter in options.Converters)
      {
        if (converter != this)
        {
          writeOptions.Converters.Add(converter);
        }
      }

      cacheInputOptions = options;
      cacheWriteOptions = writeOptions;

      return writeOptions;
    }

    /// <summary>
    /// Constructors are tried from most to fewest parameters. Without values, only the name check
    /// in CanConvert applies.
    /// </summary>
    private ConstructorInfo? GetBestConstructor(Type typeToConvert)
    {
      return typeToConvert
        .GetConstructors(BindingFlags.Public | BindingFlags.Instance)
        .Select(constructor => new
        {
          constructor,
          parameters = constructor.GetParameters(),
        })
        .OrderByDescending(x => x.parameters.Length)
        .Where(x => CanConvert(typeToConvert, x.parameters))
        .Select(x => x.constructor)
        .FirstOrDefault();
    }

    /// <summary>
    /// Constructors with the same parameter count keep the order reflection reports, since
    /// OrderByDescending is stable.
    /// </summary>
    private ConstructorInfo? GetBestConstructor(Type typeToConvert, IReadOnlyDictionary<PropertyInfo, object?> propertyValues)
    {
      return typeToConvert
        .GetConstructors(BindingFlags.Public | BindingFlags.Instance)
        .Select(constructor => new
        {
          constructor,
          parameters = constructor.GetParameters()
        })
        .OrderByDescending(x => x.parameters.Length)
        .Where(x => CanConvert(typeToConvert, x.parameters, propertyValues))
        .Select(x => x.constructor)
        .FirstOrDefault();
    }



    /// <summary>
    /// Lists the value-like types that CanConvert refuses. Nested arrays recurse, so int[][] counts
    /// because int[] counts.
    /// </summary>
    internal static bool IsValueConvertable(Type type)
    {
      return type is not null
        && (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(Guid) || type == typeof(DateTime)
          || type.IsNullableValueType() || IsCustomEnumType(type) || IsCustomPrimitiveType(type));
    }

    /// <summary>
    /// True for any type carrying a JsonConverterAttribute, whether or not it is an enum.
    /// </summary>
    internal static bool IsCustomEnumType(Type type)
    {
      return type.GetCustomAttributes<JsonConverterAttribute>().Any();
    }

    /// <summary>
    /// True for arrays whose element type is itself value-like.
    /// </summary>
    internal static bool IsCustomPrimitiveType(Type type)
    {
      return type.IsArray && IsValueConvertable(type.GetElementType()!);
    }

    /// <summary>
    /// Tries, in order: plain assignment, array conversion, immutable list or dictionary
    /// conversion, then a single-argument public constructor.
    /// </summary>
    private static bool TryConvert(Type typeToCreate, object argument, [NotNullWhen(true)] out object? value)
    {
      if (argument is null)
      {
        throw new ArgumentNullException(nameof(argument));
      }

      var valueType = argument.GetType();

      if (typeToCreate.IsAssignableFrom(valueType))
      {
        value = argument;
        return true;
      }

      // For Dictionary<K,V> this is K and for List<T> it is T; arrays use their element type.
      var elementType = valueType.GetElementType() ?? valueType.GetGenericArguments().FirstOrDefault();

      // The array converter is cached in the element type's record and copies the items through
      // ToArray.
      if (typeToCreate.IsArray && typeToCreate.GetElementType() == elementType)
      {
        value = GetTypeCacheRecord(elementType!).EnumerationToArrayConverter.Convert(argument);
        return true;
      }

      if (typeToCreate.IsGenericType)
      {
        var typeDef = typeToCreate.GetGenericTypeDefinition();
        var typeArgs = typeToCreate.GetGenericArguments();

        // IList can be modified => no special case required
        if (typeArgs.Length == 1 && typeArgs[0] == elementType)
        {
          if (typeDef == typeof(ImmutableList<>) || typeDef == typeof(IImmutableList<>))
          {
            value = GetTypeCacheRecord(elementType!).EnumerationToImmutableListConverter.Convert(argument);
            return true;
          }
        }

        // IDictionary can be modified => no special case required
        if (typeArgs.Length == 2)
        {
          // Dictionary conversion uses the KeyValuePair<K,V> record, the only kind of record that
          // builds a real dictionary converter.
          if (typeDef == typeof(ImmutableDictionary<,>) || typeDef == typeof(IImmutableDictionary<,>))
          {
            var kvType = typeof(KeyValuePair<,>).MakeGenericType(typeArgs);
            value = GetTypeCacheRecord(kvType).EnumerationToImmutableDictionaryConverter.Convert(argument);
            return true;
          }
        }
      }

      // Constructors with more parameters are listed too, but only single-parameter ones can
      // succeed below.
      var matchingCtor = typeToCreate
        .GetConstructors(BindingFlags.Public | BindingFlags.Instance)
        .Select(constructor => new
        {
          constructor,
          parameters = constructor.GetParameters(),
        })
        .Where(x => x.parameters.Length > 0)
        .OrderByDescending(x => x.parameters.Length);

      foreach (var item in matchingCtor)
      {
        if (item.parameters.Length == 1)
        {
          var paramType = item.parameters[0].ParameterType;

          // A constructor taking exactly the argument's runtime type receives the argument itself.
          if (paramType == valueType)
          {
            value = item.constructor.Invoke(new[] { argument });
            return true;
          }

          // The IList is copied into a new array of the element type.
          if (paramType.IsArray && elementType is not null && elementType == paramType.GetElementType())
          {
            if (argument is IList collection)
            {
              var array = Array.CreateInstance(elementType, collection.Count);
              collection.CopyTo(array, 0);
              value = item.constructor.Invoke(new[] { array });
              return true;
            }
          }

          // Covers parameters such as IList<T>. For example, ReadOnlyCollection<int> is built by
          // wrapping the List<int> without copying it.
          if (typeof(System.Collections.IEnumerable).IsAssignableFrom(paramType)
            && paramType.GetGenericArguments().FirstOrDefault() == elementType
            && argument is System.Collections.IList)
          {
            value = item.constructor.Invoke(new[] { argument });
            return true;
          }
        }
      }

      // Every caller turns this false result into a JsonException.
      value = null;
      return false;
    }

    /// <summary>
    /// Every parameter must first name-match a property. When values are given, each parameter also
    /// needs a compatible value, or it must be optional or supplied by a migration.
    /// </summary>
    private bool CanConvert(
      Type typeToConvert, System.Reflection.ParameterInfo[] parameters,
      IReadOnlyDictionary<PropertyInfo, object?>? propertyValues = null)
    {
      if (parameters.Length == 0)
      {
        return true;
      }

      // Properties of any visibility count, so a private property can back a parameter.
      var properties = typeToConvert.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);

      foreach (var parameter in parameters)
      {
        if (!properties.Any(p => NamesMatch(p.Name, parameter.Name)))
        {
          return false;
        }
      }

      if (propertyValues is not null)
      {
        foreach (var parameter in parameters)
        {
          var prop = propertyValues.Keys.FirstOrDefault(p => NamesMatch(p.Name, parameter.Name));

          // An optional parameter may lack a value; any other parameter needs one from the
          // migration's missing-argument handler.
          if (prop is null && !parameter.IsOptional)
          {
            if (TryGetMigrationMissingArgument(typeToConvert, out var missing)
              && missing.TryMapMissingArgument(parameter, out var missingValue))
            {
              continue;
            }

            return false;
          }

          // A value that fails CannotAssign rejects the whole constructor, so a constructor with
          // fewer parameters is tried next.
          if (prop is not null && CannotAssign(prop.PropertyType, parameter.ParameterType, parameter, propertyValues[prop]))
          {
            return false;
          }
        }
      }

      return true;
    }

    private static bool TryGetMigrationMissingArgument(Type typeToConvert, [NotNullWhen(true)] out IMigrationMissingArgument? missing)
    {
      if (TryGetMigrationStrategy(typeToConvert, out var migration)
        && migration.TryResolveMigrationMissingArgument(out missing))
      {
        return true;
      }

      missing = null;
      return false;
    }

    /// <summary>
    /// The strategy is null when the type has no public static GetMigrationStrategy.
    /// </summary>
    private static bool TryGetMigrationStrategy(Type typeToConvert, [NotNullWhen(true)] out IMigrationStrategy? strategy)
    {
      strategy = GetTypeCacheRecord(typeToConvert).MigrationStrategy;

      return strategy is not null;
    }

    /// <summary>
    /// ImmutableInterlocked.GetOrAdd swaps dictionaries without locking. When threads race, the
    /// factory may run more than once, but only one record is kept. Records are never removed.
    /// </summary>
    private static TypeCacheRecord GetTypeCacheRecord(Type type)
    {
      return ImmutableInterlocked.GetOrAdd(ref typeCache, type, key => new TypeCacheRecord(key));
    }

    /// <summary>
    /// Returns true when the value cannot go to the parameter. Only value types are checked against
    /// each other; a reference-type mismatch is left to TryConvert.
    /// </summary>
    private bool CannotAssign(Type srcType, Type dstType, ParameterInfo parameterInfo, object value)
    {
      // Because value-type-ness must agree on both sides, an int property can never feed an object
      // parameter.
      if (srcType.IsValueType != dstType.IsValueType)
      {
        return true;
      }

      if (srcType.IsValueType)
      {
        if (srcType == dstType)
        {
          return false;
        }

        // Allows an int property to feed an int? parameter; an int? property to an int parameter
        // is refused.
        if (dstType.Name == "Nullable`1" && dstType.GenericTypeArguments[0] == srcType)
        {
          return false;
        }

        return true;
      }
      
      // A null reference value is refused in Strict mode unless the analyzer reports the parameter
      // as nullable.
      if (value is null && mode == JsonGenericConverterNullability.Strict)
      {
        if (!JsonGenericConverterTypeAnalyzer.IsNullableParameter(parameterInfo))
        {
          return true;
        }
        return false;
      }
      
      return false;
    }

    /// <summary>
    /// Keys follow the normalization that lookups use. A JsonPropertyNameAttribute name is used as
    /// written, without the naming policy. Add throws ArgumentException on duplicates, such as Id
    /// and ID when names are case-insensitive.
    /// </summary>
    private static IReadOnlyDictionary<string, PropertyInfo> GetNamedProperties(
      JsonSerializerOptions options,
      System.Reflection.IReflect typeToConvert)
    {
      var props = typeToConvert.GetProperties(
        System.Reflection.BindingFlags.Instance
        | System.Reflection.BindingFlags.Public
        | System.Reflection.BindingFlags.NonPublic);

      var result = new Dictionary<string, PropertyInfo>();

      foreach (var prop in props)
      {
        var name = prop.GetCustomAttribute<JsonPropertyNameAttribute>()?.Name
          ?? options.PropertyNamingPolicy?.ConvertName(prop.Name)
          ?? prop.Name;

        var normalizedName = NormalizeName(name, options);

        result.Add(normalizedName, prop);
      }

      return result;
    }

    /// <summary>
    /// Applies the naming policy, then lower-cases only when names are case-insensitive.
    /// </summary>
    private static string ConvertAndNormalizeName(string name, JsonSerializerOptions options)
    {
      var convertedName = options.PropertyNamingPolicy?.ConvertName(name) ?? name;

      if (!options.PropertyNameCaseInsensitive)
      {
        return convertedName;
      }

      return convertedName.ToLowerInvariant();
    }

    /// <summary>
    /// Lower-cases only when names are case-insensitive, without applying the naming policy.
    /// </summary>
    private static string NormalizeName(string name, JsonSerializerOptions options)
    {
      if (!options.PropertyNameCaseInsensitive)
      {
        return name;
      }

      return name.ToLowerInvariant();
    }


    public static bool NamesMatch(string propertyName, ParameterInfo parameterInfo)
    {
      return parameterInfo is not null && NamesMatch(propertyName, parameterInfo.Name);
    }

    /// <summary>
    /// Equal strings match. Otherwise, only the property's first character is lowered and compared
    /// with the parameter's first character as written, while the rest must match exactly.
    /// FirstName matches firstName, but a property firstName does not match a parameter FirstName.
    /// </summary>
    public static bool NamesMatch(string propertyName, string parameterName)
    {
      if (propertyName == parameterName)
      {
        return true;
      }

      if (propertyName is null || parameterName is null)
      {
        return false;
      }

      var slicePropertyName = propertyName.AsSpan(1);
      var sliceParameterName = parameterName.AsSpan(1);

      return char.ToLowerInvariant(propertyName[0]) == parameterName[0]
        && slicePropertyName.Equals(sliceParameterName, StringComparison.Ordinal);
    }

    /// <summary>
    /// Replaced as a whole on each addition, so readers always see a complete dictionary without
    /// locking.
    /// </summary>
    private static ImmutableDictionary<Type, TypeCacheRecord> typeCache = ImmutableDictionary<Type, TypeCacheRecord>.Empty;

    /// <summary>
    /// For a type T it holds the migration strategy found on T, plus converters that treat T as the
    /// element type. Everything is built eagerly in the constructor.
    /// </summary>
    private sealed class TypeCacheRecord
    {
      public TypeCacheRecord(Type type)
      {
        Type = type;

        // Analyze Type

        var m = Type.GetMethod("GetMigrationStrategy", BindingFlags.Static | BindingFlags.Public);

        // The method is invoked without arguments; a null result throws.
        if (m is not null)
        {
          MigrationStrategy = (IMigrationStrategy)(m.Invoke(null, Array.Empty<object>()) ?? throw new JsonException("Cannot resolve migration strategy"));
        }

        // Converter needs to be created at this point => cannot be delayed

        var arrayConverterType = typeof(EnumerationToArrayConverter<>);
        // Created through reflection because T is known only at run time.
        var arrayConverter = arrayConverterType
          .MakeGenericType(type)
          .GetConstructor(Array.Empty<Type>())
          ?.Invoke(Array.Empty<object>())
          ?? throw new JsonException("Cannot create enumeration converter");
        EnumerationToArrayConverter = (IEnumerationConverter)arrayConverter;

        // Converter needs to be created at this point => cannot be delayed

        var immutableListConverterType = typeof(EnumerationToImmutableListConverter<>);
        var immutableListConverter = immutableListConverterType
          .MakeGenericType(type)
          .GetConstructor(Array.Empty<Type>())
          ?.Invoke(Array.Empty<object>())
          ?? throw new JsonException("Cannot create enumeration converter");
        EnumerationToImmutableListConverter = (IEnumerationConverter)immutableListConverter;

        // KeyValuePair cannot be applied for all types, try to prevent nop errors in trivial case

        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
        {
          // A KeyValuePair<K,V> record gets a dictionary converter built with K and V.
          var typePair = type.GetGenericArguments();

          var immutableDictionaryConverterType = typeof(EnumerationToImmutableDictionaryConverter<,>);
          var immutableDictionaryConverter = immutableDictionaryConverterType
            .MakeGenericType(typePair)
            .GetConstructor(Array.Empty<Type>())
            ?.Invoke(Array.Empty<object>())
            ?? throw new JsonException("Cannot create enumeration converter");
          EnumerationToImmutableDictionaryConverter = (IEnumerationConverter)immutableDictionaryConverter;
        }
        else
        {
          // Every other type gets a converter that throws when called; TryConvert only asks for
          // one on KeyValuePair records.
          EnumerationToImmutableDictionaryConverter = new InvalidOperationConverter();
        }
      }

      public Type Type { get; }

      /// <summary>
      /// Null when the type has no public static GetMigrationStrategy.
      /// </summary>
      public IMigrationStrategy? MigrationStrategy { get; }

      public IEnumerationConverter EnumerationToArrayConverter { get; }
      public IEnumerationConverter EnumerationToImmutableListConverter { get; }
      public IEnumerationConverter EnumerationToImmutableDictionaryConverter { get; }
    }

    private sealed class InvalidOperationConverter : IEnumerationConverter
    {
      object IEnumerationConverter.Convert(object enumeration)
      {
        throw new JsonException("Cannot convert enumeration");
      }
    }

    /// <summary>
    /// Takes and returns object so that generic conversions can be invoked without knowing T at
    /// compile time.
    /// </summary>
    private interface IEnumerationConverter
    {
      object Convert(object enumeration);
    }

    /// <summary>
    /// Casts the input to IEnumerable&lt;T&gt; and copies its items into a new array.
    /// </summary>
    private sealed class EnumerationToArrayConverter<T> : IEnumerationConverter
    {
      object IEnumerationConverter.Convert(object enumeration)
      {
        return ((IEnumerable<T>)enumeration).ToArray();
      }
    }

    /// <summary>
    /// Casts to IEnumerable&lt;T&gt; and builds an ImmutableList&lt;T&gt; from its items.
    /// </summary>
    private sealed class EnumerationToImmutableListConverter<T> : IEnumerationConverter
    {
      object IEnumerationConverter.Convert(object enumeration)
      {
        return ImmutableList.ToImmutableList((IEnumerable<T>)enumeration);
      }
    }

    /// <summary>
    /// The input must be an IDictionary&lt;TKey,TValue&gt;, such as the Dictionary built by
    /// ReadDictionary.
    /// </summary>
    private sealed class EnumerationToImmutableDictionaryConverter<TKey, TValue> : IEnumerationConverter
    {
      object IEnumerationConverter.Convert(object enumeration)
      {
        return ImmutableDictionary.ToImmutableDictionary((IDictionary<TKey, TValue>)enumeration);
      }
    }

    /// <summary>
    /// Set only by the constructor; Read, ReadDictionary, ReadList and CannotAssign consult it.
    /// </summary>
    private readonly JsonGenericConverterNullability mode;
  }
}
