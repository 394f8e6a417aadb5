/*
 * Reads the payroll software's employee list from a tab-separated UTF-8 file and writes a
 * tab-separated UTF-8 summary of a successful LPP salary result. WriteSummaryFile writes a title,
 * a company and insurance header, the LPP code descriptions, employee and contribution totals,
 * then one block per person in the result. For each person it looks up one employee from the
 * upload request and one from the software list by social insurance id, then by AVS id. Labels
 * come from Texts, dates are written dd.MM.yyyy and amounts with two decimals.
 */
using Quanotra.Brirelio3.Engine.Case;
using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.Engine.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Quanotra.Brirelio3.Engine
{
	/// <summary>
	/// Reads the payroll software's employee list and writes the summary of a two-way case's
	/// last successful result, one tab-separated line per item, in the current UI language.
	/// </summary>
	public static class SummaryFileWriter
	{
		/// <summary>
		/// One employee a line, tab-separated: id, social insurance id, AVS id, last name, first
		/// name, sex (M/F), birthday (yyyy-MM-dd), civil status (as in the declaration), LPP
		/// codes, entry dates and exit dates (each a comma-separated list, possibly empty).
		/// </summary>
		public static IEnumerable<Employee> ParseInputFile(FileInfo file)
		{
			var employees = new List<Employee>();
			// Whitespace-only lines are skipped. Every other line must split on tabs into exactly
			// 11 fields, or the read throws and no list is returned.
			foreach (var line in File.ReadAllLines(file.FullName, Encoding.UTF8).Where(l => l.Trim().Length > 0))
			{
				var fields = line.Split('\t');
				if (fields.Length != 11)
				{
					throw new InvalidDataException("Invalid employee line: " + line);
				}
				// The id uses invariant parsing, so "42" works but "42.0" or an empty field throws
				// FormatException. The list fields go through SplitList, so "2020-01-01,
				// 2021-03-01" gives two entry dates and an empty field gives none.
				employees.Add(new Employee(
					int.Parse(fields[0], CultureInfo.InvariantCulture), fields[1], fields[2], fields[3], fields[4],
					fields[5].ToSex(), ParseDate(fields[6]), fields[7].ToCivilStatus(),
					SplitList(fields[8]), SplitList(fields[9]).Select(ParseDate), SplitList(fields[10]).Select(ParseDate)));
			}
			return employees;
		}

		public static void WriteSummaryFile(FileInfo file, CaseType caseType, Company company, SalaryResultSuccess result, IEnumerable<Employee> uploadRequestEmployees, IEnumerable<Employee> softwareEmployees)
		{
			var text = new StringBuilder();
			// Only TwoWayPivSynchronizationCase gets the synchronization title; every other case
			// type gets the declaration title.
			text.AppendLine(caseType == CaseType.TwoWayPivSynchronizationCase ? Texts.SummaryTitleSynchronization : Texts.SummaryTitleDeclaration);
			Line(text, Texts.SummaryCompanyName, company.Name);
			// Joins the address parts that are not blank. For example, with empty complementary
			// and post box lines, street "Main 1", zip "8000" and city "Zurich", the line reads
			// "Main 1, 8000 Zurich". With both zip and city empty, the " " part is whitespace and
			// is dropped.
			Line(text, Texts.SummaryCompanyAddress, string.Join(", ", new[] { company.Address.ComplementaryLine, company.Address.StreetLine, company.Address.PostBoxLine, company.Address.ZipCode + " " + company.Address.City }.Where(l => !string.IsNullOrWhiteSpace(l))));
			Line(text, Texts.SummaryInsuranceName, result.Insurance.InsuranceCompanyName);
			Line(text, Texts.SummaryInsuranceContractId, result.Insurance.ContractIdentity);
			Line(text, Texts.SummaryInsurancePayrollUnit, result.Insurance.PayrollUnit);
			Line(text, Texts.SummaryChangesConsideredUpTo, Date(result.ChangesConsideredUpTo));
			Line(text, Texts.SummaryValidAsOf, Date(result.ValidAsOf));

			text.AppendLine().AppendLine(Texts.SummaryLppCodes);
			foreach (var definition in result.LppCodeDescriptions)
			{
				Line(text, definition.Code, definition.Description);
			}

			// Each totals line holds a label and a count as two tab-separated columns.
			var totals = result.EmployeeTotals;
			text.AppendLine().AppendLine(Texts.SummaryEmployeeTotals);
			Line(text, Texts.SummaryTotalIdentified, totals.NbIdentified);
			Line(text, Texts.SummaryTotalIdentifiedWithDetails, totals.NbIdentifiedWithDetails);
			Line(text, Texts.SummaryTotalMissing, totals.NbMissing);
			Line(text, Texts.SummaryTotalMissingWithDetails, totals.NbMissingWithDetails);
			Line(text, Texts.SummaryTotalUnknown, totals.NbUnknown);
			Line(text, Texts.SummaryTotalUnknownWithDetails, totals.NbUnknownWithDetails);

			var contributions = result.ContributionTotals;
			text.AppendLine().AppendLine(Texts.SummaryLppCodesTotal);
			Line(text, Texts.SummaryTotalSame, contributions.NbIdentical);
			Line(text, Texts.SummaryTotalMapping, contributions.NbMappedFrom);
			Line(text, Texts.SummaryTotalManualMutationRequired, contributions.NbManualMutationRequired);
			Line(text, Texts.SummaryTotalMutationPossible, contributions.NbAutomaticMutationPossibleFrom);
			Line(text, Texts.SummaryTotalMutationProcessed, contributions.NbAutomaticMutationProcessedFrom);
			Line(text, Texts.SummaryTotalLppCodeMissing, contributions.NbMissing);
			// The unknown count reuses the same label as in the employee totals block.
			Line(text, Texts.SummaryTotalUnknown, contributions.NbUnknown);

			foreach (var person in result.LppPersons)
			{
				// Blocks follow the order of result.LppPersons; either lookup may return null,
				// independently of the other.
				WriteEmployee(text, person, Find(uploadRequestEmployees, person), Find(softwareEmployees, person));
			}

			File.WriteAllText(file.FullName, text.ToString(), Encoding.UTF8);
		}

		private static void WriteEmployee(StringBuilder text, LppEmployee person, Employee request, Employee software)
		{
			text.AppendLine().AppendLine(Texts.SummaryEmployeeContent);
			// Without a matching software employee this column shows the missing text, and the
			// entry and exit lines below are left out entirely.
			Line(text, Texts.SummaryEmployeeSoftware, software == null ? Texts.SummaryMissing : software.Id.ToString());
			Line(text, Texts.SummaryEmployeeStatus, Category(person.Category));
			Line(text, Texts.SummaryEmployeeLastName, person.LastName);
			Line(text, Texts.SummaryEmployeeFirstName, person.FirstName);
			Line(text, Texts.SummaryEmployeeAsNumber, person.SocialInsuranceId);
			Line(text, Texts.SummaryEmployeeAvsNumber, person.AvsInsuranceId);
			Line(text, Texts.SummaryEmployeeBirthday, Date(person.BirthDay));
			Line(text, Texts.SummaryEmployeeSex, person.Sex == Sex.F ? Texts.SummaryFemale : Texts.SummaryMale);
			Line(text, Texts.SummaryEmployeeCivilStatus, CivilStatusText(person.CivilStatus));
			if (software != null)
			{
				Line(text, Texts.SummaryEmployeEntry, string.Join(", ", software.EntryDates.Select(Date)));
				Line(text, Texts.SummaryEmployeeExit, string.Join(", ", software.ExitDates.Select(Date)));
			}
			// The request column shows the empty-code text only when no request employee matched;
			// a matched employee with no codes gives an empty column.
			Line(text, Texts.SummaryEmployeeRequest, request == null ? Texts.SummaryEmptyLppCode : string.Join(", ", request.LppCodes));
			Line(text, Texts.SummmaryEmployeeLppCodes, software == null ? Texts.SummaryEmptyLppCode : string.Join(", ", software.LppCodes));

			text.AppendLine(Texts.SummaryEmployeeLppContributions);
			foreach (var contribution in person.LppContributions)
			{
				var code = contribution.LppCode == null ? Texts.SummaryEmptyLppCode : contribution.LppCode.Code;
				// Any contribution that is not LppValidContribution is cast to
				// LppInvalidContribution, so a contribution of neither type throws
				// InvalidCastException.
				var valid = contribution as LppValidContribution;
				if (valid != null)
				{
					// One line holds label and value pairs; a missing amount or date gives an
					// empty cell, so the column positions stay fixed.
					Line(text, Texts.SummaryLppCode, code, Texts.SummaryEmployeeEmployeeContribution, Amount(valid.EmployeeContribution),
						Texts.SummaryEmployeeEmployerContribution, Amount(valid.EmployerContribution),
						Texts.SummaryEmployeeThirdPartyContribution, Amount(valid.ThirdPartyContribution),
						Texts.SummaryEmployeeValidAsOf, valid.ValidAsOf.HasValue ? Date(valid.ValidAsOf.Value) : "");
				}
				else
				{
					Line(text, Texts.SummaryLppCode, code, Texts.SummaryEmployeeRemarks, Invalidity(((LppInvalidContribution)contribution).Kind));
				}
				// The mutation line follows its contribution line; its label comes from the
				// mutation kind and its value is the mutation's code.
				if (contribution.LppCode != null && contribution.LppCode.Mutation != null)
				{
					Line(text, Mutation(contribution.LppCode.Mutation.Kind), contribution.LppCode.Mutation.Code);
				}
			}

			text.AppendLine(Texts.SummaryNotifications);
			// All informations are written before all warnings; each line holds the type label,
			// the code and the description.
			foreach (var notification in person.Notifications.Informations)
			{
				Line(text, Texts.SummaryNotificationInformation, notification.Code, notification.Description);
			}
			foreach (var notification in person.Notifications.Warnings)
			{
				Line(text, Texts.SummaryNotificationWarning, notification.Code, notification.Description);
			}
		}

		private static Employee Find(IEnumerable<Employee> employees, LppEmployee person)
		{
			// Social insurance id is tried first. A null id never matches, so a person with no
			// such id falls through to the AVS id. The first match wins when ids repeat, and null
			// is returned when neither id matches.
			return employees.FirstOrDefault(e => e.SocialInsuranceId == person.SocialInsuranceId && e.SocialInsuranceId != null)
				?? employees.FirstOrDefault(e => e.AvsInsuranceId == person.AvsInsuranceId && e.AvsInsuranceId != null);
		}

		private static string Category(LppEmployeeCategory category)
		{
			switch (category)
			{
				case LppEmployeeCategory.Identified: return Texts.SummaryIdentified;
				case LppEmployeeCategory.Missing: return Texts.SummaryMissing;
				// Any category other than Identified and Missing gets the unknown text.
				default: return Texts.SummaryUnknown;
			}
		}

		private static string Invalidity(LppInvalidContributionKind kind)
		{
			switch (kind)
			{
				case LppInvalidContributionKind.LppCodeUnknown: return Texts.SummaryLppCodeUnknown;
				case LppInvalidContributionKind.LppCodeMissing: return Texts.SummaryLppCodeMissing;
				// Any kind other than the two code kinds gets the no-contribution text.
				default: return Texts.SummaryNoContributionAvailable;
			}
		}

		private static string Mutation(LppMutationKind kind)
		{
			switch (kind)
			{
				case LppMutationKind.MappingFrom: return Texts.SummaryMappingFrom;
				case LppMutationKind.ManualMutationRequiredFrom: return Texts.SummaryManualMutationRequiredFrom;
				case LppMutationKind.AutomaticMutationPossibleFrom: return Texts.SummaryAutomaticMutationPossibleFrom;
				// The default covers AutomaticMutationProcessedFrom and any other value not listed
				// above.
				default: return Texts.SummaryAutomaticMutationProcessedFrom;
			}
		}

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
				// Any status not listed, including values added to the enum later, gets the
				// unknown text.
				default: return Texts.SummaryUnknown;
			}
		}

		private static void Line(StringBuilder text, params object[] items)
		{
			// Each item becomes one column in the order given, so Line(text, "A", 3) appends "A",
			// a tab and "3".
			text.AppendLine(string.Join("\t", items));
		}

		private static string Date(DateTime date)
		{
			// Invariant culture keeps the dots fixed whatever the UI language; 5 March 2021
			// becomes "05.03.2021".
			return date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
		}

		private static string Amount(decimal? amount)
		{
			// For example, 1234.5 becomes "1234.50" followed by a space and the currency text;
			// null gives an empty cell.
			return amount.HasValue ? amount.Value.ToString("0.00", CultureInfo.InvariantCulture) + " " + Texts.SummaryAmountInChf : "";
		}

		private static DateTime ParseDate(string text)
		{
			// The format is exact, so "2021-3-5" or a date with a time part throws
			// FormatException.
			return DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture);
		}

		private static IEnumerable<string> SplitList(string text)
		{
			// Empty entries are removed before trimming, so "A,,B" gives "A" and "B". A blank-only
			// entry such as the middle of "A, ,B" survives as an empty string.
			return text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim());
		}
	}
}
