/*
 * Two fetch modes: read through the cache or bypass it.
 */
namespace Quanotra.Net.Utilities;

public enum HttpCacheFetchMode
{
    UseCache,
    BypassCache,
}
