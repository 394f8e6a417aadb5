namespace Quanotra.Ebics.Core.Interfaces
{
    /// <summary>
    /// Provides interface application text resources.
    /// </summary>
    public interface ITextResources
    {
        /// <summary>
        /// Looks up localised text by key.
        /// </summary>
        string  GetString(string key);
    }
}
