/*
 * Holds one fixed connection context for each supported pair of protocol version and mode:
 * endpoint URI, client certificate and server certificate. The static constructor fills a
 * dictionary with six contexts, V3 and V4 under Test, ProdTest and Production, and Get looks them
 * up by that pair. Each endpoint URI can be redirected to another host through an environment
 * variable when the context is built. BrirelioWebService uses the client certificate to sign
 * requests and decrypt responses, and the server certificate to encrypt requests and check
 * response signatures.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Quanotra.Brirelio.Properties;

namespace Quanotra.Brirelio.Net
{
	public class BrirelioWebServiceContext : IBrirelioWebServiceContext
	{
		/// <summary>
		/// Every context and certificate is created here on first use of the type; if any
		/// certificate fails to load, the type initializer throws and every later use of the class
		/// fails.
		/// </summary>
		static BrirelioWebServiceContext()
		{
			BrirelioWebServiceContext.contexts = new Dictionary<ContextKey, IBrirelioWebServiceContext> ();

			// Both versions use the same test certificate pair in Test mode.
			var key = new ContextKey (BrirelioVersion.V3, BrirelioMode.Test);
			BrirelioWebServiceContext.contexts[key] = new BrirelioWebServiceContext (
				key,
				Urls.V3Test,
				Certificates.TestClient,
				Certificates.TestServer
			);

			key = new ContextKey (BrirelioVersion.V4, BrirelioMode.Test);
			BrirelioWebServiceContext.contexts[key] = new BrirelioWebServiceContext (
				key,
				Urls.V4Test,
				Certificates.TestClient,
				Certificates.TestServer
			);

			// ProdTest uses the same production certificates as Production for its version and
			// differs only in the URL.
			key = new ContextKey (BrirelioVersion.V3, BrirelioMode.ProdTest);
			BrirelioWebServiceContext.contexts[key] = new BrirelioWebServiceContext (
				key,
				Urls.V3ProdTest,
				Certificates.V3ProdClient,
				Certificates.V3ProdServer
			);

			key = new ContextKey (BrirelioVersion.V4, BrirelioMode.ProdTest);
			BrirelioWebServiceContext.contexts[key] = new BrirelioWebServiceContext (
				key,
				Urls.V4ProdTest,
				Certificates.V4ProdClient,
				Certificates.V4ProdServer
			);

			key = new ContextKey (BrirelioVersion.V3, BrirelioMode.Production);
			BrirelioWebServiceContext.contexts[key] = new BrirelioWebServiceContext (
				key,
				Urls.V3Prod,
				Certificates.V3ProdClient,
				Certificates.V3ProdServer
			);

			key = new ContextKey (BrirelioVersion.V4, BrirelioMode.Production);
			BrirelioWebServiceContext.contexts[key] = new BrirelioWebServiceContext (
				key,
				Urls.V4Prod,
				Certificates.V4ProdClient,
				Certificates.V4ProdServer
			);
		}

		/// <summary>
		/// Private so that the six contexts from the static constructor are the only instances.
		/// </summary>
		private BrirelioWebServiceContext(ContextKey key, string url, X509Certificate2 clientCertificate, X509Certificate2 serverCertificate)
		{
			this.key = key;
			this.uri = BrirelioWebServiceContext.GetDistributorUri (url);
			this.clientCertificate = clientCertificate;
			this.serverCertificate = serverCertificate;
		}

		/// <summary>
		/// The setting QUANOTRA_BRIRELIO_DISTRIBUTOR (environment), e.g. "http://127.0.0.1:8455",
		/// replaces the scheme, host and port of the distributor URLs and keeps their paths.
		/// </summary>
		private static Uri GetDistributorUri(string url)
		{
			// The variable is read once per context while the type initializes, so changing it
			// later has no effect in a running process.
			var uri = new Uri (url);
			var distributor = Environment.GetEnvironmentVariable ("QUANOTRA_BRIRELIO_DISTRIBUTOR");

			return string.IsNullOrEmpty (distributor) ? uri : new Uri (new Uri (distributor), uri.PathAndQuery);
		}

		/// <summary>
		/// A version and mode pair not registered in the static constructor makes the dictionary
		/// indexer throw KeyNotFoundException.
		/// </summary>
		public static IBrirelioWebServiceContext Get(BrirelioVersion version, BrirelioMode mode)
		{
			return BrirelioWebServiceContext.contexts[new ContextKey (version, mode)];
		}

		/// <summary>
		/// Only the version of the key is exposed; the mode stays internal to the lookup.
		/// </summary>
		public BrirelioVersion Version
		{
			get { return this.key.Version; }
		}
		public Uri Uri
		{
			get { return this.uri; }
		}
		public X509Certificate2 ClientCertificate
		{
			get { return this.clientCertificate; }
		}
		public X509Certificate2 ServerCertificate
		{
			get { return this.serverCertificate; }
		}

		/// <summary>
		/// Value-equality key so that a freshly built key in Get finds the entry stored under an
		/// equal key.
		/// </summary>
		private sealed class ContextKey : IEquatable<ContextKey>
		{
			public ContextKey(BrirelioVersion version, BrirelioMode mode)
			{
				this.version = version;
				this.mode = mode;
			}

			public BrirelioVersion Version
			{
				get { return this.version; }
			}
			public BrirelioMode Mode
			{
				get { return this.mode; }
			}

			public override string ToString()
			{
				// Gives the enum names joined by a dot, for example "V3.Test".
				return string.Format ("{0}.{1}", this.version, this.mode);
			}

			public override int GetHashCode()
			{
				// Equal keys give equal hashes; keys whose XOR collides are still told apart by
				// Equals, which compares both fields.
				return this.version.GetHashCode () ^ this.mode.GetHashCode ();
			}
			public override bool Equals(object obj)
			{
				return this.Equals (obj as ContextKey);
			}
			/// <summary>
			/// Returns false for null, which the object overload passes when the argument is not a
			/// ContextKey.
			/// </summary>
			public bool Equals(ContextKey other)
			{
				if (object.ReferenceEquals (this, other))
				{
					return true;
				}
				else
				{
					if (other != null)
					{
						if (this.version == other.version &&
							this.mode == other.mode)
						{
							return true;
						}
					}
				}

				return false;
			}
			
			private readonly BrirelioVersion version;
			private readonly BrirelioMode mode;
		}

		/// <summary>
		/// Each context passes one of these through GetDistributorUri, so the host actually used
		/// may differ.
		/// </summary>
		private static class Urls
		{
			public const string V2Test				 = "https://tst.itserve.ch/itserve/lohnstandard/testing/refapps2/receiver-webservice/20051002-0.0/SalaryDeclarationService";
			public const string V3Test				 = "https://tst.itserve.ch/itserve/lohnstandard/testing/refapps2/receiver-webservice/20090803-0.0/SalaryDeclarationService";
			public const string V4Test				 = "https://tst.itserve.ch/itserve/lohnstandard/testing/refapps2/receiver-webservice/20130514-0.0/SalaryDeclarationService";

			public const string V2ProdTest			 = "https://tst.itserve.ch/itserve/lohnstandard/prod/refapps2/receiver-webservice/20051002-0.0/SalaryDeclarationService";
			public const string V3ProdTest			 = "https://tst.itserve.ch/itserve/lohnstandard/prod/refapps2/receiver-webservice/20090803-0.0/SalaryDeclarationService";
			public const string V4ProdTest			 = "https://tst.itserve.ch/itserve/lohnstandard/prod/refapps2/receiver-webservice/20130514-0.0/SalaryDeclarationService";

			public const string V3Prod				 = "https://distributor.brirelio.ch/services/elm/SalaryDeclaration/20090803";
			public const string V4Prod				 = "https://distributor.brirelio.ch/services/elm/SalaryDeclaration/20130514";
		}

		/// <summary>
		/// The fields initialize on first access, which happens inside the outer static
		/// constructor.
		/// </summary>
		private static class Certificates
		{
			/// <summary>
			/// Client certificates are loaded with a password, because they carry the private key
			/// used for signing and decryption.
			/// </summary>
			public static readonly X509Certificate2 TestClient = new X509Certificate2 (Resources.TestClient, Encoding.ASCII.GetString (Passwords.Test));
			public static readonly X509Certificate2 V3ProdClient = new X509Certificate2 (Resources.V3ProductionClient, Encoding.ASCII.GetString (Passwords.V3Prod));
			public static readonly X509Certificate2 V4ProdClient = new X509Certificate2 (Resources.V4ProductionClient, Encoding.ASCII.GetString (Passwords.V4Prod));

			/// <summary>
			/// Server certificates are loaded without a password and serve for encryption and
			/// signature checks.
			/// </summary>
			public static readonly X509Certificate2 TestServer = new X509Certificate2 (Resources.TestServer);
			public static readonly X509Certificate2 V3ProdServer = new X509Certificate2 (Resources.V3ProductionServer);
			public static readonly X509Certificate2 V4ProdServer = new X509Certificate2 (Resources.V4ProductionServer);

			/// <summary>
			/// The bytes are turned back into ASCII strings when the client certificates load.
			/// </summary>
			private static class Passwords
			{
				public static readonly byte[] Test = Encoding.ASCII.GetBytes ("TEST_CERTIFICATE_PASSWORD");
				public static readonly byte[] V3Prod = Encoding.ASCII.GetBytes ("V3_PRODUCTION_CERTIFICATE_PASSWORD");
				public static readonly byte[] V4Prod = Encoding.ASCII.GetBytes ("V4_PRODUCTION_CERTIFICATE_PASSWORD");
			}
		}

		
		/// <summary>
		/// Filled only by the static constructor and read only by Get afterwards.
		/// </summary>
		private static readonly Dictionary<ContextKey, IBrirelioWebServiceContext> contexts;
		
		private readonly ContextKey key;
		private readonly Uri uri;
		private readonly X509Certificate2 clientCertificate;
		private readonly X509Certificate2 serverCertificate;
	}
}
