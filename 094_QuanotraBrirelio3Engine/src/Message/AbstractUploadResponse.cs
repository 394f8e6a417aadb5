/*
 * Reads an upload response XML document into data objects. The main entry, GetUploadResponse,
 * takes the response-context element, the plausibility job-state elements and the request's
 * insurance end receivers, and builds one UploadResponse. Each child of the job state goes through
 * two dispatches. The element name picks the end-receiver kind, and the job's single child element
 * picks the result kind. Every step expects fixed child elements. A missing required element
 * raises a null-reference or conversion exception rather than a partial result.
 */
using Quanotra.Brirelio3.Engine.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Message
{
	/// <summary>
	/// Derived classes supply the root element through the rooted-message base. Every lookup here
	/// starts from GetXmlRoot().
	/// </summary>
	public abstract class AbstractUploadResponse : AbstractRootedMessage
	{
		public AbstractUploadResponse(XDocument data)
			: base(data)
		{
		}

		/// <summary>
		/// Same lookup as the private overload, for callers that need only the declaration id. The
		/// root must have a response-context child.
		/// </summary>
		internal string GetDeclarationId()
		{
			var xmlResponseContext = this.GetResponseContext();

			return this.GetDeclarationId(xmlResponseContext);
		}

		private string GetDeclarationId(XElement xmlResponseContext)
		{
			return xmlResponseContext.Element(XmlTags.SDC.DeclarationId).Value;
		}

		private XElement GetResponseContext()
		{
			return this.GetXmlRoot().Element(XmlTags.SDC.ResponseContext);
		}

		/// <summary>
		/// Follows a fixed path down to the credentials of a successful BvgLpp job. Element returns
		/// only the first matching child, so only the first BvgLpp job is read. If any step is
		/// absent, the next Element call runs on null and throws.
		/// </summary>
		internal CredentialData GetBvgLppCredentialData()
		{
			var xmlCredentials = this.GetXmlPlausible()
									.Element(XmlTags.SDC.JobState)
									.Element(XmlTags.SDC.BvgLpp)
									.Element(XmlTags.SDC.Success)
									.Element(XmlTags.SDC.AddresseeContext)
									.Element(XmlTags.SDC.Credentials);

			return this.GetCredentialData(xmlCredentials);
		}

		/// <summary>
		/// Shared by GetBvgLppCredentialData and GetUploadResponse. It requires a
		/// plausibility-state element holding a plausible element.
		/// </summary>
		private XElement GetXmlPlausible()
		{
			var xmlPlausible = this.GetXmlRoot().Element(XmlTags.SDC.PlausibilityState).Element(XmlTags.SDC.Plausible);

			return xmlPlausible;
		}

		/// <summary>
		/// The request is needed only to supply insurance names, because the response carries just
		/// institution id references for insurance jobs. soapFile is passed through unchanged into
		/// the result.
		/// </summary>
		internal UploadResponse GetUploadResponse(AbstractUploadRequest request, FileInfo soapFile)
		{
			var xmlResponseContext = this.GetResponseContext();
			var responseId = MessageDataExtractor.GetResponseId(xmlResponseContext);
			var declarationId = this.GetDeclarationId(xmlResponseContext);
			var transmissionDate = MessageDataExtractor.GetTransmissionDate(xmlResponseContext);
			var the_special_information_login = GetSpecialInformationLogin(xmlResponseContext);
			var xmlPlausible = this.GetXmlPlausible();
			// The cast assumes every end receiver whose Type is Insurance is an
			// EndReceiverInsurance at runtime; otherwise Cast throws when the list is built.
			var insurances = request.GetEndReceivers()
									.Where(er => er.Type == EndReceiverType.Insurance)
									.Cast<EndReceiverInsurance>()
									.ToList();

			var the_plausibility_notifications = MessageDataExtractor.GetNotificationsSDC(xmlPlausible);

			// GetPlausibilityResults returns a deferred LINQ query. Parsing happens only when
			// UploadResponse or its callers enumerate it, and it runs again on each enumeration,
			// building new result objects each time.
			var plausibilityResults = this.GetPlausibilityResults(xmlPlausible, insurances);

			return new UploadResponse(responseId, transmissionDate, soapFile, declarationId, the_special_information_login, the_plausibility_notifications, plausibilityResults);
		}

		/// <summary>
		/// Returns null when the response context has no information element. When it does, the
		/// credentials element is read from the response context itself, not from inside the
		/// information element, and it must be present.
		/// </summary>
		private LoginData GetSpecialInformationLogin(XElement xmlResponseContext)
		{
			var xmlSpecialInformation = xmlResponseContext.Element(XmlTags.SDC.Information);

			LoginData the_result = null;

			if (xmlSpecialInformation != null)
			{
				var xmlCredentials = xmlResponseContext.Element(XmlTags.SDC.Credentials);
				the_result = this.GetLoginData(xmlSpecialInformation, xmlCredentials);
			}

			return the_result;
		}

		/// <summary>
		/// Used both for the special-information login and for the data-release login of a
		/// successful job. Any element that carries a url and an expiry date can serve as
		/// xmlAccess.
		/// </summary>
		private LoginData GetLoginData(XElement xmlAccess, XElement xmlCredentials)
		{
			var url = xmlAccess.Element(XmlTags.SDC.Url).Value;
			// The explicit XElement-to-DateTime conversion throws if the expiry date element is
			// missing or not a valid xs:dateTime.
			var expiryDate = (DateTime)xmlAccess.Element(XmlTags.SDC.ExpiryDate);
			var credentialData = GetCredentialData(xmlCredentials);
			return new LoginData(url, expiryDate, credentialData);
		}

		private CredentialData GetCredentialData(XElement xmlCredentials)
		{
			var username = xmlCredentials.Element(XmlTags.SDC.Key).Value;
			var password = xmlCredentials.Element(XmlTags.SDC.Password).Value;
			return new CredentialData(username, password);
		}

		private IEnumerable<PlausibilityResult> GetPlausibilityResults(XElement xmlPlausible, IEnumerable<EndReceiverInsurance> insurances)
		{
			// One result per child element of the job state, in document order. An empty job state
			// gives an empty sequence.
			return xmlPlausible.Element(XmlTags.SDC.JobState).Elements().Select(xml => this.GetPlausibilityResult(xml, insurances));
		}

		/// <summary>
		/// The six insurance tags share one path that differs only by kind. Cantonal tax and the
		/// federal statistical office have their own builders. Any other child name throws
		/// NotImplementedException while the sequence is being enumerated.
		/// </summary>
		private PlausibilityResult GetPlausibilityResult(XElement xmlJob, IEnumerable<EndReceiverInsurance> insurances)
		{
			var name = xmlJob.Name;

			if (name == XmlTags.SDC.AhvAvs)
			{
				return this.GetPlausibilityResultForInsurance(xmlJob, EndReceiverInsuranceKind.AHVAVS, insurances);
			}

			if (name == XmlTags.SDC.BvgLpp)
			{
				return this.GetPlausibilityResultForInsurance(xmlJob, EndReceiverInsuranceKind.BVGLPP, insurances);
			}

			if (name == XmlTags.SDC.FakCaf)
			{
				return this.GetPlausibilityResultForInsurance(xmlJob, EndReceiverInsuranceKind.FAKCAF, insurances);
			}

			if (name == XmlTags.SDC.KtgAmc)
			{
				return this.GetPlausibilityResultForInsurance(xmlJob, EndReceiverInsuranceKind.KTGAMC, insurances);
			}

			if (name == XmlTags.SDC.UvgLaa)
			{
				return this.GetPlausibilityResultForInsurance(xmlJob, EndReceiverInsuranceKind.UVGLAA, insurances);
			}

			if (name == XmlTags.SDC.UvgzLaac)
			{
				return this.GetPlausibilityResultForInsurance(xmlJob, EndReceiverInsuranceKind.UVGZLAAC, insurances);
			}

			if (name == XmlTags.SDC.CantonalTaxAdministration)
			{
				return this.GetPlausibilityResultForCantonalTaxAdministration(xmlJob);
			}

			if (name == XmlTags.SDC.SwissFederalStatisticalOffice)
			{
				return this.GetPlausibilityResultForSwissFederalStatisticalOffice(xmlJob);
			}

			throw new NotImplementedException();
		}

		private PlausibilityResult GetPlausibilityResultForInsurance(XElement xmlJob, EndReceiverInsuranceKind insuranceKind, IEnumerable<EndReceiverInsurance> insurances)
		{
			// The name comes from the request's insurances by matching institution id. For
			// example, a job referring to id "B", with request insurances "A" and "B", takes B's
			// name. If no insurance matches, insuranceName is null. The attribute itself is
			// required.
			var institutionId = xmlJob.Attribute(XmlTags.Attributes.InstitutionIdRef).Value;
			var insuranceName = insurances.Where(er => er.InstitutionId == institutionId).Select(er => er.Name).FirstOrDefault();

			var endReceiverInsurance = new EndReceiverInsurance(insuranceName, institutionId, insuranceKind);

			return GetPlausibilityResult(endReceiverInsurance, xmlJob);
		}

		private PlausibilityResult GetPlausibilityResultForCantonalTaxAdministration(XElement xmlJob)
		{
			var canton = xmlJob.Attribute(XmlTags.Attributes.Canton).Value.ToCanton();
			var endReceiverCantonalTax = new EndReceiverCantonalTaxAdministration(canton);

			return GetPlausibilityResult(endReceiverCantonalTax, xmlJob);
		}

		private PlausibilityResult GetPlausibilityResultForSwissFederalStatisticalOffice(XElement xmlJob)
		{
			var endReceiverSFSO = new EndReceiverSwissFederalStatisticalOffice();

			return GetPlausibilityResult(endReceiverSFSO, xmlJob);
		}

		private PlausibilityResult GetPlausibilityResult(EndReceiver endReceiver, XElement xmlJob)
		{
			// Single throws unless the job element has exactly one child. That child's name
			// (processing, delayed, success, ignored or error) selects the result type.
			var xmlResult = xmlJob.Elements().Single();
			var name = xmlResult.Name;

			if (name == XmlTags.SDC.Processing)
			{
				return this.GetResultForProcessingResult(xmlResult, endReceiver);
			}
			
			if (name == XmlTags.SDC.Delayed)
			{
				return this.GetResultForDelayedResult(xmlResult, endReceiver);
			}
			
			if (name == XmlTags.SDC.Success)
			{
				return this.GetResultForSuccessResult(xmlResult, endReceiver);
			}
			
			if (name == XmlTags.SDC.Ignored)
			{
				return this.GetResultForIgnoredResult(xmlResult, endReceiver);
			}

			if (name == XmlTags.SDC.Error)
			{
				return this.GetResultForErrorResult(xmlResult, endReceiver);
			}

			throw new NotImplementedException();
		}

		private PlausibilityResultIgnored GetResultForIgnoredResult(XElement xmlResult, EndReceiver endReceiver)
		{
			var result = new PlausibilityResultIgnored(endReceiver);

			return result;
		}

		private PlausibilityResultProcessing GetResultForProcessingResult(XElement xmlResult, EndReceiver endReceiver)
		{
			var result = new PlausibilityResultProcessing(endReceiver);

			return result;
		}

		private PlausibilityResult GetResultForDelayedResult(XElement xmlResult, EndReceiver endReceiver)
		{
			var endUserInformation = xmlResult.Element(XmlTags.SDC.EndUserInformation).Value;
			var result = new PlausibilityResultDelayed(endReceiver, endUserInformation);

			return result;
		}

		private PlausibilityResult GetResultForSuccessResult(XElement xmlResult, EndReceiver endReceiver)
		{
			var xmlResponseState = xmlResult.Element(XmlTags.SDC.ResponseState);
			// The response code and the notifications both come from the response-state element
			// inside the success element, so that element is required.
			var responseCode = xmlResponseState.Element(XmlTags.SDC.Code).Value.ToResponseCode();
			var notifications = MessageDataExtractor.GetNotificationsSDC(xmlResponseState);

			var dataReleaseLoginData = this.GetDataReleaseLoginData(xmlResult);

			var result = new PlausibilityResultSuccess(endReceiver, dataReleaseLoginData, responseCode, notifications);

			return result;
		}

		/// <summary>
		/// The addressee-context element is required. The login is built only when both completion
		/// and credentials are present inside it; otherwise the success result carries a null
		/// login.
		/// </summary>
		private LoginData GetDataReleaseLoginData(XElement xmlSuccess)
		{
			var xmlAddresseeContext = xmlSuccess.Element(XmlTags.SDC.AddresseeContext);
			var xmlCompletion = xmlAddresseeContext.Element(XmlTags.SDC.Completion);
			var xmlCredentials = xmlAddresseeContext.Element(XmlTags.SDC.Credentials);

			LoginData dataRelease = null;

			if (xmlCompletion != null && xmlCredentials != null)
			{
				dataRelease = this.GetLoginData(xmlCompletion, xmlCredentials);
			}

			return dataRelease;
		}

		private PlausibilityResult GetResultForErrorResult(XElement xmlResult, EndReceiver endReceiver)
		{
			// Parsing of the error element, including its optional fault information, is left to
			// MessageDataExtractor.GetError.
			var error = MessageDataExtractor.GetError(xmlResult);
			var result = new PlausibilityResultError(endReceiver, error);

			return result;
		}

	}
}
