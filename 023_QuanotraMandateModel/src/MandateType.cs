/*
 * Numbers the mandate kinds from 1, so default(MandateType), which is 0, matches none of them.
 */
namespace Quanotra.Mandate.Model
{
    public enum MandateType
    {
        Shared = 1,
        Local,
        Child,
        Parent,
        PilotClient,
        Multi,
    }
}
