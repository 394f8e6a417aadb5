/*
 * Pairs each Base interface with a lambda that constructs its implementation and hands the pair to
 * InterfaceProvider. Registering only records the lambdas, and nothing is constructed here. When
 * and how often each lambda runs is up to InterfaceProvider.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Core;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Network;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Base.Utils.Archive;

namespace Quanotra.Banking.Base.Implementation
{
    /// <summary>
    /// Registers every Base interface provider with the <see cref="InterfaceProvider"/> class.
    /// </summary>
    public sealed class BaseInterfaceInitializer
    {
        /// <summary>
        /// Has to run before any code resolves these interfaces through InterfaceProvider, or those
        /// lookups have nothing registered for them.
        /// </summary>
        public static void Initialize()
        {
            // Each implementation is built with a parameterless constructor inside its lambda, so
            // construction is deferred until the provider invokes the lambda.
            InterfaceProvider.Register<IPlatform>(() => new Core.Platform());
            InterfaceProvider.Register<IUpdater>(() => new Core.Updater());

            InterfaceProvider.Register<ISymmetricEncryption>(() => new Crypto.SymmetricEncryption());
            InterfaceProvider.Register<IHashEncoder>(() => new Crypto.HashEncoder());
            InterfaceProvider.Register<ISecurityInfoFactory>(() => new Crypto.SecurityInfoFactory());
            InterfaceProvider.Register<ISessionEncrypterFactory>(() => new Crypto.SessionEncrypterFactory());

            InterfaceProvider.Register<IUserConfigFactory>(() => new Config.UserConfigFactory());

            // The senders resolve ISymmetricEncryption when the client is built.
            InterfaceProvider.Register<INetworkClient>(() => new Network.NetworkClient());

            // The utility factories are registered the same way; IArchiverFactory maps to the
            // archiver factory, which only supports Zip.
            InterfaceProvider.Register<IDispatchQueueFactory>(() => new Utils.DispatchQueueFactory());
            InterfaceProvider.Register<IFileFactory>(() => new Utils.FileFactory());
            InterfaceProvider.Register<IArchiverFactory>(() => new Utils.Archive.ArchiverFactory());
            InterfaceProvider.Register<IXmlUtils>(() => new Utils.XmlUtils());
            InterfaceProvider.Register<IPdfFactory>(() => new Utils.PdfFactory());
        }
    }
}
