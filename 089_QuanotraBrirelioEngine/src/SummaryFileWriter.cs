/*
 * Turns a tab-separated employee file into Employee objects, and builds a summary from a BVG-LPP
 * salary result. The summary holds header lines for company, insurance and dates, then the LPP
 * code list, the employee totals, the contribution totals, and one block per LPP person. Each
 * person is matched to one employee from the institution's request list and one from the software
 * list. Every value passes through Line, which joins the values with tabs using invariant
 * formatting. The whole text is built in memory and written once at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Quanotra.Brirelio.Engine.Data;
using Quanotra.Brirelio.Engine.Resources;

namespace Quanotra.Brirelio.Engine
{
	/// <summary>
	/// Reads the payroll software's employees and writes the summary of a two-way case's BVG-LPP
	/// result, one tab-separated line per item, in the current UI language.
	/// </summary>
	public static class SummaryFileWriter
	{
		/// <summary>
		/// One employee a line, tab-separated: id, social insurance number, AHV-AVS number, last
		/// name, first name, sex (M/F), birthday (yyyy-MM-dd), civil status, then LPP codes, entry
		/// dates and exit dates as comma-separated lists (possibly empty).
		/// </summary>
		public static IEnumerable<Employee> ParseInputFile(FileInfo file)
		{
			// Lines that are empty or hold only whitespace are skipped. ToList parses every line
			// now, so a malformed line throws InvalidDataException or FormatException from this
			// call and not later during enumeration.
			return File.ReadAllLines (file.FullName, Encoding.UTF8)
				.Where (line => line.Trim ().Length > 0)
				.Select (SummaryFileWriter.ParseEmployee)
				.ToList ();
		}

		/// <summary>
		/// The file is written only after the whole text is built, so an exception while building
		/// it leaves any existing file untouched; File.WriteAllText then replaces the file's
		/// content.
		/// </summary>
		public static void WriteSummaryFile(FileInfo file, Case.CaseType caseType, Company company, SalaryResultSuccess salaryResult, IEnumerable<Employee> institutionEmployees, IEnumerable<Employee> softwareEmployees)
		{
			// Precondition: salaryResult must be a BvgLppSalaryResultSuccess, or this cast throws
			// InvalidCastException before anything is written.
			var result = (BvgLppSalaryResultSuccess) salaryResult;
			var text = new StringBuilder ();

			// Every case type other than the two-way synchronization case gets the declaration
			// title.
			text.AppendLine (caseType == Case.CaseType.TwoWayPivSynchronizationCase ? Texts.SummaryTitleSynchronization : Texts.SummaryTitleDeclaration);
			Line (text, Texts.SummaryCompanyName, company.Name);
			// Address parts that are null or whitespace are dropped before joining with ", ". The
			// zip/city part becomes " " when both are missing and is dropped too: street S, zip Z
			// and city C with nothing else give "S, Z C".
			Line (text, Texts.SummaryCompanyAddress, string.Join (", ", new[] { company.Address.ComplementaryLine, company.Address.Street, company.Address.Postbox, company.Address.ZipCode + " " + company.Address.City }.Where (l => !string.IsNullOrWhiteSpace (l))));
			Line (text, Texts.SummaryInsuranceName, result.Insurance.InsuranceCompanyName);
			Line (text, Texts.SummaryInsuranceContractId, result.Insurance.ContractIdentity);
			Line (text, Texts.SummaryInsurancePayrollUnit, result.Insurance.PayrollUnit);
			// Date writes dd.MM.yyyy with invariant culture, whatever the UI culture.
			Line (text, Texts.SummaryChangesConsideredUpTo, Date (result.ChangesConsideredUpTo));
			Line (text, Texts.SummaryValidAsOf, Date (result.ValidAsOf));

			text.AppendLine ().AppendLine (Texts.SummaryLppCodes);
			foreach (var definition in result.LppCodeDescriptions)
			{
				Line (text, definition.Code, definition.Description);
			}

			var persons = result.EmployeeTotals;
			text.AppendLine ().AppendLine (Texts.SummaryEmployeeTotals);
			// Each category gives two lines: its total and how many of those have details
			// available.
			Line (text, Texts.SummaryTotalIdentified, persons.Identified.Total);
			Line (text, Texts.SummaryTotalIdentifiedWithDetails, persons.Identified.DetailsAvailable);
			Line (text, Texts.SummaryTotalMissing, persons.Missing.Total);
			Line (text, Texts.SummaryTotalMissingWithDetails, persons.Missing.DetailsAvailable);
			Line (text, Texts.SummaryTotalUnknown, persons.Unknown.Total);
			Line (text, Texts.SummaryTotalUnknownWithDetails, persons.Unknown.DetailsAvailable);

			var contributions = result.ContributionTotals;
			text.AppendLine ().AppendLine (Texts.SummaryLppCodesTotal);
			Line (text, Texts.SummaryTotalSame, contributions.Identical);
			Line (text, Texts.SummaryTotalMapping, contributions.MappedFrom);
			Line (text, Texts.SummaryTotalManualMutationRequired, contributions.ManualMutationRequiredFrom);
			Line (text, Texts.SummaryTotalMutationPossible, contributions.AutomaticMutationPossibleFrom);
			Line (text, Texts.SummaryTotalMutationProcessed, contributions.AutomaticMutationProcessedFrom);
			Line (text, Texts.SummaryTotalLppCodeMissing, contributions.Missing);
			// The unknown-contributions line uses the same label as the unknown-employees total
			// above.
			Line (text, Texts.SummaryTotalUnknown, contributions.Unknown);

			// Each person is looked up in both lists separately, so a person may have a request
			// entry but no software entry, or the reverse.
			foreach (var person in result.LppPersons)
			{
				WriteEmployee (text, person, Find (institutionEmployees, person), Find (softwareEmployees, person));
			}

			File.WriteAllText (file.FullName, text.ToString (), Encoding.UTF8);
		}

		private static void WriteEmployee(StringBuilder text, LppEmployee person, Employee request, Employee software)
		{
			text.AppendLine ().AppendLine (Texts.SummaryEmployeeContent);
			// A person with no matching software employee shows the missing text instead of an id.
			// The id is written with invariant culture, so it has no digit grouping.
			Line (text, Texts.SummaryEmployeeSoftware, software == null ? Texts.SummaryMissing : Convert.ToString (software.Id, CultureInfo.InvariantCulture));
			Line (text, Texts.SummaryEmployeeStatus, Category (person.Category));
			Line (text, Texts.SummaryEmployeeLastName, person.LastName);
			Line (text, Texts.SummaryEmployeeFirstName, person.FirstName);
			Line (text, Texts.SummaryEmployeeAsNumber, person.SocialInsuranceId);
			Line (text, Texts.SummaryEmployeeAvsNumber, person.AvsInsuranceId);
			Line (text, Texts.SummaryEmployeeBirthday, Date (person.BirthDay));
			Line (text, Texts.SummaryEmployeeSex, person.Sex == Sex.F ? Texts.SummaryFemale : Texts.SummaryMale);
			Line (text, Texts.SummaryEmployeeCivilStatus, CivilStatusText (person.CivilStatus));
			// Entry and exit dates come only from the software list, so both lines are left out
			// when no software employee matches.
			if (software != null)
			{
				Line (text, Texts.SummaryEmployeEntry, string.Join (", ", software.EntryDates.Select (Date)));
				Line (text, Texts.SummaryEmployeeExit, string.Join (", ", software.ExitDates.Select (Date)));
			}
			// A missing match shows the empty-code text, while a match that has no codes gives an
			// empty field.
			Line (text, Texts.SummaryEmployeeRequest, request == null ? Texts.SummaryEmptyLppCode : string.Join (", ", request.LppCodes));
			Line (text, Texts.SummmaryEmployeeLppCodes, software == null ? Texts.SummaryEmptyLppCode : string.Join (", ", software.LppCodes));

			text.AppendLine (Texts.SummaryEmployeeLppContributions);
			foreach (var contribution in person.LppContributions)
			{
				// A contribution without an LPP code is labelled with the empty-code text and gets
				// no mutation line below.
				var code = contribution.LppCode == null ? Texts.SummaryEmptyLppCode : contribution.LppCode.Code;
				// A valid contribution's line holds the three amounts and the optional validity
				// date. A missing amount or date becomes an empty field, so the columns stay in
				// place.
				var valid = contribution as LppValidContribution;
				if (valid != null)
				{
					Line (text, Texts.SummaryLppCode, code,
						Texts.SummaryEmployeeEmployeeContribution, Amount (valid.EmployeeContribution),
						Texts.SummaryEmployeeEmployerContribution, Amount (valid.EmployerContribution),
						Texts.SummaryEmployeeThirdPartyContribution, Amount (valid.ThirdPartyContribution),
						Texts.SummaryEmployeeValidAsOf, valid.ValidAsOf.HasValue ? Date (valid.ValidAsOf.Value) : "");
				}
				else
				{
					// Any contribution that is not an LppValidContribution is taken as an
					// LppInvalidContribution; any other subtype makes this cast throw
					// InvalidCastException.
					Line (text, Texts.SummaryLppCode, code, Texts.SummaryEmployeeRemarks, Invalidity (((LppInvalidContribution) contribution).Kind));
				}
				// The mutation line follows its contribution line, labelled with the mutation kind
				// and holding the code of that mutation.
				if (contribution.LppCode != null && contribution.LppCode.Mutation != null)
				{
					Line (text, Mutation (contribution.LppCode.Mutation.Kind), contribution.LppCode.Mutation.Code);
				}
			}

			text.AppendLine (Texts.SummaryNotifications);
			// All information notifications are written before the warnings, each as a kind label,
			// a code and a description.
			foreach (var notification in person.Notifications.Info)
			{
				Line (text, Texts.SummaryNotificationInformation, notification.DescriptionCode, notification.Description);
			}
			foreach (var notification in person.Notifications.Warning)
			{
				Line (text, Texts.SummaryNotificationWarning, notification.DescriptionCode, notification.Description);
			}
		}

		/// <summary>
		/// A line needs exactly 11 tab-separated fields; a trailing tab adds an empty twelfth
		/// field, and the line is rejected. The id is parsed with invariant culture. The three list
		/// fields go through List, and the two date lists then go through ParseDate.
		/// </summary>
		private static Employee ParseEmployee(string line)
		{
			var fields = line.Split ('\t');
			if (fields.Length != 11)
			{
				throw new InvalidDataException ("Invalid employee line: " + line);
			}
			return new Employee (int.Parse (fields[0], CultureInfo.InvariantCulture), fields[1], fields[2], fields[3], fields[4],
				fields[5].ToSex (), ParseDate (fields[6]), fields[7].ToCivilStatus (),
				List (fields[8]), List (fields[9]).Select (ParseDate), List (fields[10]).Select (ParseDate));
		}

		/// <summary>
		/// Splits on commas, drops empty pieces and trims the rest: "A1,B2" gives A1 and B2, and an
		/// empty field gives an empty list.
		/// </summary>
		private static IEnumerable<string> List(string field)
		{
			return field.Split (new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select (s => s.Trim ()).ToList ();
		}

		/// <summary>
		/// After trimming, the text must match yyyy-MM-dd exactly; any other form throws
		/// FormatException.
		/// </summary>
		private static DateTime ParseDate(string text)
		{
			return DateTime.ParseExact (text.Trim (), "yyyy-MM-dd", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The social insurance number is tried first; the AHV-AVS search runs only when no
		/// employee has the same non-null social insurance number. An employee whose number is null
		/// never matches, and null is returned when neither search finds anyone.
		/// </summary>
		private static Employee Find(IEnumerable<Employee> employees, LppEmployee person)
		{
			return employees.FirstOrDefault (e => e.SocialInsuranceId != null && e.SocialInsuranceId == person.SocialInsuranceId)
				?? employees.FirstOrDefault (e => e.AvsInsuranceId != null && e.AvsInsuranceId == person.AvsInsuranceId);
		}

		/// <summary>
		/// Every category other than Identified and Missing is written as unknown.
		/// </summary>
		private static string Category(LppEmployeeCategory category)
		{
			switch (category)
			{
				case LppEmployeeCategory.Identified:
					return Texts.SummaryIdentified;
				case LppEmployeeCategory.Missing:
					return Texts.SummaryMissing;
				default:
					return Texts.SummaryUnknown;
			}
		}

		/// <summary>
		/// Every kind other than the two code-related kinds is written as no contribution
		/// available.
		/// </summary>
		private static string Invalidity(LppInvalidContributionKind kind)
		{
			switch (kind)
			{
				case LppInvalidContributionKind.LppCodeMissing:
					return Texts.SummaryLppCodeMissing;
				case LppInvalidContributionKind.LppCodeUnknown:
					return Texts.SummaryLppCodeUnknown;
				default:
					return Texts.SummaryNoContributionAvailable;
			}
		}

		/// <summary>
		/// Every kind other than the first three falls to the processed-mutation text.
		/// </summary>
		private static string Mutation(LppMutationKind kind)
		{
			switch (kind)
			{
				case LppMutationKind.MappingFrom:
					return Texts.SummaryMappingFrom;
				case LppMutationKind.ManualMutationRequiredFrom:
					return Texts.SummaryManualMutationRequiredFrom;
				case LppMutationKind.AutomaticMutationPossibleFrom:
					return Texts.SummaryAutomaticMutationPossibleFrom;
				default:
					return Texts.SummaryAutomaticMutationProcessedFrom;
			}
		}

		/// <summary>
		/// Statuses not listed here fall back to the unknown text.
		/// </summary>
		private static string CivilStatusText(CivilStatus status)
		{
			switch (status)
			{
				case CivilStatus.Single: return Texts.SummarySingle;
				case CivilStatus.Married: return Texts.SummaryMarried;
				case CivilStatus.Widowed: return Texts.SummaryWidowed;
				case CivilStatus.Divorced: return Texts.SummaryDivorced;
				case CivilStatus.Separated: return Texts.SummarySeparated;
				case CivilStatus.RegisteredPartnership: return Texts.SummaryRegisteredPartnership;
				case CivilStatus.PartnershipDissolvedByLaw: return Texts.SummaryPartnershipDissolvedByLaw;
				case CivilStatus.PartnershipDissolvedByDeath: return Texts.SummaryPartnershipDissolvedByDeath;
				case CivilStatus.PartnershipDissolvedByDeclarationOfLost: return Texts.SummaryParthershipDissolvedByDeclarationOfLost;
				default: return Texts.SummaryUnknown;
			}
		}

		private static string Date(DateTime date)
		{
			return date.ToString ("dd.MM.yyyy", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Always writes two decimals with a dot: 1234.5 gives "1234.50" and 7 gives "7.00". Null
		/// gives an empty field.
		/// </summary>
		private static string Amount(decimal? amount)
		{
			return amount.HasValue ? amount.Value.ToString ("0.00", CultureInfo.InvariantCulture) : "";
		}

		/// <summary>
		/// Each argument becomes one tab-separated column. Convert.ToString with invariant culture
		/// turns null into an empty string and writes numbers without culture-specific separators.
		/// </summary>
		private static void Line(StringBuilder text, params object[] fields)
		{
			text.AppendLine (string.Join ("\t", fields.Select (f => Convert.ToString (f, CultureInfo.InvariantCulture))));
		}
	}
}
