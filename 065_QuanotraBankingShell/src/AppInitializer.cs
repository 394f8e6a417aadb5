/*
 * Startup routine for the whole process. It registers each layer's implementations by calling its
 * interface initializer in a fixed order, then configures the network client from configuration.
 * Anything that resolves services through InterfaceProvider depends on Initialize having run
 * first. The single instance is created eagerly in a static field.
 */
using Quanotra.Banking.Api.Implementation;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Implementation;
using Quanotra.Banking.Base.Network;
using Quanotra.Banking.Business.Implementation;
using Quanotra.Banking.Engine.Implementation;
using Quanotra.Banking.EventStore.Implementation;
using Quanotra.Banking.Infrastructure.Implementation;
using Quanotra.Banking.Model.Implementation;
using Quanotra.Banking.Storage.Implementation;
using Quanotra.Banking.Transmission.Implementation;
using Quanotra.Banking.Views.Implementation;

namespace Quanotra.Banking.Shell
{
    #nullable enable

    internal sealed class AppInitializer
    {


        public static AppInitializer Instance
        {
            get
            {
                return AppInitializer.instance;
            }
        }


        /// <summary>
        /// The network client step comes last because it resolves INetworkClient and IConfiguration
        /// from InterfaceProvider, and the initializers above must have registered them first.
        /// </summary>
        public void Initialize()
        {
            BaseInterfaceInitializer.Initialize();
            StorageInterfaceInitializer.Initialize();
            ModelInterfaceInitializer.Initialize();
            EventStoreInterfaceInitializer.Initialize();
            BusinessInterfaceInitializer.Initialize();
            TransmissionInterfaceInitializer.Initialize();
            ViewsInterfaceInitializer.Initialize();
            EngineInterfaceInitializer.Initialize();
            InfrastructureInterfaceInitializer.Initialize();
            ApiInterfaceInitializer.Initialize();

            ConfigureNetworkClient();
        }



        /// <summary>
        /// Applies the defined network settings to the Cresus network client.
        /// It make Cresus frontend able to communicate with the Cresus backend.
        /// </summary>
        private static void ConfigureNetworkClient()
        {
            INetworkClient networkClient = InterfaceProvider.Provide<INetworkClient>();
            Quanotra.Banking.Storage.IConfiguration configuration = InterfaceProvider.Provide<Quanotra.Banking.Storage.IConfiguration>();

            // Method groups are passed rather than values, so the client reads bool, string and
            // general settings from configuration each time it asks for them.
            networkClient.Configure
            (
                configuration.GetBool,
                configuration.GetString,
                configuration.Get
            );
        }



        /// <summary>
        /// Private, so the static field holds the only instance.
        /// </summary>
        private AppInitializer()
        {
            //Nothing to do
        }


        #region Instance fields


        private static AppInitializer instance = new AppInitializer();


        #endregion


    }
}
