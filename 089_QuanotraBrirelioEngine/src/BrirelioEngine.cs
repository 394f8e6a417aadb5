/*
 * Binds one BrirelioVersion to a factory and looks up the matching web service context from that
 * version and the factory's mode. Validation is delegated to the context's validator. Request and
 * user-agent values are not stored here: every explicit interface member forwards to the factory
 * on each read. The internal builders create BrirelioWebService instances with fixed combinations
 * of signing, encryption and offline flags.
 */
using System;

using Quanotra.Brirelio.Engine.Model;

using System.IO;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine
{
    public sealed class BrirelioEngine : IRequestConfiguration, IUserAgent
    {
        public BrirelioEngine(BrirelioVersion version, BrirelioEngineFactory factory)
        {
            this.factory = factory;
            // The context comes from BrirelioWebServiceContext.Get keyed on both the requested
            // version and the factory's mode, so engines created by one factory share its mode.
            this.context = BrirelioWebServiceContext.Get (version, factory.Mode);
        }

        public BrirelioWebServiceContext Context
        {
            get { return this.context; }
        }

        public BrirelioVersion Version
        {
            get { return this.context.Version; }
        }

        public BrirelioEngineFactory Factory
        {
            get { return this.factory; }
        }

        public void Validate(XDocument document)
        {
            this.Context.Validator.Validate (document);
        }

        public void Validate(XElement element)
        {
            this.Context.Validator.Validate (element);
        }

        #region IRequestConfiguration Members

        /// <summary>
        /// Each read goes back to the factory, so TransmissionDate and RequestId are computed anew
        /// on every access rather than fixed when the engine is created.
        /// </summary>
        DateTime? IRequestConfiguration.TransmissionDate
        {
            get { return this.Configuration.TransmissionDate; }
        }

        string IRequestConfiguration.RequestId
        {
            get { return this.Configuration.RequestId; }
        }

        bool? IRequestConfiguration.TestCase
        {
            get { return this.Configuration.TestCase; }
        }

        string IRequestConfiguration.LanguageCode
        {
            get { return this.Configuration.LanguageCode; }
        }

        string IRequestConfiguration.MonitoringId
        {
            get { return this.Configuration.MonitoringId; }
        }

        string IRequestConfiguration.CompanyName
        {
            get { return this.Configuration.CompanyName; }
        }

        #endregion

        #region IUserAgent Members

        string IUserAgent.Producer
        {
            get { return this.UserAgent.Producer; }
        }

        string IUserAgent.Name
        {
            get { return this.UserAgent.Name; }
        }

        string IUserAgent.AgentVersion
        {
            get { return this.UserAgent.AgentVersion; }
        }

        string IUserAgent.Certificate
        {
            get { return this.UserAgent.Certificate; }
        }

        string IUserAgent.ElmSalaryStandardVersion
        {
            get { return this.UserAgent.ElmSalaryStandardVersion; }
        }

        #endregion

        /// <summary>
        /// Online, with no signature, no encryption and no request or response files.
        /// </summary>
        internal BrirelioWebService BuildUnsecuredWebService()
        {
            return new BrirelioWebService (this, false, false, false, null, null);
        }

        /// <summary>
        /// Offline and signed but not encrypted; the request is only written to requestFile, and
        /// Call returns null.
        /// </summary>
        internal BrirelioWebService BuildOfflineWebService(FileInfo requestFile)
        {
            return new BrirelioWebService (this, true, false, true, requestFile, null);
        }

        /// <summary>
        /// Online, signed and encrypted; each file is optional, and a non-null one turns on saving
        /// that message.
        /// </summary>
        internal BrirelioWebService BuildSecuredWebService(FileInfo requestFile = null, FileInfo responseFile = null)
        {
            return new BrirelioWebService (this, true, true, false, requestFile, responseFile);
        }

        /// <summary>
        /// Viewing the factory through the interface is what reaches its explicit interface
        /// implementations.
        /// </summary>
        private IUserAgent UserAgent
        {
            get { return this.Factory; }
        }

        private IRequestConfiguration Configuration
        {
            get { return this.Factory; }
        }

        readonly BrirelioEngineFactory factory;
        readonly BrirelioWebServiceContext context;
    }
}
