/*
 * Extracts the version and short assembly name of a type's assembly by splitting its
 * assembly-qualified name on commas.
 */
namespace Quanotra.Net.Utilities
{
    public static class AssemblyInspector
    {
        public static string GetVersion<T>()
        {
            var name = typeof(T).AssemblyQualifiedName!;
            return name.Split(',')[2].Split('=')[1];
        }

        public static string GetShortName<T>()
        {
            var name = typeof(T).AssemblyQualifiedName!;
            return name.Split(',')[1].Trim();
        }
    }
}
