/*
 * Turns an XML salary-result download response into a DownloadResponse object, reading the
 * document through the base class's root element. GetDownloadResponse is the entry point: it takes
 * the response id and transmission date from the response context and builds the salary result
 * from the BvgLpp element under SalaryResult. That element holds Info and Warning notifications
 * plus one result element, whose name selects a success, error, processing or release-missing
 * result. A success result is assembled from insurance data, code descriptions, employees from
 * three staff groups with their contributions, and two blocks of summary counts. Required elements
 * that are absent and unknown element or attribute names end in exceptions rather than defaults.
 */
using Quanotra.Brirelio3.Engine.Data;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Globalization;

using System.Xml.Linq;

using System.IO;

namespace Quanotra.Brirelio3.Engine.Message
{
	public abstract class AbstractDownloadResponse : AbstractRootedMessage
	{
		/// <summary>
		/// The constructor does no reading of its own; each accessor below walks the document again
		/// every time it is called.
		/// </summary>
		public AbstractDownloadResponse(XDocument data)
			: base(data)
		{
		}

		/// <summary>
		/// True when the BvgLpp result has a Success child, which is the case in which
		/// GetDownloadResponse yields a success result.
		/// </summary>
		public bool IsSuccess()
		{
			return this.IsResultType(XmlTags.SDC.Success);
		}
		public bool IsError()
		{
			return this.IsResultType(XmlTags.SDC.Error);
		}

		/// <summary>
		/// Only checks that a child with the given name exists; Info or Warning siblings next to it
		/// do not affect the answer.
		/// </summary>
		private bool IsResultType(XName resultTypeName)
		{
			return this.GetBvgLppResult().Element(resultTypeName) != null;
		}

		private XElement GetBvgLppResult()
		{
			// Expects SalaryResult and BvgLpp to both exist; if SalaryResult is absent, the second
			// Element call runs on null and throws.
			return this.GetXmlRoot().Element(XmlTags.SDC.SalaryResult).Element(XmlTags.SDC.BvgLpp);
		}

		/// <summary>
		/// The soap file is only passed through to the result; none of its content is read here.
		/// </summary>
		public DownloadResponse GetDownloadResponse(FileInfo soapFile)
		{
			var responseId = this.GetResponseId();
			var transmissionDate = this.GetTransmissionDate();
			var salaryResult = this.GetSalaryResult();

			return new DownloadResponse(responseId, transmissionDate, soapFile, salaryResult);
		}

		private string GetResponseId()
		{
			return MessageDataExtractor.GetResponseId(this.GetXmlResponseContext());
		}
		private DateTime GetTransmissionDate()
		{
			return MessageDataExtractor.GetTransmissionDate(this.GetXmlResponseContext());
		}

		private XElement GetXmlResponseContext()
		{
			return this.GetXmlRoot().Element(XmlTags.SDC.ResponseContext);
		}
		private SalaryResult GetSalaryResult()
		{
			XElement xmlBvgLppResult = this.GetBvgLppResult();
			Notifications notifications = MessageDataExtractor.GetNotificationsSDC(xmlBvgLppResult);
			// Notifications are set aside first, then exactly one other child must remain: Single
			// throws if there are none or several, for example a Success next to an Error.
			XElement xmlResult = xmlBvgLppResult
				.Elements()
				.Where(x => x.Name != XmlTags.SDC.Info)
				.Where(x => x.Name != XmlTags.SDC.Warning)
				.Single();
			XName type = xmlResult.Name;

			if (type == XmlTags.SDC.Success)
			{
				return GetSalaryResultSuccess(xmlResult, notifications);
			}
			else if (type == XmlTags.SDC.Error)
			{
				return this.GetSalaryResultError(xmlResult, notifications);
			}
			else if (type == XmlTags.SDC.Processing)
			{
				return this.GetSalaryResultProcessing(xmlResult, notifications);
			}
			else if (type == XmlTags.SDC.CompletionReleaseIsMissing)
			{
				return GetSalaryResultCompletionReleaseIsMissing(xmlResult, notifications);
			}
			else
			{
				// Any other result element name, such as a misspelt or new one, stops parsing here
				// instead of yielding a partial result.
				throw new NotImplementedException();
			}
		}
		/// <summary>
		/// The result element itself is not read; only the notifications are kept.
		/// </summary>
		private SalaryResult GetSalaryResultCompletionReleaseIsMissing(
			XElement xmlResult,
			Notifications notifications)
		{
			return new SalaryResultDataReleaseMissing(notifications);
		}
		private SalaryResult GetSalaryResultProcessing(
			XElement xmlResult,
			Notifications notifications)
		{
			DateTime? resultExpectedAvailability = this.GetExpectedAvailabilityDate(xmlResult);
			return new SalaryResultProcessing(notifications, resultExpectedAvailability);
		}

