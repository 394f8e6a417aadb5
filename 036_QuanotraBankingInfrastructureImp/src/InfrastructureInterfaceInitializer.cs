/*
 * Registers the infrastructure factory with InterfaceProvider so later lookups can create
 * infrastructures.
 */
using Quanotra.Banking.Base;

namespace Quanotra.Banking.Infrastructure.Implementation
{
    public static class InfrastructureInterfaceInitializer
    {
        public static void Initialize()
        {
            InterfaceProvider.Register<IInfrastructureFactory>(() => new InfrastructureFactory());
        }
    }
}
