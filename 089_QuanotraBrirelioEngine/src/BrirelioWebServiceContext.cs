/*
 * Keeps one fixed bundle of connection settings per protocol version and mode: an endpoint Uri, a
 * client and a server certificate, and an XML validator. The bundles live in a private static
 * table that the static constructor fills once. Callers fetch a bundle with Get, either by version
 * and mode or by a ready key. They then read its properties or build a ping body with
 * CreatePingRequest. Nested static classes supply the certificate objects, their resource paths
 * and passwords, and the endpoint strings.
 */
using Quanotra.Brirelio.ToolBox;

using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Quanotra.Brirelio.Engine
{

	public class BrirelioWebServiceContext
	{
		/// <summary>
		/// Only the static constructor writes this table, storing six entries; after that it is
		/// only read.
		/// </summary>
		private static readonly Dictionary<BrirelioKey, BrirelioWebServiceContext> contexts;
		private readonly BrirelioKey key;
		private readonly System.Uri uri;
		private readonly BrirelioClientCertificate clientCertificate;
		private readonly BrirelioServerCertificate serverCertificate;
		private readonly Quanotra.Common.Support.XmlValidator validator;
		
		/// <summary>
		/// Lookup goes through the dictionary indexer, so a freshly built BrirelioKey must compare
		/// equal to the stored key.
		/// </summary>
		public static BrirelioWebServiceContext
			Get(BrirelioVersion version, BrirelioMode mode)
		{
			return BrirelioWebServiceContext.contexts[new BrirelioKey(version, mode)];
		}
	    
	    public static BrirelioWebServiceContext
	    	Get(BrirelioKey key)
	    {
	    	return BrirelioWebServiceContext.contexts[key];
	    }

		public BrirelioKey
			Key
		{
			get
			{
				return this.key;
			}
		}

		public BrirelioVersion
			Version
		{
			get
			{
				return this.key.Version;
			}
		}
		
		public System.Uri
			Uri
		{
			get
			{
				return this.uri;
			}
		}
		
		public BrirelioClientCertificate
			ClientCertificate
		{
			get
			{
				return this.clientCertificate;
			}
		}
		
		public BrirelioServerCertificate
			ServerCertificate
		{
			get
			{
				return this.serverCertificate;
			}
		}
		
		public Quanotra.Common.Support.XmlValidator
			Validator
		{
			get
			{
				return this.validator;
			}
		}
		
		
		/// <summary>
		/// Builds the ping body by string concatenation: a Ping element in the version's Sdst
		/// namespace. For V40 and later it adds one SystemDateTime child holding DateTime.Now in
		/// round-trip form, which for local time includes the UTC offset. For V32 the result is
		/// just the Ping start and end tags.
		/// </summary>
		public string
			CreatePingRequest()
		{
			var buffer = new StringBuilder ("<Ping xmlns='");
			
			buffer.Append (XmlNamespaces.Sdst (this.Version));
			buffer.Append ("'>");
				
			if (this.Version >= BrirelioVersion.V40)
			{
				buffer.Append ("<SystemDateTime>");
				buffer.Append (System.Xml.XmlConvert.ToString(System.DateTime.Now, System.Xml.XmlDateTimeSerializationMode.RoundtripKind));
				buffer.Append ("</SystemDateTime>");
			}
			
			buffer.Append ("</Ping>");
			
			return buffer.ToString ();
		}


		
		/// <summary>
		/// Runs once, before the type is first used, and registers V32 and V40 under each of Test,
		/// ProdTest and Production. Both test contexts share the test certificates. ProdTest and
		/// Production of one version share that version's production certificates and differ only
		/// in endpoint. V32 pairs with the V3 validator and V40 with V4. If anything created here
		/// throws, the type fails to initialize and every later use throws
		/// TypeInitializationException.
		/// </summary>
		static BrirelioWebServiceContext()
		{
			contexts = new Dictionary<BrirelioKey, BrirelioWebServiceContext>();
			
			var key = new BrirelioKey(BrirelioVersion.V32, BrirelioMode.Test);
			
			contexts[key] = new BrirelioWebServiceContext
			(
				key,
				Urls.V3Test,
				Certificates.TestClient,
				Certificates.TestServer,
				ToolBox.XmlValidators.V3
			);


			key = new BrirelioKey(BrirelioVersion.V40, BrirelioMode.Test);
			
			contexts[key] = new BrirelioWebServiceContext
			(
				key,
				Urls.V4Test,
				Certificates.TestClient,
				Certificates.TestServer,
				ToolBox.XmlValidators.V4
			);			
			
			key = new BrirelioKey(BrirelioVersion.V32, BrirelioMode.ProdTest);
			
			contexts[key] = new BrirelioWebServiceContext
			(
				key,
				Urls.V3ProdTest,
				Certificates.V3ProdClient,
				Certificates.V3ProdServer,
				ToolBox.XmlValidators.V3
			);
			

			key = new BrirelioKey(BrirelioVersion.V40, BrirelioMode.ProdTest);
			
			contexts[key] = new BrirelioWebServiceContext
			(
				key,
				Urls.V4ProdTest,
				Certificates.V4ProdClient,
				Certificates.V4ProdServer,
				ToolBox.XmlValidators.V4
			);

			
			key = new BrirelioKey(BrirelioVersion.V32, BrirelioMode.Production);
			
			contexts[key] = new BrirelioWebServiceContext
			(
				key,
				Urls.V3Prod,
				Certificates.V3ProdClient,
				Certificates.V3ProdServer,
				ToolBox.XmlValidators.V3
			);

			key = new BrirelioKey(BrirelioVersion.V40, BrirelioMode.Production);
			
			contexts[key] = new BrirelioWebServiceContext
			(
				key,
				Urls.V4Prod,
				Certificates.V4ProdClient,
				Certificates.V4ProdServer,
				ToolBox.XmlValidators.V4
			);
		}
		
		/// <summary>
		/// The URL is parsed here, so a malformed Urls entry throws UriFormatException during type
		/// initialization.
		/// </summary>
		private BrirelioWebServiceContext(BrirelioKey key, string url, BrirelioClientCertificate clientCertificate, BrirelioServerCertificate serverCertificate, Quanotra.Common.Support.XmlValidator validator)
		{
			this.key = key;
			this.uri = new System.Uri(url);
			this.clientCertificate = clientCertificate;
			this.serverCertificate = serverCertificate;
			this.validator = validator;
		}

		/// <summary>
		/// Each certificate is created once, when this class is first touched, and shared by every
		/// context that names it.
		/// </summary>
		private static class Certificates
		{
			public static readonly BrirelioClientCertificate TestClient = new BrirelioClientCertificate(ResourceIds.TestClient, Passwords.Test);
			public static readonly BrirelioClientCertificate V3ProdClient = new BrirelioClientCertificate(ResourceIds.V3ProdClient, Passwords.V3Prod);
			public static readonly BrirelioClientCertificate V4ProdClient = new BrirelioClientCertificate(ResourceIds.V4ProdClient, Passwords.V4Prod);

			public static readonly BrirelioServerCertificate TestServer = new BrirelioServerCertificate(ResourceIds.TestServer);
			public static readonly BrirelioServerCertificate V3ProdServer = new BrirelioServerCertificate(ResourceIds.V3ProdServer);
			public static readonly BrirelioServerCertificate V4ProdServer = new BrirelioServerCertificate(ResourceIds.V4ProdServer);
			
			/// <summary>
			/// Paths are recomputed on every read. Both production versions use the same file names
			/// and are told apart only by the version passed to ResourceId.GetPath; test files take
			/// no version.
			/// </summary>
			private static class ResourceIds
			{
				private const string testServer = "test-server.crt";
				private const string testClient = "test-client.p12";
				
				private const string prodServer = "production-server.crt";
				private const string prodClient = "production-client.p12";
				
				public static string TestServer { get { return ResourceId.GetPath(typeof(BrirelioWebServiceContext), testServer); }}
				public static string TestClient { get { return ResourceId.GetPath(typeof(BrirelioWebServiceContext), testClient); }}

				public static string V3ProdServer { get { return ResourceId.GetPath(typeof(BrirelioWebServiceContext), BrirelioVersion.V32, prodServer); }}
				public static string V3ProdClient { get { return ResourceId.GetPath(typeof(BrirelioWebServiceContext), BrirelioVersion.V32, prodClient); }}
				
				public static string V4ProdServer { get { return ResourceId.GetPath(typeof(BrirelioWebServiceContext), BrirelioVersion.V40, prodServer); }}
				public static string V4ProdClient { get { return ResourceId.GetPath(typeof(BrirelioWebServiceContext), BrirelioVersion.V40, prodClient); }}
			}

			/// <summary>
			/// Passwords are converted to ASCII bytes once; the test password serves the test
			/// client that both versions use.
			/// </summary>
			private static class Passwords
			{
				public static readonly byte[] Test = Encoding.ASCII.GetBytes ("TEST_CERTIFICATE_PASSWORD");
				public static readonly byte[] V3Prod = Encoding.ASCII.GetBytes ("V3_PRODUCTION_CERTIFICATE_PASSWORD");
				public static readonly byte[] V4Prod = Encoding.ASCII.GetBytes ("V4_PRODUCTION_CERTIFICATE_PASSWORD");
			}
		}
		
		/// <summary>
		/// Within a version, the Test and ProdTest endpoints differ in one path segment; production
		/// uses a separate service path per version.
		/// </summary>
		private static class Urls
		{
			public const string V2Test = "https://tst.itserve.ch/itserve/lohnstandard/testing/refapps2/receiver-webservice/20051002-0.0/SalaryDeclarationService";
			public const string V3Test = "https://tst.itserve.ch/itserve/lohnstandard/testing/refapps2/receiver-webservice/20090803-0.0/SalaryDeclarationService";
			public const string V4Test = "https://tst.itserve.ch/itserve/lohnstandard/testing/refapps2/receiver-webservice/20130514-0.0/SalaryDeclarationService";

			public const string V2ProdTest = "https://tst.itserve.ch/itserve/lohnstandard/prod/refapps2/receiver-webservice/20051002-0.0/SalaryDeclarationService";
			public const string V3ProdTest = "https://tst.itserve.ch/itserve/lohnstandard/prod/refapps2/receiver-webservice/20090803-0.0/SalaryDeclarationService";
			public const string V4ProdTest = "https://tst.itserve.ch/itserve/lohnstandard/prod/refapps2/receiver-webservice/20130514-0.0/SalaryDeclarationService";

			public const string V3Prod = "https://distributor.brirelio.ch/services/elm/SalaryDeclaration/20090803";
			public const string V4Prod = "https://distributor.brirelio.ch/services/elm/SalaryDeclaration/20130514";
		}

	}
}