		/// <summary>
		/// The date is optional: an absent element gives null, while a present one is converted by
		/// the XElement explicit cast, which reads XML date format and throws on text it cannot
		/// parse.
		/// </summary>
		private DateTime? GetExpectedAvailabilityDate(XElement xmlResult)
		{
			var xmlExpectedAvailabilityDate = xmlResult.Element(XmlTags.SDC.ExpectedAvailability);
			if (xmlExpectedAvailabilityDate != null)
			{
				return (DateTime)xmlExpectedAvailabilityDate;
			}
			return null;
		}

		private SalaryResult GetSalaryResultError(XElement xmlResult, Notifications notifications)
		{
			Data.Error error = MessageDataExtractor.GetError(xmlResult);

			return new SalaryResultError(notifications, error);
		}
		/// <summary>
		/// Each part comes from its own child of the Success element, and most of the readers below
		/// dereference those children directly, so a Success element lacking one of them fails
		/// here.
		/// </summary>
		private SalaryResult GetSalaryResultSuccess(XElement xmlResult, Notifications notifications)
		{
			Insurance insurance = this.GetInsurance(xmlResult);
			DateTime changesConsideredUpTo = this.GetChangesConsideredUpTo(xmlResult);
			DateTime validAsOf = this.GetValidAsOf(xmlResult);

			IEnumerable<LppCodeDefinition> lppCodeDescriptions = this.GetLppCodeDescriptions(xmlResult);

			IEnumerable<LppEmployee> lppEmployees = this.GetLppEmployees(xmlResult);

			SalaryResultSuccessEmployeeTotals employeeTotals = this.GetEmployeeTotals(xmlResult);
			SalaryResultSuccessContributionTotals contributionTotals = this.GetContributionTotals(xmlResult);

			return new SalaryResultSuccess(
				 notifications : notifications,
				 insurance : insurance,
				 changesConsideredUpTo : changesConsideredUpTo,
				 validAsOf : validAsOf,
				 lppCodeDescriptions : lppCodeDescriptions,
				 lppPersons : lppEmployees,
				 employeeTotals : employeeTotals,
				 contributionTotals : contributionTotals);
		}

		private Insurance GetInsurance(XElement xmlResult)
		{
			return MessageDataExtractor.GetInsurance(xmlResult.Element(XmlTags.SDC.Insurance));
		}
		private DateTime GetChangesConsideredUpTo(XElement xmlResult)
		{
			return (DateTime)xmlResult.Element(XmlTags.SDC.ChangesConsideredUpTo);
		}
		private DateTime GetValidAsOf(XElement xmlResult)
		{
			// Unlike GetInsurance, this reads a date nested inside the Insurance element, not a
			// direct child of the result.
			return (DateTime)xmlResult.Element(XmlTags.SDC.Insurance).Element(XmlTags.SD.GeneralValidAsOf);
		}

