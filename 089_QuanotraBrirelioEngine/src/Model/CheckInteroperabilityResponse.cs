using Quanotra.Alririo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Quanotra.Brirelio.Engine.Model;

namespace Quanotra.Brirelio.Engine.Model
{
    /// <summary>
    /// The <c>CheckInteroperabilityResponse</c> class represents a transmission item response for
    /// a interoperatibility response.
    /// </summary>
    public class CheckInteroperabilityResponse : SdService
    {
        public static CheckInteroperabilityResponse Load(string uri)
        {
            return new CheckInteroperabilityResponse(XDocument.Load(uri));
        }

        public static CheckInteroperabilityResponse Load(TextReader textReader)
        {
            return new CheckInteroperabilityResponse(XDocument.Load(textReader));
        }

        public static CheckInteroperabilityResponse Parse(string text)
        {
            return new CheckInteroperabilityResponse(XDocument.Parse(text));
        }

        public CheckInteroperabilityResponse(XDocument document)
            : base(document) { }

        public CheckInteroperabilityResponse(XDocument document, BrirelioVersion version)
            : base(document, version) { }

        public override System.Func<XDocument, SdService> Factory
        {
            get { return doc => new CheckInteroperabilityResponse(doc); }
        }

        /// <summary>
        /// Gets a value indicating whether the UmlautString is correct.
        /// </summary>
        public bool UmlautStringIsCorrect
        {
            get
            {
                // Non-nullable bool cast: throws when the element is missing. XML boolean text
                // such as "true", "false", "1" or "0" is accepted.
                return (bool)this.Element(SdstTag.UmlautStringIscorrect);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the first operand is correct.
        /// </summary>
        public bool FirstOperandIsCorrect
        {
            get
            {
                // Throws when the element is missing, like UmlautStringIsCorrect.
                return (bool)this.Element(SdstTag.FirstOperandIsCorrect);
            }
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
        }

        /// <summary>
        /// Gets the addition result.
        /// </summary>
        public decimal AdditionResult
        {
            get
            {
                // Throws when the element is missing or its text is not a number.
                return (decimal)this.Element(SdstTag.AdditionResult);
            }
        }

        /// <summary>
        /// Gets the subtraction result.
        /// </summary>
        public decimal SubtractionResult
        {
            get
            {
                // Throws when the element is missing or its text is not a number.
                return (decimal)this.Element(SdstTag.SubtractionResult);
            }
        }

        /// <summary>
        /// Gets the system date time.
        /// </summary>
        public System.DateTime SystemDateTime
        {
            get
            {
                // Throws when the element is missing or its text is not a valid XML date-time.
                return (System.DateTime)this.Element(SdstTag.SystemDateTime);
            }
        }

        protected override IEnumerable<SdstTag> AllowedSdstRootTags
        {
            get
            {
                yield return SdstTag.CheckInteroperabilityResponse;
            }
        }
    }
}
