/*
 * Builds and edits an interoperability request whose five fields are child elements of an XML
 * document, then sends it through a web service and wraps the reply as a
 * CheckInteroperabilityResponse. Load, Parse and the document constructors wrap existing XML. The
 * version constructor starts from an empty root for a given protocol version. Each property reads
 * and writes the document directly, so the document is the only state. With copies the document
 * before writing values, Modify changes this instance in place, and GetResponse relies on the base
 * class to validate the request, call the service and validate the reply.
 */
using Quanotra;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    /// <summary>
    /// CheckInteroperability
    /// 
    /// STestTypes.xsd:
    /// [element] CheckInteroperability
    /// 
    /// DOC:
    /// Interoperability Request
    /// </summary>
    public class CheckInteroperability : SdService
    {
        /// <summary>
        /// The optional arguments are passed on to the constructor, so any argument left at
        /// null keeps the loaded value.
        /// </summary>
        public static CheckInteroperability Load(string uri, string umlautString = null, decimal? firstOperand = null, decimal? secondOperand = null, DateTime? systemDateTime = null, string monitoringId = null)
        {
            // XDocument.Load throws if the URI can't be read or its content is not well-formed
            // XML, so no wrapper is built in that case.
            var doc = XDocument.Load(uri);
            return new CheckInteroperability(doc, umlautString, firstOperand, secondOperand, systemDateTime, monitoringId);
        }

        public static CheckInteroperability Load(TextReader textReader, string umlautString = null, decimal? firstOperand = null, decimal? secondOperand = null, DateTime? systemDateTime = null, string monitoringId = null)
        {
            var doc = XDocument.Load(textReader);
            return new CheckInteroperability(doc, umlautString, firstOperand, secondOperand, systemDateTime, monitoringId);
        }

        public static CheckInteroperability Parse(string text, string umlautString = null, decimal? firstOperand = null, decimal? secondOperand = null, DateTime? systemDateTime = null, string monitoringId = null)
        {
            var doc = XDocument.Parse(text);
            return new CheckInteroperability(doc, umlautString, firstOperand, secondOperand, systemDateTime, monitoringId);
        }

        /// <summary>
        /// Starts from a new, empty root element for the given version. All five arguments are
        /// written, including those left at null, unlike the constructor that takes only a
        /// document.
        /// </summary>
        public CheckInteroperability(BrirelioVersion version, string umlautString = null, decimal? firstOperand = null, decimal? secondOperand = null, DateTime? systemDateTime = null, string monitoringId = null)
            : base(version, SdstTag.CheckInteroperability)
        {
            this.UmlautString = umlautString;
            this.FirstOperand = firstOperand;
            this.SecondOperand = secondOperand;
            this.SystemDateTime = systemDateTime;
            this.MonitoringId = monitoringId;
        }

        /// <summary>
        /// Wraps the existing document and then applies the five values; an argument left at null
        /// keeps the loaded value.
        /// </summary>
        public CheckInteroperability(XDocument document, string umlautString = null, decimal? firstOperand = null, decimal? secondOperand = null, DateTime? systemDateTime = null, string monitoringId = null)
            : base(document)
        {
            // Each null test keeps the value already in the loaded document. For example, passing
            // only firstOperand = 5 writes that one element and leaves the other four as loaded.
            if (umlautString != null) this.UmlautString = umlautString;
            if (firstOperand != null) this.FirstOperand = firstOperand;
            if (secondOperand != null) this.SecondOperand = secondOperand;
            if (systemDateTime != null) this.SystemDateTime = systemDateTime;
            if (monitoringId != null) this.MonitoringId = monitoringId;
        }

        /// <summary>
        /// Unlike the document-only constructor, this one writes all five arguments
        /// unconditionally. A null argument is handed to SetValue for that field instead of keeping
        /// the loaded value.
        /// </summary>
        public CheckInteroperability(XDocument document, BrirelioVersion version, string umlautString = null, decimal? firstOperand = null, decimal? secondOperand = null, DateTime? systemDateTime = null, string monitoringId = null)
            : base(document, version)
        {
            this.UmlautString = umlautString;
            this.FirstOperand = firstOperand;
            this.SecondOperand = secondOperand;
            this.SystemDateTime = systemDateTime;
            this.MonitoringId = monitoringId;
        }

        public override Func<XDocument, SdService> Factory
        {
            // Lets base-class code build this type from a raw document. It uses the document-only
            // constructor, so every loaded value is kept.
            get { return (doc) => new CheckInteroperability(doc); }
        }

        /// <summary>
        /// 
        /// SDkTranslate: UmlautString
        /// </summary>
        public string UmlautString
        {
            // Reads from the document on every call, so a value written through SetValue is seen
            // at once. The setters are private, so outside callers change fields only through the
            // constructors, With or Modify.
            get { return (string)this.Element(SdstTag.UmlautString); }
            private set { this.SetValue(SdstTag.UmlautString, value); }
        }

        public decimal? FirstOperand
        {
            get { return (decimal?)this.Element(SdstTag.FirstOperand); }
            private set { this.SetValue(SdstTag.FirstOperand, value); }
        }

        public decimal? SecondOperand
        {
            get { return (decimal?)this.Element(SdstTag.SecondOperand); }
            private set { this.SetValue(SdstTag.SecondOperand, value); }
        }

        public DateTime? SystemDateTime
        {
            get { return (DateTime?)this.Element(SdstTag.SystemDateTime); }
            private set { this.SetValue(SdstTag.SystemDateTime, value); }
        }

        public string MonitoringId
        {
            get { return (string)this.Element(SdstTag.MonitoringId); }
            private set { this.SetValue(SdstTag.MonitoringId, value); }
        }

        public CheckInteroperability With(string umlautString = null, decimal? firstOperand = null, decimal? secondOperand = null, DateTime? systemDateTime = null, string monitoringId = null)
        {
            // A clone is made only when WillCauseChange reports a difference for at least one of
            // the five pairs. Otherwise this same instance is returned, so callers must not count
            // on getting a new object.
            if (WillCauseChange(this.UmlautString, umlautString) || WillCauseChange(this.FirstOperand, firstOperand) || WillCauseChange(this.SecondOperand, secondOperand) || WillCauseChange(this.SystemDateTime, systemDateTime) || WillCauseChange(this.MonitoringId, monitoringId))
            {
                var clone = this.Clone();
                // All five setters run on the clone, including for arguments left at null. This
                // instance's document is not touched.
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

        public CheckInteroperability Modify(string umlautString = null, decimal? firstOperand = null, decimal? secondOperand = null, DateTime? systemDateTime = null, string monitoringId = null)
        {
            // Unlike With, this writes all five arguments into this instance's own document and
            // returns the same object, so every other holder of this instance sees the change.
            this.UmlautString = umlautString;
            this.FirstOperand = firstOperand;
            this.SecondOperand = secondOperand;
            this.SystemDateTime = systemDateTime;
            this.MonitoringId = monitoringId;
            return this;
        }

        public CheckInteroperabilityResponse GetResponse(IBrirelioWebService webService)
        {
            // GetResponseDocument validates this request against the schema for its version before
            // calling the service, then parses and validates the reply. That reply document is
            // wrapped as the response type.
            return new CheckInteroperabilityResponse(this.GetResponseDocument(webService));
        }

        protected override IEnumerable<SdstTag> OrderedSdstTags
        {
            get
            {
                // Gives the base class the five request fields in this fixed order, so moving a
                // line here changes the order the base receives.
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
                // Only a CheckInteroperability root is accepted for this type.
                yield return SdstTag.CheckInteroperability;
            }
        }

        private CheckInteroperability Clone()
        {
            // CloneDocument builds a separate XDocument, so setters on the clone leave the
            // original unchanged. The document-only constructor keeps every copied value.
            var doc = this.CloneDocument();
            return new CheckInteroperability(doc);
        }
    }
}