		/// <summary>
		/// This is an iterator, so nothing is read until the sequence is enumerated; a missing
		/// CodeDescriptions element only throws at that point, not when the success result is
		/// built.
		/// </summary>
		private IEnumerable<LppCodeDefinition> GetLppCodeDescriptions(XElement xmlResult)
		{
			IEnumerable<XElement> xmlCodeDescriptions = xmlResult.Element(XmlTags.SDC.CodeDescriptions).Elements(XmlTags.SD.CodeDescription);
			foreach (var xmlCodeDescription in xmlCodeDescriptions)
			{
				string code = xmlCodeDescription.Element(XmlTags.SD.BvgLppCode).Value;
				string description = xmlCodeDescription.Element(XmlTags.SD.Description).Value;

				yield return new LppCodeDefinition(
					code: code,
					description: description
					);
			}
		}
		private IEnumerable<LppEmployee> GetLppEmployees(XElement xmlResult)
		{
			XElement xmlStaff = xmlResult.Element(XmlTags.SDC.Staff);

			// Elements(...).Elements() takes the children of every Identified element, so several
			// Identified blocks are merged rather than only the first being used.
			IEnumerable<LppEmployee> identified = (from e in xmlStaff.Elements(XmlTags.SD.Identified).Elements()
							 select this.GetLppEmployee(e, LppEmployeeCategory.Identified));

			IEnumerable<LppEmployee> unknown = (from e in xmlStaff.Elements(XmlTags.SD.Unknown).Elements()
							  select this.GetLppEmployee(e, LppEmployeeCategory.Unknown));

			IEnumerable<LppEmployee> missing = (from e in xmlStaff.Elements(XmlTags.SD.Missing).Elements()
							  select this.GetLppEmployee(e, LppEmployeeCategory.Missing));

			// Groups are joined and then sorted by last name, first name and birth date; OrderBy
			// is stable, so two employees equal on all three keep their document order, identified
			// ones first. The query is deferred, and every enumeration parses and builds the
			// employees again.
			return identified.Concat(unknown).Concat(missing)
				.OrderBy(p => p.LastName).ThenBy(p => p.FirstName).ThenBy(p => p.BirthDay);
		}
		/// <summary>
		/// The category is not read from the element; it comes from the staff group the caller
		/// found the element in.
		/// </summary>
		private LppEmployee GetLppEmployee(XElement xmlEmployee, LppEmployeeCategory category)
		{
			//Personaliendaten einlesen
			XElement xmlSocialInsuranceIdentfication = xmlEmployee.Element(XmlTags.SD.SocialInsuranceIdentification);

			String socialInsuranceId = MessageDataExtractor.GetSocialInsuranceId(xmlSocialInsuranceIdentfication);
			String avsInsuranceId = MessageDataExtractor.GetAvsInsuranceId(xmlSocialInsuranceIdentfication);
			String lastname = MessageDataExtractor.GetLastname(xmlEmployee);
			String firstname = MessageDataExtractor.GetFirstname(xmlEmployee);
			Sex sex = MessageDataExtractor.GetSex(xmlEmployee);
			DateTime dateOfBirh = MessageDataExtractor.GetDateOfBirh(xmlEmployee);
			CivilStatus civilStatus = MessageDataExtractor.GetCivilStatus(xmlEmployee);

			Notifications notifications = MessageDataExtractor.GetNotificationsSD(xmlEmployee);
			// The contributions sequence is deferred as well, so contribution parsing errors
			// surface only when the employee's contributions are enumerated.
			IEnumerable<LppContribution> lppContributions = GetLppContributions(xmlEmployee);

			return new LppEmployee(
				socialInsuranceId: socialInsuranceId,
				avsInsuranceId: avsInsuranceId,
				lastName: lastname,
				firstName: firstname,
				birthDay: dateOfBirh,
				sex: sex,
				civilStatus: civilStatus,
				category: category,
				notifications: notifications,
				lppContributions: lppContributions
			);
		}

		private IEnumerable<LppContribution> GetLppContributions(XElement xmlEmployee)
		{
			// Requires a Contributions element; Contribution entries with no child elements, such
			// as an empty tag, are skipped rather than turned into contributions.
			return xmlEmployee.Element(XmlTags.SD.Contributions)
				.Elements(XmlTags.SD.Contribution)
				.Where(x => x.Elements().Any())
				.Select(x => this.GetLppContribution(x));
		}

		private LppContribution GetLppContribution(XElement xmlContribution)
		{
			// Code data is read first and may be null when no code element is present; it is
			// passed on in both the invalid and the valid case.
			LppCodeData codeData = this.GetLppCodeData(xmlContribution);

			var invalidityKind = this.GetInvalidityKind(xmlContribution);

			// Invalidity wins over any amounts: if an Unknown, Missing or NoContributionsAvailable
			// marker is present, amounts in the same element are ignored.
			if (invalidityKind.HasValue)
			{
				return new LppInvalidContribution(
					lppCode: codeData,
					kind: invalidityKind.Value
				);
			}
			else
			{
				//Invalid nicht gesetzt, alle Daten verfügbar
				XElement xmlEmployeeContribution = xmlContribution.Element(XmlTags.SD.EmployeeContribution);
				XElement xmlEmployerContribution = xmlContribution.Element(XmlTags.SD.EmployerContribution);
				XElement xmlThirdPartyContribution = xmlContribution.Element(XmlTags.SD.ThirdPartyContribution);
				XElement xmlValidAsOf = xmlContribution.Element(XmlTags.SD.ValidAsOf);

				// An absent amount stays null instead of becoming zero. Invariant culture fixes
				// the point as decimal separator, so "12.50" is read as 12.50 whatever the
				// machine's culture; "12,50" makes decimal.Parse throw.
				decimal? employeeContribution = (xmlEmployeeContribution == null) ? (decimal?)null : 
					decimal.Parse(xmlEmployeeContribution.Value, CultureInfo.InvariantCulture);

				decimal? employerContribution = (xmlEmployerContribution == null) ? (decimal?)null :
					decimal.Parse(xmlEmployerContribution.Value, CultureInfo.InvariantCulture);

				decimal? thirdpartyContribution = (xmlThirdPartyContribution == null) ? (decimal?)null :
					decimal.Parse(xmlThirdPartyContribution.Value, CultureInfo.InvariantCulture);

				// Like the amounts, an absent date gives null, and a present one is converted by
				// the XElement cast.
				DateTime? validAsOf = (xmlValidAsOf == null) ? null : (DateTime?)xmlValidAsOf;

				return new LppValidContribution(
					lppCode: codeData,
					employeeContribution: employeeContribution,
					employerContribution: employerContribution,
					thirdPartyContribution: thirdpartyContribution,
					validAsOf: validAsOf
				);
			}
		}

