/*
 * Turns a raw string into an exception when it holds a salary-declaration fault. The string is
 * parsed as XML, and text that is not XML yields null and passes silently. A document whose root
 * is the fault element is read for its fault code and its information, warning and error lists,
 * which are thrown together as one exception.
 */
using Quanotra.Brirelio3.Engine.Data;
using System.Xml;
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Message
{
	public static class BrirelioExceptionExtensions
	{
		public static void ThrowIfSalaryDeclarationFault(this string data)
		{
			var xml = data.GetXmlData();

			if (xml != null && IsBrirelioException(xml))
			{
				throw xml.GetBrirelioException();
			}
		}

		private static XDocument GetXmlData(this string data)
		{
			try
			{
				return XDocument.Parse(data);
			}
			// return null if data is not valid xml
			catch (XmlException)
			{
				return null;
			}
		}

		private static BrirelioException GetBrirelioException(this XDocument data)
		{
			var faultElement = data.Element(XmlTags.SDST.SalaryDeclarationFault).Element(XmlTags.SDC.FaultState);
			var faultCode = faultElement.GetFaultCode();
			var informations = faultElement.GetInformations();
			var warnings = faultElement.GetWarnings();
			var errors = faultElement.GetErrors();

			return new BrirelioException(faultCode, informations, warnings, errors);
		}

		private static bool IsBrirelioException(XDocument data)
		{
			// XDocument.Element matches only the root element, so a fault element nested deeper is
			// not detected.
			return (data.Element(XmlTags.SDST.SalaryDeclarationFault) != null);
		}
	}
}
