/*
 * Wires the transmission layer into InterfaceProvider by registering a lambda that builds the
 * implementation for each interface. The registrations cover the login credential and session
 * factories, the signers, transmitters and login-object factories, and the Ebics and Clx signers
 * and transmitters. Each call hands over a lambda rather than an instance, so InterfaceProvider
 * decides when objects are built.
 */
using Quanotra.Banking.Base;

using Quanotra.Banking.Transmission.Ebics;
using Quanotra.Banking.Transmission.Clx;

using Quanotra.Banking.Transmission.Implementation.Ebics;
using Quanotra.Banking.Transmission.Implementation.Clx;

using Quanotra.Banking.Transmission.Login;

using Quanotra.Banking.Transmission.PostFinance;
using Quanotra.Banking.Transmission.Implementation.PostFinance;
using Quanotra.Banking.Transmission.Implementation.Login;

namespace Quanotra.Banking.Transmission.Implementation
{
	public static class TransmissionInterfaceInitializer
	{
		public static void Initialize()
		{
			// Login

			InterfaceProvider.Register<ILoginCredentialsFactory> (() => new LoginCredentialsFactory ());
			// Like the credentials factory above it, the session factory restores saved objects
			// from JSON through its own converter, which accepts only certain contract types.
			InterfaceProvider.Register<ILoginSessionFactory> (() => new LoginSessionFactory ());

			// PostFinance

			InterfaceProvider.Register<IEFinanceSigner> (() => new EFinanceSigner ());
			InterfaceProvider.Register<IEFinanceTransmitter> (() => new EFinanceTransmitter ());
			InterfaceProvider.Register<IPostFinanceSigner> (() => new PostFinanceSigner ());
			InterfaceProvider.Register<IPostFinanceTransmitter> (() => new PostFinanceTransmitter ());

			InterfaceProvider.Register<IPostFinanceIdLoginChallengeFactory> (() => new PostFinanceIdLoginChallengeFactory ());
			InterfaceProvider.Register<IPostFinanceAppSessionFactory> (() => new PostFinanceAppSessionFactory ());
			InterfaceProvider.Register<IMobileIdSessionFactory> (() => new MobileIdSessionFactory ());

			// Ebics

			InterfaceProvider.Register<IEbicsSigner> (() => new EbicsSigner ());
			InterfaceProvider.Register<IEbicsTransmitter> (() => new EbicsTransmitter ());

			// Clx

			InterfaceProvider.Register<IClxSigner> (() => new ClxSigner ());
			InterfaceProvider.Register<IClxTransmitter> (() => new ClxTransmitter ());
		}
	}
}
