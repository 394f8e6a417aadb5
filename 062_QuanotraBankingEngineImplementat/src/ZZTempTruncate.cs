// TEMPORARY until 064 has Truncate: remove before report.
namespace Quanotra.Banking.Base.Extensions
{
    internal static class TempTruncate
    {
        public static string Truncate(this string text, int length) => text.Length <= length ? text : text.Substring(0, length);
    }
}
