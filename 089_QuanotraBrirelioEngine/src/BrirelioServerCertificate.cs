/*
 * Server-side certificate loaded from an embedded resource with no password.
 */
namespace Quanotra.Brirelio.Engine
{
    public class BrirelioServerCertificate : BrirelioCertificate
    {
        public BrirelioServerCertificate(string resourceId)
        : base (resourceId)
        {
        }
    }
}
