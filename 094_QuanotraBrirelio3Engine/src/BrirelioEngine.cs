/*
 * Holds what the engine needs to reach the salary declaration web service in either working mode:
 * the endpoint, the embedded client and service certificate resources, and the client certificate
 * password, plus a two-letter language code. The constructor fixes mode and language and builds
 * one XML validator, which every web service built by this engine then shares. Each mode-dependent
 * property switches on the mode to pick the production or the test value. The certificate
 * properties read their embedded resource and create a new certificate on every access. The three
 * builder methods differ only in the flags, files and certificates they pass: unsecured passes
 * none, offline passes the request file and client certificate, and secured passes both
 * certificates.
 */
using Quanotra.Common.Support;
using Quanotra.Brirelio3.ToolBox;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Quanotra.Brirelio3.Engine
{
    /// <summary>
    /// The available code languages of the engine.
    /// </summary>
    public enum Language
    {
        /// <summary>
        /// Each member maps to a two-letter code in LanguageCode, and a member added without a case
        /// there makes LanguageCode throw NotImplementedException.
        /// </summary>
        French,
        German,
        Italian,
        English,
    }

    /// <summary>
    /// The available working modes of the engine.
    /// </summary>
    public enum BrirelioEngineMode
    {
        /// <summary>
        /// Every mode switch in BrirelioEngine handles only these two members, so a new member
        /// needs a case in each switch or those properties throw NotImplementedException.
        /// </summary>
        Test,
        Production
    }

    /// <summary>
    /// Main engine class used to communicate with the Brirelio3 web service.
    /// </summary>
    public sealed class BrirelioEngine
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BrirelioEngine"/> class.
        /// </summary>
        /// <param name="mode">The working mode of the engine to create.</param>
        /// <param name="language">The surface language of the engine to create.</param>
        public BrirelioEngine(BrirelioEngineMode mode, Language language)
        {
            // Mode is readonly, so an engine keeps its endpoint and certificates for its whole
            // life, and another mode needs another engine.
            this.mode = mode;
            // The validator is built once here and handed to every web service the builder methods
            // create.
            this.xmlValidator = XmlValidation.BuildXmlValidator();
            this.language = language;
        }

        #endregion

        #region Internal Fields

        private readonly BrirelioEngineMode mode;
        private readonly Language language;
        private readonly XmlValidator xmlValidator;

        private readonly Uri productionWebServiceUri = new Uri(
            "https://distributor.brirelio.ch/services/elm/SalaryDeclaration/20090803");

        /// <summary>
        /// This is a manifest resource name, not a file path, and ClientCertificate looks it up in
        /// the executing assembly.
        /// </summary>
        private readonly string productionClientCertificatePath = "Quanotra.Brirelio3.Engine.Resources.production-client.p12";

        /// <summary>
        /// Kept as ASCII bytes, which ClientCertificate turns back into a string with the same
        /// encoding before opening the PFX.
        /// </summary>
        private readonly byte[] productionClientCertificatePassword = Encoding.ASCII.GetBytes("PRODUCTION_CLIENT_CERTIFICATE_PASSWORD");

        private readonly string productionServiceCertificatePath = "Quanotra.Brirelio3.Engine.Resources.production-server.crt";

        private readonly Uri testWebServiceUri = new Uri(
            "https://tst.itserve.ch/itserve/lohnstandard/testing/refapps2/receiver-webservice/20090803-0.0/SalaryDeclarationService");

        private readonly string testClientCertificatePath = "Quanotra.Brirelio3.Engine.Resources.test-client.p12";

        private readonly byte[] testClientCertificatePassword = Encoding.ASCII.GetBytes("TEST_CLIENT_CERTIFICATE_PASSWORD");

        private readonly string testServiceCertificatePath = "Quanotra.Brirelio3.Engine.Resources.test-server.crt";

        #endregion

        #region Properties

        public string MonitoringId
        {
            get
            {
                // The same constant for every engine, whatever its mode or language.
                return "quanotra";
            }
        }

        public string LanguageCode
        {
            get
            {
                // Example: an engine built with Language.German gives "de".
                switch (this.language)
                {
                    case Language.English:
                        return "en";
                    case Language.French:
                        return "fr";
                    case Language.German:
                        return "de";
                    case Language.Italian:
                        return "it";
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        public Uri WebServiceUri
        {
            get
            {
                // Setting: points both modes at another distributor, such as a local stand-in.
                var distributorUrl = Environment.GetEnvironmentVariable("BRIRELIO3_DISTRIBUTOR_URL");
                // The variable is read on every access, so a change takes effect at the next read,
                // and a null or empty value falls through to the mode switch; the certificates
                // still follow the mode either way.
                if (!string.IsNullOrEmpty(distributorUrl))
                {
                    // new Uri throws UriFormatException when the variable holds text that is not
                    // an absolute URI.
                    return new Uri(distributorUrl);
                }

                switch (this.mode)
                {
                    case BrirelioEngineMode.Production:
                        return this.productionWebServiceUri;

                    case BrirelioEngineMode.Test:
                        return this.testWebServiceUri;

                    default:
                        throw new NotImplementedException();
                }
            }
        }

        private string ServiceCertificatePath
        {
            get
            {
                switch (this.mode)
                {
                    case BrirelioEngineMode.Production:
                        return this.productionServiceCertificatePath;

                    case BrirelioEngineMode.Test:
                        return this.testServiceCertificatePath;

                    default:
                        throw new NotImplementedException();
                }
            }
        }

        private string ClientCertificatePath
        {
            get
            {
                switch (this.mode)
                {
                    case BrirelioEngineMode.Production:
                        return this.productionClientCertificatePath;

                    case BrirelioEngineMode.Test:
                        return this.testClientCertificatePath;

                    default:
                        throw new NotImplementedException();
                }
            }
        }

        private byte[] ClientCertificatePassword
        {
            get
            {
                switch (this.mode)
                {
                    case BrirelioEngineMode.Production:
                        return this.productionClientCertificatePassword;

                    case BrirelioEngineMode.Test:
                        return this.testClientCertificatePassword;

                    default:
                        throw new NotImplementedException();
                }
            }
        }

        private X509Certificate2 ServiceCertificate
        {
            get
            {
                // The certificate is loaded fresh on each read, so every builder call that needs
                // it gets a new certificate object.
                var path = this.ServiceCertificatePath;
                var data = Tools.GetResourceData(Assembly.GetExecutingAssembly(), path);

                return new X509Certificate2(data);
            }
        }

        private X509Certificate2 ClientCertificate
        {
            get
            {
                var path = this.ClientCertificatePath;
                var data = Tools.GetResourceData(Assembly.GetExecutingAssembly(), path);
                // Round trip back to text, because the X509Certificate2 constructor takes the PFX
                // password as a string.
                var pfxPassword = Encoding.ASCII.GetString(this.ClientCertificatePassword);

                // A missing resource or a wrong password fails here, when a builder reads the
                // property, not when the engine is constructed.
                return new X509Certificate2(data, pfxPassword);
            }
        }

        #endregion

        public string GenerateNewRequestId()
        {
            var generator = "ORGX-";
            // The invariant culture keeps the digits independent of the thread culture; for
            // example, 638000000000000000 ticks give "ORGX-638000000000000000".
            var ticks = DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture);

            return generator + ticks;
        }

        internal BrirelioWebService BuildUnsecuredWebService()
        {
            // No certificate is read here, so this builder works even when the certificate
            // resources cannot be loaded.
            return new BrirelioWebService(this.WebServiceUri, this.xmlValidator, false, false, false, null, null, null, null);
        }

        internal BrirelioWebService BuildOfflineWebService(FileInfo requestFile)
        {
            // Reads only the client certificate, so only that resource and its password must be
            // valid; there is no response file and no service certificate.
            return new BrirelioWebService(this.WebServiceUri, this.xmlValidator, true, false, true, requestFile, null, this.ClientCertificate, null);
        }

        internal BrirelioWebService BuildSecuredWebService(FileInfo requestFile = null, FileInfo responseFile = null)
        {
            // Both files default to null, and both certificates are loaded on every call, so
            // either resource failing makes this call throw.
            return new BrirelioWebService(this.WebServiceUri, this.xmlValidator, true, true, false, requestFile, responseFile, this.ClientCertificate, this.ServiceCertificate);
        }
    }
}
