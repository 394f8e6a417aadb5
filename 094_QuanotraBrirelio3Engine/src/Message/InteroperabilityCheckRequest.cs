using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Message
{
	/// <summary>
	/// Represent an InteroperabilityCheckRequest.
	/// </summary>
	public sealed class InteroperabilityCheckRequest : AbstractMessage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InteroperabilityCheckRequest"/> class.
		/// </summary>
		/// <param name="umlautString">The umlaut string.</param>
		/// <param name="firstOperand">The first operand.</param>
		/// <param name="secondOperand">The second operand.</param>
		/// <param name="systemDateTime">The system date time.</param>
		/// <param name="monitoringId">The monitoring id.</param>
		public InteroperabilityCheckRequest(string umlautString, decimal firstOperand, decimal secondOperand, DateTime systemDateTime, string monitoringId)
			: base(InteroperabilityCheckRequest.GetXml (umlautString, firstOperand, secondOperand, systemDateTime, monitoringId))
		{
		}

		/// <summary>
		/// Gets the data.
		/// </summary>
		private static XDocument GetXml(string umlautString, decimal firstOperand, decimal secondOperand, DateTime systemDateTime, string monitoringId)
		{
			// The document holds the check values the responder is asked to return or compute on.
			// They are written in order: umlaut text, the two operands, the system time and the
			// monitoring id.
			var xDocument = new XDocument();

			var checkInteroperability = new XElement(XmlTags.SDST.CheckInteroperability);
			checkInteroperability.Add(new XElement(XmlTags.SDST.UmlautString, umlautString));
			// LINQ to XML writes decimal and DateTime values in XML schema form, which does not
			// depend on the current culture.
			checkInteroperability.Add(new XElement(XmlTags.SDST.FirstOperand, firstOperand));
			checkInteroperability.Add(new XElement(XmlTags.SDST.SecondOperand, secondOperand));
			checkInteroperability.Add(new XElement(XmlTags.SDST.SystemDateTime, systemDateTime));
			checkInteroperability.Add(new XElement(XmlTags.SDST.MonitoringId, monitoringId));

			xDocument.Add(checkInteroperability);
			return xDocument;
		}
	}
}
