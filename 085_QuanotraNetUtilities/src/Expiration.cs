/*
 * Lists the expiration choices Never, Minute, Hour and Day, in that order.
 */
namespace Quanotra.Net.Utilities;

public enum Expiration
{
    Never,
    Minute,
    Hour,
    Day,
}
