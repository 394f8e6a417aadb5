/*
 * Exposes the answers of an interoperability check as typed values, each read straight from the
 * CheckInteroperabilityResponse root of the wrapped XML. No value is cached, so every property
 * access walks the document again and parses the element's text.
 */
using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Message
{
	/// <summary>
	/// Represent an InteroperabilityCheckResponse.
	/// </summary>
	public sealed class InteroperabilityCheckResponse : AbstractMessage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InteroperabilityCheckResponse"/> class.
		/// For internal use only for deserialization.
		/// </summary>
		/// <param name="data">The data.</param>
		public InteroperabilityCheckResponse(XDocument data)
			: base(data)
		{			
		}

		public bool UmlautStringIsCorrect
		{
			get
			{
				// If the root or the child element is absent, Element returns null and reading
				// Value throws.
				string result = this.Data.Element(XmlTags.SDST.CheckInteroperabilityResponse).Element(XmlTags.SDST.UmlautStringIsCorrect).Value;
				// bool.Parse accepts only "true" or "false" in any letter case, so text such as
				// "1" raises a FormatException.
				return bool.Parse(result);
			}
		}

		public bool FirstOperandIsCorrect
		{
			get
			{
				string result = this.Data.Element(XmlTags.SDST.CheckInteroperabilityResponse).Element(XmlTags.SDST.FirstOperandIsCorrect).Value;
				return bool.Parse(result);
			}
		}

		public string UmlautString
		{
			get
			{
				string result = this.Data.Element(XmlTags.SDST.CheckInteroperabilityResponse).Element(XmlTags.SDST.UmlautString).Value;
				return result;
			}
		}

		public decimal AdditionResult
		{
			get
			{
				string result = this.Data.Element(XmlTags.SDST.CheckInteroperabilityResponse).Element(XmlTags.SDST.AdditionResult).Value;
				// The invariant culture makes "12.50" parse as 12.50 whatever the thread culture
				// is.
				return decimal.Parse(result, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		public decimal SubstractionResult
		{
			get
			{
				// The value comes from the SubtractionResult element.
				string result = this.Data.Element(XmlTags.SDST.CheckInteroperabilityResponse).Element(XmlTags.SDST.SubtractionResult).Value;
				return decimal.Parse(result, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		public DateTime SystemDateTime
		{
			get
			{
				string result = this.Data.Element(XmlTags.SDST.CheckInteroperabilityResponse).Element(XmlTags.SDST.SystemDateTime).Value;
				// Uses the invariant culture, so the local date format has no effect.
				return DateTime.Parse(result, System.Globalization.CultureInfo.InvariantCulture);
			}
		}
	}
}
