/*
 * Immutable pair of a stored string and a public flag. Update returns a new instance rather than
 * changing this one, so callers must store the result.
 */
namespace Quanotra.Banking.Storage.Implementation.LocalStorage
{
    /// <summary>
    /// This is the local storage entry
    /// </summary>
    internal class LocalStorageEntry
    {
        public LocalStorageEntry(string value, bool isPublic)
        {
            this.Value = value;
            this.IsPublic = isPublic;
        }

        public LocalStorageEntry Update(string value, bool isPublic)
        {
            return new LocalStorageEntry(value, isPublic);
        }

        public string Value { get; }

        public bool IsPublic { get; }
    }
}
