/*
 * Registers one factory delegate per API interface with InterfaceProvider, so later requests for
 * these six interfaces get these implementations. Initialize must run before any such request.
 */
using Quanotra.Banking.Api;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Implementation;
using Quanotra.Banking.Api.Implementation.Commands;
using Quanotra.Banking.Api.Implementation.Queries;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Base;
using Quanotra.Banking.Api.Commands.Internals;

namespace Quanotra.Banking.Api.Implementation
{
    public sealed class ApiInterfaceInitializer
    {
        public static void Initialize()
        {
            InterfaceProvider.Register<IServiceFactory>(() => new ServiceFactory());
            InterfaceProvider.Register<ICommandFactory>(() => new Implementation.Commands.CommandFactory());
            InterfaceProvider.Register<IQueryFactory>(() => new Implementation.Queries.QueryFactory());
            InterfaceProvider.Register<IQueryAbortFactory>(() => new QueryAbortFactory());
            // The PasswordsStore and LicensesStore constructors ask InterfaceProvider for
            // IEncryptedStoreFactory, so that interface must be registered before either delegate
            // is invoked.
            InterfaceProvider.Register<IPasswordsStore>(() => new PasswordsStore());
            InterfaceProvider.Register<ILicensesStore>(() => new LicensesStore());
        }
    }
}
