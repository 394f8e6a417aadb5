/*
 * Read-only view of an interoperability reply document. Each property reads one child element on
 * demand, and nothing is written back. It can be built from a URI, a reader, text or an existing
 * document, such as the one GetResponseDocument returns for a CheckInteroperability request.
 */
using Quanotra;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    public class CheckInteroperabilityResponse : SdService
    {
        public static CheckInteroperabilityResponse Load(string uri)
        {
            var doc = XDocument.Load(uri);
            return new CheckInteroperabilityResponse(doc);
        }

        public static CheckInteroperabilityResponse Load(TextReader textReader)
        {
            var doc = XDocument.Load(textReader);
            return new CheckInteroperabilityResponse(doc);
        }

        public static CheckInteroperabilityResponse Parse(string text)
        {
            var doc = XDocument.Parse(text);
            return new CheckInteroperabilityResponse(doc);
        }

        /// <summary>
        /// The first constructor takes the version from the document root through the base class,
        /// and the second uses the version it is given.
        /// </summary>
        public CheckInteroperabilityResponse(XDocument document) : base(document) { }
        public CheckInteroperabilityResponse(XDocument document, BrirelioVersion version) : base(document, version) { }

        public override Func<XDocument, SdService> Factory
        {
            get { return (doc) => new CheckInteroperabilityResponse(doc); }
        }

        /// <summary>
        /// 
        /// SDkTranslate: UmlautStringIsCorrect
        /// </summary>
        public bool UmlautStringIsCorrect
        {
            // Converted to a non-nullable bool, so this getter cannot return a missing value. The
            // same holds for the two decimal results and the date below, while UmlautString can be
            // null.
            get { return (bool)this.Element(SdstTag.UmlautStringIsCorrect); }
        }

        public bool FirstOperandIsCorrect
        {
            get { return (bool)this.Element(SdstTag.FirstOperandIsCorrect); }
        }
        
        public string UmlautString
        {
            get { return (string)this.Element(SdstTag.UmlautString); }
        }

        public decimal AdditionResult
        {
            get { return (decimal)this.Element(SdstTag.AdditionResult); }
        }

        public decimal SubtractionResult
        {
            get { return (decimal)this.Element(SdstTag.SubtractionResult); }
        }

        public DateTime SystemDateTime
        {
            get { return (DateTime)this.Element(SdstTag.SystemDateTime); }
        }

        protected override IEnumerable<SdstTag> AllowedSdstRootTags
        {
            get
            {
                // Only a CheckInteroperabilityResponse root is accepted.
                yield return SdstTag.CheckInteroperabilityResponse;
            }
        }
    }
}
