/*
 * Registers a lambda that creates an EngineProviderFactory as the IEngineProviderFactory
 * implementation in InterfaceProvider.
 */
using Quanotra.Banking.Base;

namespace Quanotra.Banking.Engine.Implementation
{
    public sealed class EngineInterfaceInitializer
    {
        public static void Initialize()
        {
            InterfaceProvider.Register<IEngineProviderFactory>(() => new EngineProviderFactory());
        }
    }
}
