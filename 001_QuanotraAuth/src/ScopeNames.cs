/*
 * Defines four public string constants, each a short lowercase scope name.
 */
namespace Quanotra.Auth
{
    public static class ScopeNames
    {
        public const string Cresus = "cresus";
        public const string Login = "login";
        public const string Web = "web";
        public const string Nwp = "nwp";
    }
}
