/*
 * Lazily created singleton that builds messaging route names from the same verbs as the HTTP
 * routes.
 */
namespace Quanotra.Banking.Shell.Backend
{
    internal class MessagingBackendConfiguration
    {
        /// <summary>
        /// Drops the leading slash of the HTTP relative route, e.g. /banking/v3/query becomes
        /// banking/v3/query.
        /// </summary>
        private string Route(string verb, bool version = true)
        {
            return HttpServerConfigManager.Instance.GetRelativeRoute(verb, version).TrimStart('/');
        }

        public static MessagingBackendConfiguration Instance
        {
            get
            {
                if (MessagingBackendConfiguration.instance is null)
                {
                    MessagingBackendConfiguration.instance = new MessagingBackendConfiguration();
                }

                return MessagingBackendConfiguration.instance;
            }
        }

        private MessagingBackendConfiguration()
        {
        }

        private static MessagingBackendConfiguration instance;
    }
}
