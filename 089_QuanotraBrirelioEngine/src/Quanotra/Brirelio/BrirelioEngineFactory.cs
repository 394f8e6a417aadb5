/*
 * Holds the mode and language chosen at construction and creates engines for a given version. It
 * passes itself to each engine, which can then read request settings and agent identity through
 * two explicitly implemented interfaces. Request values are computed on each read. The id is a
 * fixed prefix plus the current UTC tick count, the transmission date is the current local time,
 * the test case flag is always null, and the language code is the Language value's description
 * from EnumEx. The identity values are compile-time constants.
 */
using Quanotra.Brirelio.Engine;
using System;
using System.Globalization;

namespace Quanotra.Brirelio {
    /// <summary>
    /// Factory used to produce Brirelio Engines.
    /// </summary>
    public class BrirelioEngineFactory : IBrirelioEngineFactory, IRequestConfiguration, IUserAgent
    {
        private readonly BrirelioMode mode;
        private readonly Language language;

        public BrirelioEngineFactory(BrirelioMode mode, Language language)
        {
            this.mode = mode;
            this.language = language;
        }

        /// <summary>
        /// The mode of production this factory create engines for.
        /// </summary>
        public BrirelioMode Mode
        {
            get { return this.mode; }
        }

        /// <summary>
        /// The language.
        /// </summary>
        public Language Language
        {
            get { return this.language; }

        }

        public string NewRequestId()
        {
            // Ticks are written with the invariant culture, so the suffix is a plain digit string
            // with no grouping. Each read of IRequestConfiguration.RequestId calls this again, so
            // no id is stored.
            return Constants.RequestIdPrefix + DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Create a new Brirelio Engine.
        /// </summary>
        /// <param name="version">The Brirelio version the engine works with.</param>
        /// <returns>A new Brirelio engine instance.</returns>
        public IBrirelioEngine CreateEngine(BrirelioVersion version)
        {
            // The engine gets this factory as its source of request configuration and user agent
            // values.
            return new BrirelioEngine(version, this);
        }


        #region IRequestConfiguration implementation

        DateTime? IRequestConfiguration.TransmissionDate
        {
            // This is local time, while the request id's ticks come from UTC.
            get { return DateTime.Now; }
        }

        string IRequestConfiguration.RequestId
        {
            get { return this.NewRequestId(); }
        }

        bool? IRequestConfiguration.TestCase
        {
            // Returns a null bool? rather than false, so the value is left unset.
            get { return null; }
        }

        string IRequestConfiguration.LanguageCode
        {
            get { return EnumEx.GetDescription(this.language); }
        }

        string IRequestConfiguration.MonitoringId
        {
            get { return Constants.MonitoringId; }
        }

        string IRequestConfiguration.CompanyName
        {
            get { return Constants.Producer; }
        }

        #endregion

        #region IUserAgent Members

        string IUserAgent.Producer
        {
            get { return Constants.Producer; }
        }

        string IUserAgent.Name
        {
            get { return Constants.AgentName; }
        }

        string IUserAgent.AgentVersion
        {
            get { return Constants.AgentVersion; }
        }

        string IUserAgent.Certificate
        {
            get { return Constants.Certificate; }
        }

        string IUserAgent.ElmSalaryStandardVersion
        {
            get { return Constants.ElmSalaryStandardVersion; }
        }

        #endregion

        /// <summary>
        /// These constants feed the explicit interface members, so changing one changes every
        /// request and agent description made through this factory.
        /// </summary>
        private static class Constants
        {
            public const string Producer = "Quanotra SA";
            public const string MonitoringId = "quanotra";
            public const string RequestIdPrefix = "EPSI-";
            public const string AgentName = "Cr\u00E9sus Salaires";
            public const string AgentVersion = "12.0";
            public const string Certificate = "1034.11";
            public const string ElmSalaryStandardVersion = "4.0";
        }
    }
}
