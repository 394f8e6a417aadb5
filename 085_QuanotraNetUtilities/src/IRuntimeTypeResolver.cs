#nullable enable

using System;

namespace Quanotra.Net.Utilities
{
    /// <summary>
    /// Given a type, the <see cref="IRuntimeTypeResolver"/> will return the
    /// corresponding id, encoded as a string. Given an id, the corresponding
    /// <see cref="Type"/> instance will be returned.
    /// </summary>
    public interface IRuntimeTypeResolver
    {
        /// <summary>
        /// Resolves the type using the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>The resolved type.</returns>
        /// <exception cref="InvalidOperationException">When the <paramref name="id"/> cannot be resolved.</exception>
        Type ResolveType(string id);

        /// <summary>
        /// Resolves the id using the specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>The resolved id.</returns>
        /// <exception cref="InvalidOperationException">When the <paramref name="type"/> cannot be resolved.</exception>
        string ResolveId(Type type);
    }
}
