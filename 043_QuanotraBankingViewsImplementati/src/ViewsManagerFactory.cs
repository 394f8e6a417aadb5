/*
 * Creates a ViewsManager, which opens but does not load the Views database. logDatabase defaults
 * to false.
 */
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Views.Implementation
{
    internal class ViewsManagerFactory : IViewsManagerFactory
    {
        public IViewsManager    Create(IUserConfig config, bool logDatabase = false)
        {
            return new ViewsManager(config, logDatabase);
        }
    }
}