		/// <summary>
		/// Returns null when the contribution has no code element; otherwise the code text with its
		/// optional mutation.
		/// </summary>
		private LppCodeData GetLppCodeData(XElement xmlContribution)
		{
			LppCodeData codeData = null;
			XElement xmlBvgLppCode = xmlContribution.Element(XmlTags.SD.BvgLppCode);

			if (xmlBvgLppCode != null)
			{
				string code = xmlBvgLppCode.Value;
				LppCodeMutation mutation = this.GetLppCodeMutation(xmlBvgLppCode);

				return new LppCodeData(
					code: code,
					mutation: mutation
				);
			}

			return codeData;
		}

		private LppCodeMutation GetLppCodeMutation(XElement xmlBvgLppCode)
		{
			// Only the first attribute of the code element is looked at; any further attributes
			// are ignored.
			XAttribute xmlAttribute = xmlBvgLppCode.Attributes().FirstOrDefault();

			if (xmlAttribute == null)
			{//keine mutation gesetzt
				return null;
			}

			// The mutation date is kept as the raw attribute text and is not parsed into a date
			// here.
			string mutationdate = xmlAttribute.Value;
			LppMutationKind kind;
			var type = xmlAttribute.Name;
			// The attribute's name, not its value, decides the mutation kind.
			if (type == XmlTags.Attributes.AutomaticMutationPossibleFrom)
			{
				kind = LppMutationKind.AutomaticMutationPossibleFrom;
			}
			else if (type == XmlTags.Attributes.AutomaticMutationProcessedFrom)
			{
				kind = LppMutationKind.AutomaticMutationProcessedFrom;
			}
			else if (type == XmlTags.Attributes.ManualMutationRequiredFrom)
			{
				kind = LppMutationKind.ManualMutationRequiredFrom;
			}
			else if (type == XmlTags.Attributes.MappingFrom)
			{
				kind = LppMutationKind.MappingFrom;
			}
			else
			{
				// An attribute whose name matches none of the four known ones stops parsing.
				throw new NotImplementedException();
			}

			return new LppCodeMutation(mutationdate, kind);
		}

		/// <summary>
		/// Checked in a fixed order, so an element carrying both Unknown and Missing markers is
		/// reported as LppCodeUnknown.
		/// </summary>
		private LppInvalidContributionKind? GetInvalidityKind(XElement xmlContribution)
		{
			if (xmlContribution.Elements(XmlTags.SD.Unknown).Any())
			{
				return LppInvalidContributionKind.LppCodeUnknown;
			}
			if (xmlContribution.Elements(XmlTags.SD.Missing).Any())
			{
				return LppInvalidContributionKind.LppCodeMissing;
			}
			if (xmlContribution.Elements(XmlTags.SD.NoContributionsAvailable).Any())
			{
				return LppInvalidContributionKind.NoContributionsAvailable;
			}

			return null;
		}

