using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Quanotra.Brirelio.Engine.Model;

namespace Quanotra.Brirelio.Engine.Model
{
    /// <summary>
    /// The <c>CheckInteroperability</c> class represents a transmission item request for
    /// a check interoperatibility request.
    /// </summary>
    public class CheckInteroperability : SdService
    {
        public static CheckInteroperability Load(string uri, string umlautString = null, decimal? firstOperand = null, decimal? secondOperand = null, System.DateTime? systemDateTime = null, string monitoringId = null)
        {
            // The optional values are applied after loading, so each one goes through its setter,
            // including nulls.
            return new CheckInteroperability(XDocument.Load(uri), umlautString, firstOperand, secondOperand, systemDateTime, monitoringId);
        }

        public static CheckInteroperability Load(TextReader textReader, string umlautString = null, decimal? firstOperand = null, decimal? secondOperand = null, System.DateTime? systemDateTime = null, string monitoringId = null)
        {
            return new CheckInteroperability(XDocument.Load(textReader), umlautString, firstOperand, secondOperand, systemDateTime, monitoringId);
        }

        public static CheckInteroperability Parse(string text, string umlautString = null, decimal? firstOperand = null, decimal? secondOperand = null, System.DateTime? systemDateTime = null, string monitoringId = null)
        {
            return new CheckInteroperability(XDocument.Parse(text), umlautString, firstOperand, secondOperand, systemDateTime, monitoringId);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckInteroperability"/> class.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="umlautString">An optional umlaut string.</param>
        /// <param name="firstOperand">The optional first operand.</param>
        /// <param name="secondOperand">The optional second operand.</param>
        /// <param name="systemDateTime">The optional system date time.</param>
        /// <param name="monitoringId">The optional monitoring id.</param>
        public CheckInteroperability(
            BrirelioVersion version,
            string umlautString = null, decimal? firstOperand = null, decimal? secondOperand = null, System.DateTime? systemDateTime = null, string monitoringId = null)
            : base(version, SdstTag.CheckInteroperability)
        {
            // All five setters run even for omitted arguments, so each one receives null when not
            // given.
            this.UmlautString = umlautString;
            this.FirstOperand = firstOperand;
            this.SecondOperand = secondOperand;
            this.SystemDateTime = systemDateTime;
            this.MonitoringId = monitoringId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckInteroperability"/> class.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="umlautString">An optional umlaut string.</param>
        /// <param name="firstOperand">The optional first operand.</param>
        /// <param name="secondOperand">The optional second operand.</param>
        /// <param name="systemDateTime">The optional system date time.</param>
        /// <param name="monitoringId">The optional monitoring id.</param>
        public CheckInteroperability(
            XDocument document,
            string umlautString = null, decimal? firstOperand = null, decimal? secondOperand = null, System.DateTime? systemDateTime = null, string monitoringId = null) :
            base(document)
        {
            if (umlautString != null) this.UmlautString = umlautString;
            if (firstOperand != null) this.FirstOperand = firstOperand;
            if (secondOperand != null) this.SecondOperand = secondOperand;
            if (systemDateTime != null) this.SystemDateTime = systemDateTime;
            if (monitoringId != null) this.MonitoringId = monitoringId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckInteroperability"/> class.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="version">The version.</param>
        /// <param name="umlautString">An optional umlaut string.</param>
        /// <param name="firstOperand">The optional first operand.</param>
        /// <param name="secondOperand">The optional second operand.</param>
        /// <param name="systemDateTime">The optional system date time.</param>
        /// <param name="monitoringId">The optional monitoring id.</param>
        public CheckInteroperability(
            XDocument document, BrirelioVersion version,
            string umlautString = null, decimal? firstOperand = null, decimal? secondOperand = null, System.DateTime? systemDateTime = null, string monitoringId = null) :
            base(document, version)
        {
            this.UmlautString = umlautString;
            this.FirstOperand = firstOperand;
            this.SecondOperand = secondOperand;
            this.SystemDateTime = systemDateTime;
            this.MonitoringId = monitoringId;
        }

        public override System.Func<XDocument, SdService> Factory
        {
            // Builds from the document only, so the optional values passed to the setter are all
            // null.
            get { return doc => new CheckInteroperability(doc); }
        }

        /// <summary>
        /// Gets the umlaut string.
        /// </summary>
        public string UmlautString
        {
            get
            {
                // Null when the element is absent.
                return (string)this.Element(SdstTag.UmlautString);
            }
            private set
            {
                this.SetValue(SdstTag.UmlautString, value);
            }
        }

        /// <summary>
        /// Gets the first operand.
        /// </summary>
        public decimal? FirstOperand
        {
            get
            {
                // The nullable cast returns null for a missing element but throws FormatException
                // for text that is not a number.
                return (decimal?)this.Element(SdstTag.FirstOperand);
            }
            private set
            {
                this.SetValue(SdstTag.FirstOperand, value);
            }
        }

        /// <summary>
        /// Gets the second operand.
        /// </summary>
        public decimal? SecondOperand
        {
            get
            {
                return (decimal?)this.Element(SdstTag.SecondOperand);
            }
            private set
            {
                this.SetValue(SdstTag.SecondOperand, value);
            }
        }

        /// <summary>
        /// Gets the system date time.
        /// </summary>
        public System.DateTime? SystemDateTime
        {
            get
            {
                return (System.DateTime?)this.Element(SdstTag.SystemDateTime);
            }
            private set
            {
                this.SetValue(SdstTag.SystemDateTime, value);
            }
        }

        /// <summary>
        /// Gets the monitoring id.
        /// </summary>
        public string MonitoringId
        {
            get
            {
                return (string)this.Element(SdstTag.MonitoringId);
            }
            private set
            {
                this.SetValue(SdstTag.MonitoringId, value);
            }
        }

        public CheckInteroperability With(
            string umlautString = null, decimal? firstOperand = null, decimal? secondOperand = null, System.DateTime? systemDateTime = null, string monitoringId = null)
        {
            // Returns the same instance when no value would change, so callers cannot rely on
            // getting a new object. Otherwise the clone receives all five arguments, so an omitted
            // argument passes null to its setter.
            if (WillCauseChange(this.UmlautString, umlautString) ||
                WillCauseChange(this.FirstOperand, firstOperand) ||
                WillCauseChange(this.SecondOperand, secondOperand) ||
                WillCauseChange(this.SystemDateTime, systemDateTime) ||
                WillCauseChange(this.MonitoringId, monitoringId))
            {
                var clone = this.Clone();
                clone.UmlautString = umlautString;
                clone.FirstOperand = firstOperand;
                clone.SecondOperand = secondOperand;
                clone.SystemDateTime = systemDateTime;
                clone.MonitoringId = monitoringId;

                return clone;
            }
            else
            {
                return this;
            }
        }

        /// <summary>
        /// Changes this instance in place. Omitted arguments pass null to their setters, just as in
        /// the constructors.
        /// </summary>
        public CheckInteroperability Modify(
            string umlautString = null, decimal? firstOperand = null, decimal? secondOperand = null, System.DateTime? systemDateTime = null, string monitoringId = null)
        {
            this.UmlautString = umlautString;
            this.FirstOperand = firstOperand;
            this.SecondOperand = secondOperand;
            this.SystemDateTime = systemDateTime;
            this.MonitoringId = monitoringId;

            return this;
        }

        /// <summary>
        /// Sends the request to the CheckInteroparabilty Web-Service and retrives the response.
        /// </summary>
        /// <param name="webService">The web service.</param>
        /// <returns>The response.</returns>
        public CheckInteroperabilityResponse GetResponse(BrirelioWebService webService)
        {
            // The response wraps whatever document comes back, and its root tag is checked against
            // CheckInteroperabilityResponse.
            return new CheckInteroperabilityResponse(this.GetResponseDocument(webService));
        }

        /// <summary>
        /// Order in which child elements are written. Keep it in step with the setters when adding
        /// fields.
        /// </summary>
        protected override IEnumerable<SdstTag> OrderedSdstTags
        {
            get
            {
                yield return SdstTag.UmlautString;
                yield return SdstTag.FirstOperand;
                yield return SdstTag.SecondOperand;
                yield return SdstTag.SystemDateTime;
                yield return SdstTag.MonitoringId;
            }
        }

        protected override IEnumerable<SdstTag> AllowedSdstRootTags
        {
            get
            {
                yield return SdstTag.CheckInteroperability;
            }
        }

        private CheckInteroperability Clone()
        {
            // Works on a copied document, so changes to the clone do not touch this request.
            return new CheckInteroperability(this.CloneDocument());
        }
    }
}
