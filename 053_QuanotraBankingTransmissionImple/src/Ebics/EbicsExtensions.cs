/*
 * Helpers that turn an EbicsLoginSession and a user configuration into objects of the
 * Quanotra.Ebics library for protocol 2.4 or 2.5. ToEbicsVersion maps version strings to the enum.
 * Both client factories share GetEbicsClientStandardParams, which picks a locale from the user
 * config and reads the TraceEbicsCommunication switch. ToEbicsCoreSession rebuilds core key store
 * and bank keys objects from the session's persisted forms before opening a session on the
 * matching client. Check guards other operations against a session without a user or, optionally,
 * without bank keys.
 */
using System;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Ebics;
using Quanotra.Ebics.Certificates;
using Quanotra.Ebics.Core;
using Quanotra.Ebics.Interfaces;
using Quanotra.Ebics.Wrappers;

namespace Quanotra.Banking.Transmission.Implementation.Ebics
{
	internal static class EbicsExtensions
	{
		/// <summary>
		/// Convert the EbicsOrderType in session to its corresponding file extension
		/// </summary>
		public static string GetFileExtension(this EbicsOrderType ebicsOrderType)
		{
			// All XML-based order types share one extension. Any type not listed, including enum
			// members added later, raises ArgumentException rather than yielding a default.
			switch (ebicsOrderType)
			{
				case EbicsOrderType.Camt052_AccountReport:
				case EbicsOrderType.Camt053_Statement:
				case EbicsOrderType.Camt054_Notification:
				case EbicsOrderType.Pain002_StatusReport:
				case EbicsOrderType.Archive_AllPaymentResults:
					return ".xml";
				case EbicsOrderType.V11_Bvr: return ".v11";
				case EbicsOrderType.PDF_EDocument: return ".pdf";
				case EbicsOrderType.Dta_CreditTransfer: return ".txt";
				default:
					throw new ArgumentException(string.Format("Unsupported ebics order type {0}", ebicsOrderType), nameof(ebicsOrderType));
			}
		}

		public static IEbicsCoreSession ToEbicsCoreSession(this EbicsLoginSession session, IUserConfig config)
		{
			// A missing key store or missing bank keys stays null, so a session that has neither
			// can still be converted, and both library arguments to CreateSession are then null.
			var keyStore = session.KeyStore == null
				? null
				: CertificatesFactory.Instance.CreateKeyStore(session.KeyStore.Store);

			var bankKeys = session.BankKeys == null
				? null
				: CertificatesFactory.Instance.CreateBankKeys(session.BankKeys.E002Key, session.BankKeys.X002Key, session.BankKeys.E002Digest, session.BankKeys.X002Digest);

			// ToEbicsVersion throws for unknown strings and maps a blank version to 2.4, so 3.0 is
			// the only value that reaches a throw in this switch.
			switch (session.EbicsVersion.ToEbicsVersion())
			{
				case EbicsVersion.V2_4:
					return config.CreateEbicsClientV2_4().CreateSession(
						session.User.User, 
						session.Partner.Partner, 
						session.Bank.Bank, 
						session.Password, 
						keyStore, 
						bankKeys);
				case EbicsVersion.V2_5:
					return config.CreateEbicsClientV2_5().CreateSession(
						session.User.User, 
						session.Partner.Partner, 
						session.Bank.Bank, 
						session.Password, 
						keyStore, 
						bankKeys);
				case EbicsVersion.V3_0:
					throw new NotImplementedException("Ebics 3.0 is not yet implemented. It will be in Banking v7.0");
			}

			return null;
		}

		public static Quanotra.Ebics.V24.Wrappers.EbicsClientWrapper CreateEbicsClientV2_4(this IUserConfig config)
		{
			// Both client builders take the same locale and tracing flag, so the 2.4 and 2.5
			// clients differ only in wrapper type.
			var (locale, traceEbicsCommunication) = config.GetEbicsClientStandardParams();

			return new Quanotra.Ebics.V24.Wrappers.EbicsClientWrapper(
				new Product(config.SoftwareName, locale),
				traceEbicsCommunication ? EbicsTracing.On : EbicsTracing.Off);
		}

		public static EbicsClientWrapper CreateEbicsClientV2_5(this IUserConfig config)
		{
			var (locale, traceEbicsCommunication) = config.GetEbicsClientStandardParams();

			return new EbicsClientWrapper(
				new Product(config.SoftwareName, locale),
				traceEbicsCommunication ? EbicsTracing.On : EbicsTracing.Off);
		}

		private static (string locale, bool traceEbicsCommunication) GetEbicsClientStandardParams(this IUserConfig config)
		{
			// fr-CH is the fallback when Locale is null or unmatched. Matching is case-insensitive
			// through ToLower, so "DE" gives "de-CH", while "en-GB" falls back to "fr-CH".
			var locale = "fr-CH";
			switch (config.Locale?.ToLower())
			{
				case "fr":
				case "fr-ch":
					locale = "fr-CH";
					break;
				case "de":
				case "de-ch":
					locale = "de-CH";
					break;
				case "en":
				case "en-us":
					locale = "en-US";
					break;
				case "it":
				case "it-ch":
					locale = "it-CH";
					break;
			}

			// Tracing is read from the IConfiguration provided by InterfaceProvider, not from
			// IUserConfig.
			var traceEbicsCommunication = InterfaceProvider.Provide<IConfiguration>().GetBool("TraceEbicsCommunication").ToValue();

			return (locale, traceEbicsCommunication);
		}

		/// <summary>
		/// Check that the session has not expired and, optionally, that the user has been activated
		/// </summary>
		public static void Check(this ILoginSession session, bool checkActivation = false)
		{
			var xsession = session as EbicsLoginSession;

			// A null User is reported as an expired session, and this check runs before the
			// activation check.
			if (xsession.User == null)
			{
				throw new SessionExpiredException("The session has expired", null);
			}

			// Only when activation is requested is a null BankKeys value reported as an
			// unactivated user.
			if (checkActivation && xsession.BankKeys == null)
			{
				throw new EbicsOperationException("User has not been activated", EbicsOperationException.Errors.UserNotActivated, null);
			}
		}

		public static EbicsVersion ToEbicsVersion(this string version)
		{
			// A null, empty or whitespace version defaults to 2.4. The comparisons are exact, so
			// "2.50" or " 2.5" throw ArgumentException.
			if(string.IsNullOrWhiteSpace(version) || version == "2.4")
			{
				return EbicsVersion.V2_4;
			}

			if(version == "2.5")
			{
				return EbicsVersion.V2_5;
			}

			if(version == "3.0")
			{
				return EbicsVersion.V3_0;
			}

			throw new ArgumentException($"Unsupported Ebics version {version}");
		}
	}
}