		private SalaryResultSuccessEmployeeTotals GetEmployeeTotals(XElement xmlResult)
		{
			//Anzahl identifizierter Versicherter berechnen
			XElement xmlPersons = xmlResult.Element(XmlTags.SDC.Summary).Element(XmlTags.SD.Persons);
			// Each of the three groups must exist under Summary/Persons and each must hold both a
			// Total and a DetailsAvailable count; a missing one throws on the Element calls or on
			// reading Value.
			XElement xmlIdentified = xmlPersons.Element(XmlTags.SD.Identified);
			XElement xmlMissing = xmlPersons.Element(XmlTags.SD.Missing);
			XElement xmlUnknown = xmlPersons.Element(XmlTags.SD.Unknown);

			XElement xmlIdentifiedTotal = xmlIdentified.Element(XmlTags.SD.Total);
			XElement xmlIdentifiedDetailsAvailable = xmlIdentified.Element(XmlTags.SD.DetailsAvailable);

			XElement xmlMissingTotal = xmlMissing.Element(XmlTags.SD.Total);
			XElement xmlMissingDetailsAvailable = xmlMissing.Element(XmlTags.SD.DetailsAvailable);

			XElement xmlUnknownTotal = xmlUnknown.Element(XmlTags.SD.Total);
			XElement xmlUnknownDetailsAvailable = xmlUnknown.Element(XmlTags.SD.DetailsAvailable);

			// Counts are parsed as invariant-culture integers; a value with a decimal point or
			// group separator, such as "1.5" or "1,000", throws.
			int identifiedTotal = int.Parse(xmlIdentifiedTotal.Value, CultureInfo.InvariantCulture);
			int identifiedDetailsAvailable = int.Parse(xmlIdentifiedDetailsAvailable.Value, CultureInfo.InvariantCulture);

			int missingTotal = int.Parse(xmlMissingTotal.Value, CultureInfo.InvariantCulture);
			int missingDetailsAvailable = int.Parse(xmlMissingDetailsAvailable.Value, CultureInfo.InvariantCulture);

			int unknownTotal = int.Parse(xmlUnknownTotal.Value, CultureInfo.InvariantCulture);
			int unknownDetailsAvailable = int.Parse(xmlUnknownDetailsAvailable.Value, CultureInfo.InvariantCulture);

			// Arguments are positional: a total then its details count, for identified, missing
			// and unknown in that order, which differs from the order the groups are read above.
			return new SalaryResultSuccessEmployeeTotals(identifiedTotal, identifiedDetailsAvailable, missingTotal, missingDetailsAvailable, unknownTotal, unknownDetailsAvailable);
		}
		private SalaryResultSuccessContributionTotals GetContributionTotals(XElement xmlResult)
		{
			// The counts come from the ContributionsBvgLppCode block of the summary, not from
			// counting the contribution elements parsed earlier.
			XElement xmlSummary = xmlResult.Element(XmlTags.SDC.Summary).Element(XmlTags.SD.ContributionsBvgLppCode);

			XElement xmlAutomaticMutationPossibleFrom = xmlSummary.Element(XmlTags.SD.AutomaticMutationPossibleFrom);
			XElement xmlAutomaticMutationProcessedFrom = xmlSummary.Element(XmlTags.SD.AutomaticMutationProcessedFrom);

			XElement xmlIdentical = xmlSummary.Element(XmlTags.SD.Identical);

			XElement xmlManualMutationRequiredFrom = xmlSummary.Element(XmlTags.SD.ManualMutationRequiredFrom);
			// The summary element is named MappedFrom while the field below is called codesMapped.
			XElement xmlMapped = xmlSummary.Element(XmlTags.SD.MappedFrom);

			XElement xmlMissing = xmlSummary.Element(XmlTags.SD.Missing);

			XElement xmlUnknown = xmlSummary.Element(XmlTags.SD.Unknown);

			// All seven counts are required and are parsed as invariant-culture integers, the same
			// way as the employee totals.
			int codesAutomaticMutationPossibleFrom = int.Parse(xmlAutomaticMutationPossibleFrom.Value, CultureInfo.InvariantCulture);
			int codeAutomaticMutationProcessedFrom = int.Parse(xmlAutomaticMutationProcessedFrom.Value, CultureInfo.InvariantCulture);
			int codesIdentical = int.Parse(xmlIdentical.Value, CultureInfo.InvariantCulture);
			int codesManualMutationRequiredFrom = int.Parse(xmlManualMutationRequiredFrom.Value, CultureInfo.InvariantCulture);
			int codesMapped = int.Parse(xmlMapped.Value, CultureInfo.InvariantCulture);
			int codesMissing = int.Parse(xmlMissing.Value, CultureInfo.InvariantCulture);
			int codesUnknown = int.Parse(xmlUnknown.Value, CultureInfo.InvariantCulture);

			// These seven integers are passed positionally, so their order here must match the
			// constructor's parameter order.
			return new SalaryResultSuccessContributionTotals(
				codesAutomaticMutationPossibleFrom,
				codeAutomaticMutationProcessedFrom,
				codesIdentical,
				codesManualMutationRequiredFrom,
				codesMapped,
				codesMissing,
				codesUnknown
				);
		}
	}
}
