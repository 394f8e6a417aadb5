/*
 * Names eight attachment states; by declaration order their values run from 0 for Attached to 7
 * for Linked.
 */
namespace Quanotra.Mandate.Model
{
    public enum AttachState
    {
        Attached,
        Detached,
        Removed,
        RemoteDetached,
        None,
        Attaching,
        Alone,
        Linked,
    }
}
