/*
 * Maps public classes marked with RuntimeTypeAttribute to string ids and back, where each id is
 * the Base64URL encoding of the attribute's GUID. The single Instance is built by the static
 * constructor. It scans, once, the assemblies loaded at that moment that carry
 * ContainsRuntimeTypesAttribute, and fills two dictionaries from the same list of TypeResolver
 * pairs. ResolveType and ResolveId are explicit interface members, so callers reach them through
 * Instance, and both throw InvalidOperationException for keys missing from the tables.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Quanotra.Net.Utilities
{
    /// <summary>
    /// Implements a runtime type resolver, which is used to expose types
    /// in serialized output, and to find types based on these keys.
    /// </summary>
    public sealed class RuntimeTypeResolver : IRuntimeTypeResolver
    {
        static RuntimeTypeResolver()
        {
            Instance = new RuntimeTypeResolver();
        }

        private RuntimeTypeResolver()
        {
            // Assemblies loaded after this scan are never searched, and types lacking exactly one
            // RuntimeTypeAttribute are filtered out before From could throw.
            var resolvers = AppDomain.CurrentDomain
                .GetAssemblies()
                .Where(a => a.GetCustomAttributes(typeof(ContainsRuntimeTypesAttribute), inherit: false).Length > 0)
                .SelectMany(a => a.GetTypes())
                .Where(t => t.IsClass && t.IsPublic)
                .Where(t => TypeResolver.ContainsRuntimeTypeAttribute(t))
                .Select(t => TypeResolver.From(t))
                .ToList();

            // ToDictionary throws on a repeated key, so two classes sharing a GUID make
            // construction, and thus first use of Instance, fail.
            this.resolversById = resolvers.ToDictionary(x => x.Id, x => x);
            this.resolversByType = resolvers.ToDictionary(x => x.Type, x => x);
        }

        public static IRuntimeTypeResolver Instance
        {
            get; 
        }

        Type IRuntimeTypeResolver.ResolveType(string id)
        {
            // Matches the encoded string exactly; on a miss, the id is decoded only to show a
            // hyphenated GUID in the message, and that decoding can itself throw FormatException.
            if (this.resolversById.TryGetValue(id, out var resolver))
            {
                return resolver.Type;
            }

            var guidString = Base64UrlConverter.DecodeGuid(id).ToString("d", CultureInfo.InvariantCulture);

            throw new InvalidOperationException($"Type id {guidString} cannot be resolved at runtime");
        }

        string IRuntimeTypeResolver.ResolveId(Type type)
        {
            // Only the exact registered type matches; attributes are read without inheritance, so
            // a subclass needs its own decoration.
            if (this.resolversByType.TryGetValue(type, out var resolver))
            {
                return resolver.Id;
            }

            // The dictionary does not contain an entry for the specified type: in
            // this case we need to decorate the type explicitly or make sure that
            // the assembly it belongs to contains the ContainsRuntimeTypesAttribute.

            throw new InvalidOperationException($"Type {type.Name} is not decorated with RuntimeTypeAttribute or its containing assembly does not specify ContainsRuntimeTypesAttribute");
        }

        private readonly struct TypeResolver
        {
            public TypeResolver(Type type, string id)
            {
                this.Type = type;
                this.Id = id;
            }

            public Type Type 
            {
                get;
            }

            public string Id
            {
                get;
            }

            public static TypeResolver From(Type type)
            {
                return new TypeResolver(type, GetId(type));
            }

            public static bool ContainsRuntimeTypeAttribute(Type type)
            {
                return GetAttribute(type) != null;
            }

            private static string GetId(Type type)
            {
                // A GUID's 16 bytes encode to 24 Base64 characters ending in "==", which Encode
                // strips to a 22-character id.
                return Base64UrlConverter.Encode((GetAttribute(type) ?? throw new InvalidOperationException($"Type {type.Name} is missing RuntimeTypeAttribute decoration")).Id);
            }

            private static RuntimeTypeAttribute? GetAttribute(Type type)
            {
                var attributes = type.GetCustomAttributes(typeof(RuntimeTypeAttribute), inherit: false);
                if (attributes.Length != 1)
                {
                    return null;
                }

                return attributes[0] as RuntimeTypeAttribute;
            }
        }

        private readonly Dictionary<string, TypeResolver> resolversById;
        private readonly Dictionary<Type, TypeResolver> resolversByType;
    }
}
