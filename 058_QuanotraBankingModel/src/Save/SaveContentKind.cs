/*
 * Kinds of data that can be chosen for saving: events, logs and EBICS certificates.
 */
namespace Quanotra.Banking.Model.Save
{
    public enum SaveContentKind
    {
        Events,
        Logs,
        EbicsCertificates
    }
}
