/*
 * Lists the two response outcomes: plain acceptance, or acceptance with a warning.
 */
namespace Quanotra.Brirelio.Engine.Data
{
    public enum ResponseCode
    {
        Accepted,
        AcceptedWithWarning,
    }
}
