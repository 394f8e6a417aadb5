/*
 * Session state for EBICS calls: a string key-value store for session parameters, plus the
 * configuration, user, bank and partner in use.
 */
using Quanotra.Ebics.Core.Interfaces;
using Quanotra.Ebics.Core.Client;

namespace Quanotra.Ebics.Core
{
    public interface IEbicsCoreSession
    {
        void                 AddSessionParam(string key, string value);
        string               GetSessionParam(string key);

        IConfiguration       Configuration { get; }
        EbicsUser            User { get; }
        IEbicsBank           Bank { get; }
        IEbicsPartner        Partner { get; }
    }
}
