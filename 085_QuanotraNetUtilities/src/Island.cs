/*
 * Immutable island with a string id, name, author and persistence. It is created with a new Guid
 * id or deserialized by Newtonsoft.Json from its string id. Equality compares all four values,
 * while the hash uses only the id; this stays consistent because equal islands share an id.
 */
using System;
using Newtonsoft.Json;

#nullable enable

namespace Quanotra.Net.Utilities
{
    public sealed class Island : IEquatable<Island>
    {
        [JsonConstructor]
        public Island(string id, string name, string author, IslandPersistence persistence)
        {
            this.Id = id;
            this.Name = name;
            this.Author = author;
            this.Persistence = persistence;
        }

        /// <summary>
        /// The Guid is turned into the string Id via Base64UrlConverter.Encode.
        /// </summary>
        public Island(Guid id, string name, string author, IslandPersistence persistence)
            : this(Base64UrlConverter.Encode(id), name, author, persistence)
        {
        }

        public string Id { get; }

        public string Name { get; }

        public string Author { get; }

        public IslandPersistence Persistence { get; }

        public bool Equals(Island? other)
        {
            if (other is null)
            {
                return false;
            }

            if (this.Id != other.Id)
            {
                return false;
            }

            if (this.Name != other.Name)
            {
                return false;
            }

            if (this.Author != other.Author)
            {
                return false;
            }

            if (this.Persistence != other.Persistence)
            {
                return false;
            }

            return true;
        }

        public override bool Equals(object? obj)
        {
            return this.Equals(obj as Island);
        }

        public override int GetHashCode()
        {
            // Hashing only the id puts equal islands in the same bucket. Islands that share an id
            // but differ elsewhere collide but compare unequal.
            return this.Id.GetHashCode(StringComparison.Ordinal);
        }

        public static Island Create(string name, string author, IslandPersistence persistence)
        {
            // Each call uses a fresh random Guid for the id.
            return new Island(Guid.NewGuid(), name, author, persistence);
        }
    }
}
