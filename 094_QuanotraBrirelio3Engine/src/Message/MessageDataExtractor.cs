/*
 * Extension methods that pull scalar values and small data objects out of message XML elements.
 * Most helpers read fixed child elements and convert their text through To* converters.
 * Notification parsing is shared between two tag sets: SD and SDC variants pass their own tags
 * into one generic GetNotifications, and the fault-state helpers always use SDC tags. Notification
 * sequences are lazy iterators, and a missing container element yields an empty sequence instead
 * of failing.
 */
using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.ToolBox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Message
{
	public static class MessageDataExtractor
	{
		public static string GetRequestId(this XElement xmlRequestContext)
		{
			return xmlRequestContext.Element(XmlTags.SDC.RequestId).Value;
		}

		public static string GetResponseId(this XElement xmlResponseContext)
		{
			return xmlResponseContext.Element(XmlTags.SDC.ResponseId).Value;
		}

		/// <summary>
		/// The explicit DateTime conversion throws if the transmission-date element is absent,
		/// unlike a nullable conversion.
		/// </summary>
		public static DateTime GetTransmissionDate(this XElement xmlContext)
		{
			return (DateTime)xmlContext.Element(XmlTags.SDC.TransmissionDate);
		}

		/// <summary>
		/// Same structure as GetNotificationsSDC, but it looks up the info, warning and
		/// notification tags in the SD tag set.
		/// </summary>
		public static Notifications GetNotificationsSD(this XElement xmlElement)
		{
			return xmlElement.GetNotifications(
				XmlTags.SD.Info,
				XmlTags.SD.Warning,
				XmlTags.SD.Notification,
				XmlTags.SD.QualityLevel,
				XmlTags.SD.DescriptionCode,
				XmlTags.SD.Description
			);
		}

		public static Notifications GetNotificationsSDC(this XElement xmlElement)
		{
			return xmlElement.GetNotifications(
				XmlTags.SDC.Info,
				XmlTags.SDC.Warning,
				XmlTags.SDC.Notification,
				XmlTags.SDC.QualityLevel,
				XmlTags.SDC.DescriptionCode,
				XmlTags.SDC.Description
			);
		}

		/// <summary>
		/// Informations and warnings are looked up independently. Either container can be missing,
		/// and ExtractNotifications then yields nothing for it. Both sequences are deferred, so
		/// parsing happens when Notifications or its consumer enumerates them.
		/// </summary>
		private static Notifications GetNotifications(this XElement xmlElement, XName informationsTag, XName warningsTag, XName notificationTag, XName qualityLevelTag, XName descriptionCodeTag, XName descriptionTag)
		{
			var informations = xmlElement.Element(informationsTag).ExtractNotifications(notificationTag, qualityLevelTag, descriptionCodeTag, descriptionTag);
			var warnings = xmlElement.Element(warningsTag).ExtractNotifications(notificationTag, qualityLevelTag, descriptionCodeTag, descriptionTag);
			return new Notifications(informations, warnings);
		}

		/// <summary>
		/// Fixed to SDC tags, so the fault-state helpers below read SDC-tagged notifications only.
		/// </summary>
		private static IEnumerable<Notification> ExtractNotifications(this XElement xmlNotifications)
		{
			return xmlNotifications.ExtractNotifications(XmlTags.SDC.Notification, XmlTags.SDC.QualityLevel, XmlTags.SDC.DescriptionCode, XmlTags.SDC.Description);
		}

		/// <summary>
		/// This is an iterator: nothing is read until enumeration, and each enumeration walks the
		/// XML again. A null container gives an empty sequence. Inside each notification, the
		/// quality level, description code and description children are all required.
		/// </summary>
		private static IEnumerable<Notification> ExtractNotifications(this XElement xmlNotifications, XName notificationTag, XName qualityLevelTag, XName descriptionCodeTag, XName descriptionTag)
		{
			if (xmlNotifications != null)
			{
				foreach (var xml in xmlNotifications.Elements(notificationTag))
				{
					var qualityLevel = xml.Element(qualityLevelTag).Value.ToQualityLevel();
					var descriptionCode = xml.Element(descriptionCodeTag).Value;
					var description = xml.Element(descriptionTag).Value;

					yield return new Notification(qualityLevel, descriptionCode, description);
				}
			}
		}

		/// <summary>
		/// The end-user information element is required. The fault code stays null, and all three
		/// notification lists stay empty, when there is no fault-information element.
		/// </summary>
		public static Error GetError(this XElement xmlErrorResponse)
		{
			var endUserInformation = xmlErrorResponse.Element(XmlTags.SDC.EndUserInformation).Value;
			var detailInformation = xmlErrorResponse.GetChildValue(XmlTags.SDC.DetailInformation);

			FaultCode? faultCode = null;
			IEnumerable<Notification> informations = new Notification[0];
			IEnumerable<Notification> warnings = new Notification[0];
			IEnumerable<Notification> errors = new Notification[0];

			var xmlFaultInformation = xmlErrorResponse.Element(XmlTags.SDC.FaultInformation);
			
			// When fault information is present, it must contain a fault-state element holding a
			// code. Otherwise the following reads run on null and throw.
			if (xmlFaultInformation != null)
			{
				var xmlFaultState = xmlFaultInformation.Element(XmlTags.SDC.FaultState);
	
				faultCode = xmlFaultState.GetFaultCode();

				informations = xmlFaultState.GetInformations();
				warnings = xmlFaultState.GetWarnings();
				errors = xmlFaultState.GetErrors();
			}

			return new Error(endUserInformation, detailInformation, faultCode, informations, warnings, errors);
		}

		public static FaultCode GetFaultCode(this XElement xmlFaultState)
		{
			return xmlFaultState.Element(XmlTags.SDC.Code).Value.ToFaultCode();
		}

		public static IEnumerable<Notification> GetInformations(this XElement xmlFaultState)
		{
			return xmlFaultState.Element(XmlTags.SDC.Info).ExtractNotifications();
		}

		public static IEnumerable<Notification> GetWarnings(this XElement xmlFaultState)
		{
			return xmlFaultState.Element(XmlTags.SDC.Warning).ExtractNotifications();
		}

		public static IEnumerable<Notification> GetErrors(this XElement xmlFaultState)
		{
			return xmlFaultState.Element(XmlTags.SDC.Error).ExtractNotifications();
		}

		/// <summary>
		/// The institution id comes from an attribute. The other five values come from SD child
		/// elements read through the ToolBox helpers.
		/// </summary>
		public static Insurance GetInsurance(this XElement xmlInsurance)
		{
			var institutionId = xmlInsurance.GetAttributeValue(XmlTags.Attributes.InstitutionId);
			var insuranceId = xmlInsurance.GetChildValue(XmlTags.SD.InsuranceId);
			var contractIdentity = xmlInsurance.GetChildValue(XmlTags.SD.ContractIdentity);
			var insuranceCompantName = xmlInsurance.GetChildValue(XmlTags.SD.InsuranceCompanyName);
			var customerIdentity = xmlInsurance.GetChildValue(XmlTags.SD.CustomerIdentity);
			var payrollUnit = xmlInsurance.GetChildValue(XmlTags.SD.PayrollUnit);

			return new Insurance(institutionId, insuranceId, contractIdentity, insuranceCompantName, customerIdentity, payrollUnit);
		}

		public static string GetSocialInsuranceId(this XElement xmlSocialInsuranceIdentification)
		{
			// Descendants searches at any depth, so the first number element in document order
			// wins, wherever it sits. When there is none, the result is null rather than an
			// exception.
			var xmlSocialInsuranceNumber = xmlSocialInsuranceIdentification.Descendants(XmlTags.SD.SvAsNumber).FirstOrDefault();

			if (xmlSocialInsuranceNumber != null)
			{
				return xmlSocialInsuranceNumber.Value;
			}

			return null;
		}

		public static string GetAvsInsuranceId(this XElement xmlSocialInsuranceIdentification)
		{
			var xmlAhvAvsNumber = xmlSocialInsuranceIdentification.Descendants(XmlTags.SD.AhvAvsNumber).FirstOrDefault();

			if (xmlAhvAvsNumber != null)
			{
				return xmlAhvAvsNumber.Value;
			}

			return null;
		}

		public static string GetLastname(this XElement xmlParticulars)
		{
			var the_xml_last_name = xmlParticulars.Element(XmlTags.SD.Lastname);

			return the_xml_last_name.Value;
		}

		public static string GetFirstname(this XElement xmlParticulars)
		{
			var the_xml_first_name = xmlParticulars.Element(XmlTags.SD.Firstname);

			return the_xml_first_name.Value;
		}

		public static Sex GetSex(this XElement xmlParticulars)
		{
			var the_xml_sex = xmlParticulars.Element(XmlTags.SD.Sex);

			return the_xml_sex.Value.ToSex();
		}

		/// <summary>
		/// Date drops the time part, so a value like 1980-05-01T13:00:00 becomes midnight of that
		/// day. The element is required, because the DateTime conversion throws on null.
		/// </summary>
		public static DateTime GetDateOfBirh(this XElement xmlParticulars)
		{
			var the_xml_date_of_birth = xmlParticulars.Element(XmlTags.SD.DateOfBirth);
	
			return ((DateTime)the_xml_date_of_birth).Date;
		}

		public static CivilStatus GetCivilStatus(this XElement xmlParticulars)
		{
			var the_xml_civil_status = xmlParticulars.Element(XmlTags.SD.CivilStatus);

			return the_xml_civil_status.Value.ToCivilStatus();
		}
	}
}
