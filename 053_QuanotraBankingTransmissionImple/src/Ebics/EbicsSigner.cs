/*
 * Carries out the EBICS signer operations for a user: building bank, partner and user records,
 * creating login sessions, generating a key store and initialization letters, sending INI, HIA and
 * HPB requests, revoking a subscriber and checking a key store password. Each operation first
 * resolves the protocol version with TryUseCustomEbicsSession, where a non-blank UseEbicsVersion
 * setting overrides the version passed in or stored in the session. It then calls a freshly built
 * 2.4 or 2.5 client from EbicsExtensions. Operations that change keys return a new session from
 * EbicsLoginSessionFactory instead of altering the one passed in. HPB supplies the bank keys that
 * RevokeSubscriber's Check(true) requires.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Ebics;
using Quanotra.Banking.Model.Ebics.Factories;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.Log;
using Quanotra.Banking.Transmission.Ebics;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Ebics;
using Quanotra.Ebics.Certificates;
using Quanotra.Ebics.Core;
using Quanotra.Ebics.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Quanotra.Banking.Transmission.Implementation.Ebics
{
	internal class EbicsSigner : IEbicsSigner
	{
		public IEbicsBank CreateBank(IUserConfig config, string hostId, string url, string name, bool useCertificate, string ebicsVersion)
		{
			//Get bank information depending on the manually set version
			Quanotra.Ebics.Interfaces.IBank bank = null;
			// The configured override wins over ebicsVersion. The library bank object is then
			// wrapped into the local model by IEbicsBankFactory.
			switch (this.TryUseCustomEbicsSession(config, ebicsVersion).ToEbicsVersion())
			{
				case EbicsVersion.V2_4:
					bank = config.CreateEbicsClientV2_4().CreateBank(hostId, url, name, useCertificate);
					break;
				case EbicsVersion.V2_5:
					bank = config.CreateEbicsClientV2_5().CreateBank(hostId, url, name, useCertificate);
					break;
				case EbicsVersion.V3_0:
					throw new NotImplementedException("Ebics 3.0 is not yet implemented. It will be in Banking v7.0");
			}

			//Create IEbicsBank from ebics chosen version (locally)
			return InterfaceProvider.Provide<IEbicsBankFactory>().Create(bank);
		}

		public IEbicsPartner CreatePartner(IUserConfig config, string partnerId, string hostId, string ebicsVersion)
		{
			//Get partner information depending on the manually set version
			IPartner partner = null;
			// Same dispatch as CreateBank. The library partner is converted to the model through
			// IEbicsPartnerFactory.
			switch (this.TryUseCustomEbicsSession(config, ebicsVersion).ToEbicsVersion())
			{
				case EbicsVersion.V2_4:
					partner = config.CreateEbicsClientV2_4().CreatePartner(partnerId, hostId);
					break;
				case EbicsVersion.V2_5:
					partner = config.CreateEbicsClientV2_5().CreatePartner(partnerId, hostId);
					break;
				case EbicsVersion.V3_0:
					throw new NotImplementedException("Ebics 3.0 is not yet implemented. It will be in Banking v7.0");
			}

			return InterfaceProvider.Provide<IEbicsPartnerFactory>().Create(partner);
		}

		public IEbicsUser CreateUser(IUserConfig config, string userId, string partnerId, string name, string email, string country, string organization, string ebicsVersion)
		{
			//Get user information depending on the manually set version
			IUser user = null;
			switch (this.TryUseCustomEbicsSession(config, ebicsVersion).ToEbicsVersion())
			{
				case EbicsVersion.V2_4:
					user = config.CreateEbicsClientV2_4().CreateUser(userId, partnerId, name, email, country, organization);
					break;
				case EbicsVersion.V2_5:
					user = config.CreateEbicsClientV2_5().CreateUser(userId, partnerId, name, email, country, organization);
					break;
				case EbicsVersion.V3_0:
					throw new NotImplementedException("Ebics 3.0 is not yet implemented. It will be in Banking v7.0");
			}

			// The model user gets the identifying fields directly and the library user object
			// through the named user argument.
			return InterfaceProvider.Provide<IEbicsUserFactory>().Create(userId, email, organization, country, user: user);
		}

		public ILoginSession CreateSession(
			IUserConfig config, 
			IEbicsUser user, 
			IEbicsPartner partner, 
			IEbicsBank bank, 
			string password, 
			string ebicsVersion, 
			IEbicsBankSigningService bankSigningService, 
			IEbicsKeyStore keyStore, 
			IEbicsBankKeys bankKeys, 
			Dictionary<EbicsOrderType, string> supportedOrderTypes)
		{
			// Only the password is validated here. A null, empty or whitespace-only password
			// raises ArgumentNullException, while null user, partner or bank values are passed on
			// unchecked.
			if (string.IsNullOrWhiteSpace(password))
			{
				throw new ArgumentNullException("Password", "Missing password");
			}

			//Get version in config file if any
			var version = this.TryUseCustomEbicsSession(config, ebicsVersion);

			return new EbicsLoginSessionFactory().Create(
				user,
				partner,
				bank,
				password,
				version,
				bankSigningService,
				keyStore,
				bankKeys);
		}

		public ILoginSession GenerateKeyStore(IUserConfig config, ILoginSession session)
		{
			// Only an expired session is rejected, because generating a key store does not need
			// activation.
			session.Check();

			var xsession = session as EbicsLoginSession;
			var xversion = this.TryUseCustomEbicsSession(config, xsession.EbicsVersion);

			IKeyStore keyStore = null;
			switch (xversion.ToEbicsVersion())
			{
				case EbicsVersion.V2_4:
					keyStore = config.CreateEbicsClientV2_4().GenerateKeyStore(xsession.ToEbicsCoreSession(config));
					break;
				case EbicsVersion.V2_5:
					// The 2.5 path casts the core session to EbicsCoreSession, so
					// ToEbicsCoreSession must return that concrete type there or an
					// InvalidCastException results.
					keyStore = config.CreateEbicsClientV2_5().GenerateKeyStore((EbicsCoreSession)xsession.ToEbicsCoreSession(config));
					break;
				case EbicsVersion.V3_0:
					throw new NotImplementedException("Ebics 3.0 is not yet implemented. It will be in Banking v7.0");
			}

			// The generated library key store is converted to its persisted model and placed in a
			// new session. User, partner, bank, password, signing service and bank keys are
			// carried over unchanged, and the version is the resolved one.
			var persistedKeyStore = InterfaceProvider.Provide<IEbicsKeyStoreFactory>().Create(keyStore.Store);

			return new EbicsLoginSessionFactory().Create(
				xsession.User,
				xsession.Partner,
				xsession.Bank,
				xsession.Password,
				xversion,
				xsession.BankSigningService,
				persistedKeyStore,
				xsession.BankKeys);
		}

		public IEbicsLetters GenerateInitializationLetters(IUserConfig config, ILoginSession session)
		{
			session.Check();

			var ebicsStructuredLetterFactory = InterfaceProvider.Provide<IEbicsStructuredLetterFactory>();

			ILetters letters = null;
			var xsession = session as EbicsLoginSession;
			var xversion = this.TryUseCustomEbicsSession(config, xsession.EbicsVersion);

			switch (xversion.ToEbicsVersion())
			{
				case EbicsVersion.V2_4:
					// Letters are requested as JSON so that each one can be parsed into a
					// structured letter below.
					letters = config.CreateEbicsClientV2_4().GenerateInitializationLetters(
						(session as EbicsLoginSession).ToEbicsCoreSession(config), 
						Quanotra.Ebics.Core.Letters.LetterType.Json);
					break;
				case EbicsVersion.V2_5:
					letters = config.CreateEbicsClientV2_5().GenerateInitializationLetters(
						(EbicsCoreSession)(session as EbicsLoginSession).ToEbicsCoreSession(config), 
						Quanotra.Ebics.Core.Letters.LetterType.Json);
					break;
				case EbicsVersion.V3_0:
					throw new NotImplementedException("Ebics 3.0 is not yet implemented. It will be in Banking v7.0");
			}

			// Each letter's bytes are read as UTF-8 text and parsed on their own. The A005, E002
			// and X002 letters map to the named arguments of the letters factory.
			var a005Letter = ebicsStructuredLetterFactory.CreateFromJson(letters.A005Letter.ToUTF8String());
			var e002Letter = ebicsStructuredLetterFactory.CreateFromJson(letters.E002Letter.ToUTF8String());
			var x002Letter = ebicsStructuredLetterFactory.CreateFromJson(letters.X002Letter.ToUTF8String());

			return InterfaceProvider.Provide<IEbicsLettersFactory>().Create(
				a005Letter: a005Letter,
				e002Letter: e002Letter,
				x002Letter: x002Letter);
		}

		public IEbicsBankKeys ExportBankKeys(IUserConfig config, ILoginSession session)
		{
			session.Check();

			// The stored bank keys are returned as they are. Check runs without the activation
			// test, so for a session without bank keys this returns null.
			return (session as EbicsLoginSession).BankKeys;
		}

		public IEbicsKeyStore ExportKeyStore(IUserConfig config, ILoginSession session)
		{
			session.Check();

			// Like ExportBankKeys, this returns the stored key store, which is null if none was
			// generated or passed in.
			return (session as EbicsLoginSession).KeyStore;
		}

		public bool IsPasswordCorrect(IUserConfig config, IEbicsKeyStore keyStore, string password, string ebicsVersion)
		{
			if (keyStore == null)
			{
				// A missing key store is reported as an operation error instead of a false result.
				throw new EbicsOperationException("Missing keystore", EbicsOperationException.Errors.MissingKeyStore, null);
			}

			var xversion = this.TryUseCustomEbicsSession(config, ebicsVersion);

			// Only the stored key store bytes and the password go to the client, and no session is
			// built.
			switch (xversion.ToEbicsVersion())
			{
				case EbicsVersion.V2_4:
					return config.CreateEbicsClientV2_4().IsPasswordCorrect(keyStore.Store, password);
				case EbicsVersion.V2_5:
					return config.CreateEbicsClientV2_5().IsPasswordCorrect(keyStore.Store, password);
				case EbicsVersion.V3_0:
					throw new NotImplementedException("Ebics 3.0 is not yet implemented. It will be in Banking v7.0");
			}

			return false;
		}

		public Task SendINIRequest(IUserConfig config, ILoginSession session)
		{
			// The work runs on the thread pool. Check runs inside the task, so an expired session
			// faults the returned task instead of throwing when the method is called.
			return Task.Run(() =>
			{
				session.Check();

				try
				{
					var xsession = session as EbicsLoginSession;
					var xversion = this.TryUseCustomEbicsSession(config, xsession.EbicsVersion);

					switch (xversion.ToEbicsVersion())
					{
						case EbicsVersion.V2_4:
							config.CreateEbicsClientV2_4().SendINIRequest((session as EbicsLoginSession).ToEbicsCoreSession(config));
							break;
						case EbicsVersion.V2_5:
							config.CreateEbicsClientV2_5().SendINIRequest((EbicsCoreSession)(session as EbicsLoginSession).ToEbicsCoreSession(config));
							break;
						case EbicsVersion.V3_0:
							throw new NotImplementedException("Ebics 3.0 is not yet implemented. It will be in Banking v7.0");
					}
				}
				catch (Exception e)
				{
					// Failures, including the NotImplementedException for 3.0, go to the Handle
					// extension with the config. Whether the task faults depends on whether Handle
					// throws.
					e.Handle(config);
				}
			});
		}

		public Task SendHIARequest(IUserConfig config, ILoginSession session)
		{
			// Same flow as SendINIRequest: an expired session faults the task, and errors from the
			// exchange go to Handle.
			return Task.Run(() =>
			{
				session.Check();

				try
				{
					var xsession = session as EbicsLoginSession;
					var xversion = this.TryUseCustomEbicsSession(config, xsession.EbicsVersion);

					switch (xversion.ToEbicsVersion())
					{
						case EbicsVersion.V2_4:
							config.CreateEbicsClientV2_4().SendHIARequest((session as EbicsLoginSession).ToEbicsCoreSession(config));
							break;
						case EbicsVersion.V2_5:
							config.CreateEbicsClientV2_5().SendHIARequest((EbicsCoreSession)(session as EbicsLoginSession).ToEbicsCoreSession(config));
							break;
						case EbicsVersion.V3_0:
							throw new NotImplementedException("Ebics 3.0 is not yet implemented. It will be in Banking v7.0");
					}
				}
				catch (Exception e)
				{
					e.Handle(config);
				}
			});
		}

		public Task<ILoginSession> SendHPBRequest(IUserConfig config, ILoginSession session)
		{
			return Task.Run<ILoginSession>(() =>
			{
				session.Check();

				var xsession = session as EbicsLoginSession;
				// These are declared outside the try so that the catch block can build a fallback
				// session with the same user data and version.
				var xversion = this.TryUseCustomEbicsSession(config, xsession.EbicsVersion);

				try
				{
					IHPBResult hpbresult = null;

					switch (xversion.ToEbicsVersion())
					{
						case EbicsVersion.V2_4:
							hpbresult = config.CreateEbicsClientV2_4().SendHPBRequest((session as EbicsLoginSession).ToEbicsCoreSession(config));
							break;
						case EbicsVersion.V2_5:
							hpbresult = config.CreateEbicsClientV2_5().SendHPBRequest((EbicsCoreSession)(session as EbicsLoginSession).ToEbicsCoreSession(config));
							break;
						case EbicsVersion.V3_0:
							throw new NotImplementedException("Ebics 3.0 is not yet implemented. It will be in Banking v7.0");
					}

					// The HPB result holds both a key store and the bank keys. Both are converted
					// to persisted models and replace the session's values, which gives the new
					// session bank keys and so passes Check(true).
					var persistedKeyStore = InterfaceProvider.Provide<IEbicsKeyStoreFactory>().Create(hpbresult.KeyStore.Store);
					var persistedBankKeys = InterfaceProvider.Provide<IEbicsBankKeysFactory>().Create(
						hpbresult.BankKeys.E002Key,
						hpbresult.BankKeys.X002Key,
						hpbresult.BankKeys.E002Digest,
						hpbresult.BankKeys.X002Digest);

					return new EbicsLoginSessionFactory().Create(
						xsession.User,
						xsession.Partner,
						xsession.Bank,
						xsession.Password,
						xversion,
						xsession.BankSigningService,
						persistedKeyStore,
						persistedBankKeys);
				}
				catch (Exception x)
				{
					try
					{
						x.Handle(config);

						// If Handle does not throw, the session keeps its key store but is returned
						// without bank keys, which leaves it unactivated.
						return new EbicsLoginSessionFactory().Create(
						xsession.User,
						xsession.Partner,
						xsession.Bank,
						xsession.Password,
						xversion,
						xsession.BankSigningService,
						xsession.KeyStore,
						null);
					}
					catch (LoginException l)
					{
						// A LoginException thrown by Handle becomes UserNotActivatedException,
						// with the original as inner exception. Other exceptions from Handle are
						// not caught here and fault the task.
						throw new UserNotActivatedException("The user has not been activated yet", l);
					}
				}
			});
		}

		public Task RevokeSubscriber(IUserConfig config, ILoginSession session)
		{
			return Task.Run(() =>
			{
				// Check(true) requires bank keys, so a session can be revoked only if it got them
				// from a successful SendHPBRequest or from CreateSession.
				session.Check(true);

				try
				{
					var xsession = session as EbicsLoginSession;
					var xversion = this.TryUseCustomEbicsSession(config, xsession.EbicsVersion);

					switch (xversion.ToEbicsVersion())
					{
						case EbicsVersion.V2_4:
							config.CreateEbicsClientV2_4().RevokeSubscriber((session as EbicsLoginSession).ToEbicsCoreSession(config));
							break;
						case EbicsVersion.V2_5:
							config.CreateEbicsClientV2_5().RevokeSubscriber((EbicsCoreSession)(session as EbicsLoginSession).ToEbicsCoreSession(config));
							break;
						case EbicsVersion.V3_0:
							throw new NotImplementedException("Ebics 3.0 is not yet implemented. It will be in Banking v7.0");
					}
				}
				catch (Exception e)
				{
					e.Handle(config);
				}
			});
		}

		/// <summary>
		/// Get the ebics version to use. If an ebics version is forced in the configuration, that version is favored over the session version.
		/// </summary>
		private string TryUseCustomEbicsSession(IUserConfig config, string sessionEbicsVersion)
		{
			// The setting is read again on each call. A non-blank value is logged on each use:
			// with "2.5" configured, a session stored as "2.4" is handled by the 2.5 client.
			var v = InterfaceProvider.Provide<IConfiguration>().GetString("UseEbicsVersion");
			if(!string.IsNullOrWhiteSpace(v))
			{
				InterfaceProvider.Provide<ILogger>().WriteLine(config, "Tranmission::EbicsSigner - Using custom ebics version {0}", v);
			}

			// When EnsureNull yields null for the setting, the caller's version is used. That
			// version may itself be null, which ToEbicsVersion maps to 2.4.
			return v.EnsureNull() ?? sessionEbicsVersion;
		}
	}
}
