/*
 * Declares a key-based settings store with untyped, string, bool and int reads, typed writes and
 * Reset; the bool and int reads return nullable values.
 */
namespace Quanotra.Banking.Storage
{
    public interface IConfiguration
    {
        object Get(string key);
        string GetString(string key);
        bool? GetBool(string key);
        int? GetInt(string key);

        void SetString(string key, string value);
        void SetBool(string key, bool value);
        void SetInt(string key, int value);
        void Reset();
    }
}
