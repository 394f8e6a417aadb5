/*
 * Registers a delegate that builds a ViewsManagerFactory, making views managers reachable through
 * InterfaceProvider.
 */
using Quanotra.Banking.Base;

namespace Quanotra.Banking.Views.Implementation
{
    public static class ViewsInterfaceInitializer
    {
        public static void Initialize()
        {
            InterfaceProvider.Register<IViewsManagerFactory>(() => new ViewsManagerFactory());
        }
    }
}
