/*
 * Client-side certificate loaded from an embedded resource; its only constructor requires a
 * password.
 */
namespace Quanotra.Brirelio.Engine
{
    public class BrirelioClientCertificate : BrirelioCertificate
    {
        public BrirelioClientCertificate(string resourceId, byte[] password)
        : base (resourceId, password)
        {
        }
    }
}
