/*
 * Holds the mode and language used to create engines and supplies the request configuration and
 * user-agent values those engines forward to. Most values are constants. The transmission date and
 * request id are computed on each read. CreateEngine passes the factory itself into every engine,
 * so all engines from one factory share its mode, language and identity values.
 */
using System;

using Quanotra.Brirelio.Engine.Model;

using System.Globalization;

namespace Quanotra.Brirelio.Engine
{
    public class BrirelioEngineFactory : IRequestConfiguration, IUserAgent
    {
        public BrirelioEngineFactory(BrirelioMode mode, Language language)
        {
            this.mode = mode;
            this.language = language;
        }

        public BrirelioMode Mode
        {
            get { return this.mode; }
        }

        public Language Language
        {
            get { return this.language; }
        }

        /// <summary>
        /// Appends the current UTC tick count, formatted with the invariant culture, to the prefix;
        /// for example, ticks 638000000000000000 give the prefix followed by "638000000000000000".
        /// </summary>
        public string NewRequestId()
        {
            return Constants.RequestIdPrefix + DateTime.UtcNow.Ticks.ToString (CultureInfo.InvariantCulture);
        }

        public BrirelioEngine CreateEngine(BrirelioVersion version)
        {
            return new BrirelioEngine (version, this);
        }

        /// <summary>
        /// Fixed identity values reported through IUserAgent and IRequestConfiguration.
        /// </summary>
        static class Constants
        {
            public const string Producer = "Quanotra SA";
            public const string MonitoringId = "quanotra";
            public const string RequestIdPrefix = "EPSI-";
            public const string AgentName = "Crésus Salaires";
            public const string AgentVersion = "12.0";
            public const string Certificate = "1034.11";
            public const string ElmSalaryStandardVersion = "4.0";
        }

        #region IRequestConfiguration Members

        DateTime? IRequestConfiguration.TransmissionDate
        {
            // Local time, taken at the moment of each read.
            get { return DateTime.Now; }
        }

        string IRequestConfiguration.RequestId
        {
            // Every read creates a new id, so two reads within one request can differ.
            get { return this.NewRequestId (); }
        }

        bool? IRequestConfiguration.TestCase
        {
            // Null leaves the test-case flag unset.
            get { return null; }
        }

        string IRequestConfiguration.LanguageCode
        {
            // The code is derived from the Language value through GetDescription.
            get { return this.language.GetDescription (); }
        }

        string IRequestConfiguration.MonitoringId
        {
            get { return Constants.MonitoringId; }
        }

        string IRequestConfiguration.CompanyName
        {
            // A literal that currently matches Constants.Producer but is not taken from it.
            get { return "Quanotra SA"; }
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

        readonly BrirelioMode mode;
        readonly Language language;
    }
}
