/*
 * Writes a salary calculation result to a Windows-1252 text file as a fixed sequence of sections:
 * request id, insurance, global notifications, LPP code descriptions, persons, per-person
 * contributions, per-person notifications and employee totals. The static entry point opens the
 * writer, runs Write once and disposes it, so the stream exists only for that call. Each section
 * is a title row, usually a header row of column names, zero or more data rows and an empty row.
 * Rows end with U+0001, columns are separated by U+0002, and both characters are stripped from
 * every value. The constructor numbers persons before anything is written, and the three
 * person-related sections use those numbers to link their rows back to the persons section.
 */
using Quanotra.Brirelio3.Engine.Data;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;

namespace Quanotra.Brirelio3.Engine
{
    internal sealed class IntegrationFileWriter : IDisposable
    {
        public static void WriteIntegrationFile(FileInfo outputFile, string id, SalaryResultSuccess results)
        {
            // Creates or overwrites outputFile. The using block disposes the stream, which flushes
            // buffered text, even if a section throws partway through; in that case the file holds
            // only the sections written so far.
            using (var writer = new IntegrationFileWriter(outputFile, id, results))
            {
                writer.Write();
            }
        }

        private IntegrationFileWriter(FileInfo outputFile, string id, SalaryResultSuccess results)
        {
            // The false argument truncates an existing file instead of appending to it. Characters
            // outside the Windows-1252 code page cannot be represented exactly in the output.
            this.outputStream = new StreamWriter(outputFile.FullName, false, Encoding.GetEncoding("Windows-1252"));
            this.id = id;
            this.results = results;

            // The id map must exist before Write runs, because every person row, contribution row
            // and person notification row looks its person up in it.
            this.personIds = this.BuildPersonMapping(results);
        }

        public void Dispose()
        {
            if (this.outputStream != null)
            {
                this.outputStream.Dispose();
            }
        }

        /// <summary>
        /// Numbers persons from zero by sorting on last name, then first name, then birthday, and
        /// taking the index that Select supplies after the sort. For example, persons with last
        /// names "B" and "A" get ids 1 and 0. ToDictionary throws if LppPersons holds the same
        /// person twice under the type's equality.
        /// </summary>
        private Dictionary<LppEmployee, int> BuildPersonMapping(Data.SalaryResultSuccess results)
        {
            return results
                .LppPersons
                .OrderBy(p => p.LastName)
                .ThenBy(p => p.FirstName)
                .ThenBy(p => p.BirthDay)
                .Select((e, i) => Tuple.Create(e, i))
                .ToDictionary(
                    t => t.Item1,
                    t => t.Item2
                );
        }

        /// <summary>
        /// The order of these calls is the order of sections in the file. Each method writes a
        /// complete section including its closing empty row, so reordering the calls moves whole
        /// sections without breaking their framing.
        /// </summary>
        private void Write()
        {
            this.WriteId();
            this.WriteInsurance();
            this.WriteGlobalNotifications();
            this.WriteLppCodes();
            this.WritePersonData();
            this.WritePersonLppContributions();
            this.WritePersonNotifications();
            this.WritePersonTotals();
        }

        /// <summary>
        /// The id section has no header row, only the single value passed to the static entry
        /// point.
        /// </summary>
        private void WriteId()
        {
            var id = this.id;
            this.WriteSectionStart("id");
            this.WriteSectionLine(id);
            this.WriteSectionEnd();
        }

        /// <summary>
        /// Exactly one insurance row follows the header.
        /// </summary>
        private void WriteInsurance()
        {
            var insurance = this.results.Insurance;
            this.WriteSectionStart("insurance");
            this.WriteInsuranceHeader();
            this.WriteInsuranceLine(insurance);
            this.WriteSectionEnd();
        }

        private void WriteInsuranceHeader()
        {
            this.WriteSectionLine(
                "insuranceId",
                "insuranceCompanyName",
                "customerIdentity",
                "contractIdentity",
                "payrollUnit"
            );
        }

        private void WriteInsuranceLine(Data.Insurance insurance)
        {
            var id = insurance.InsuranceId;
            var insuranceCompanyName = insurance.InsuranceCompanyName;
            var customerIdentity = insurance.CustomerIdentity;
            var contractIdentity = insurance.ContractIdentity;
            var payrollUnit = insurance.PayrollUnit;
            this.WriteSectionLine(
                id,
                insuranceCompanyName,
                customerIdentity,
                contractIdentity,
                payrollUnit
            );
        }

        /// <summary>
        /// All informations are written before all warnings, and each row is tagged with the list
        /// it came from. WritePersonNotifications repeats this layout with a leading person id.
        /// </summary>
        private void WriteGlobalNotifications()
        {
            var notifications = this.results.Notifications;
            this.WriteSectionStart("notifications");
            this.WriteGlobalNotificationsHeader();
            foreach (var information in notifications.Informations)
            {
                this.WriteGlobalNotificationLine(information, "information");
            }
            foreach (var warning in notifications.Warnings)
            {
                this.WriteGlobalNotificationLine(warning, "warning");
            }
            this.WriteSectionEnd();
        }

        private void WriteGlobalNotificationsHeader()
        {
            this.WriteSectionLine(
                "type",
                "level",
                "code",
                "description"
            );
        }

        /// <summary>
        /// The type column is supplied by the caller rather than read from the notification, so it
        /// reflects only which list the notification was taken from.
        /// </summary>
        private void WriteGlobalNotificationLine(Notification notification, string type)
        {
            var level = this.GetLevelString(notification.Level);
            var code = notification.Code;
            var description = notification.Description;
            this.WriteSectionLine(
                type,
                level,
                code,
                description
            );
        }

        /// <summary>
        /// Writes one row per code description, in the order the result provides them.
        /// </summary>
        private void WriteLppCodes()
        {
            this.WriteSectionStart("lpp codes");
            this.WriteLppCodesHeader();
            foreach (var lppCode in this.results.LppCodeDescriptions)
            {
                this.WriteLppCodeLine(lppCode);
            }
            this.WriteSectionEnd();
        }

        private void WriteLppCodesHeader()
        {
            this.WriteSectionLine(
                "code",
                "description"
            );
        }

        private void WriteLppCodeLine(LppCodeDefinition lppCode)
        {
            var code = lppCode.Code;
            var description = lppCode.Description;
            this.WriteSectionLine(
                code,
                description
            );
        }

        /// <summary>
        /// Rows follow the order of LppPersons, not the sorted order used to number them, so the
        /// ids in this section need not ascend.
        /// </summary>
        private void WritePersonData()
        {
            this.WriteSectionStart("persons");
            this.WritePersonDataHeader();
            foreach (var person in this.results.LppPersons)
            {
                this.WritePersonDataLine(person);
            }
            this.WriteSectionEnd();
        }

        private void WritePersonDataHeader()
        {
            this.WriteSectionLine(
                "id",
                "avsNumber",
                "asNumber",
                "firstName",
                "lastName",
                "sex",
                "civilStatus",
                "birthday",
                "status"
            );
        }

        private void WritePersonDataLine(LppEmployee person)
        {
            // Ids are formatted with the invariant culture. The birthday is written as a two-digit
            // day, a two-digit month and a four-digit year separated by dots.
            var id = this.personIds[person].ToString(System.Globalization.CultureInfo.InvariantCulture);
            var avsNumber = person.AvsInsuranceId;
            var asNumber = person.SocialInsuranceId;
            var firstName = person.FirstName;
            var lastName = person.LastName;
            var sex = person.Sex.ToText();
            var civilStatus = person.CivilStatus.ToText();
            var birthDay = person.BirthDay.ToString("dd.MM.yyyy");
            var status = this.GetLppEmployeeCategoryString(person.Category);
            this.WriteSectionLine(
                id,
                avsNumber,
                asNumber,
                firstName,
                lastName,
                sex,
                civilStatus,
                birthDay,
                status
            );
        }

        /// <summary>
        /// Writes one row per contribution, grouped by person in LppPersons order. A person without
        /// contributions adds no rows.
        /// </summary>
        private void WritePersonLppContributions()
        {
            this.WriteSectionStart("person lpp contributions");
            this.WritePersonLppContributionsHeader();
            foreach (var person in this.results.LppPersons)
            {
                foreach (var contribution in person.LppContributions)
                {
                    this.WritePersonLppContributionLine(person, contribution);
                }
            }
            this.WriteSectionEnd();
        }

        private void WritePersonLppContributionsHeader()
        {
            this.WriteSectionLine(
                "id",
                "code",
                "mutationType",
                "mutatedCode",
                "employeeContribution",
                "employerContribution",
                "thirdPartyContribution",
                "validAsOf",
                "error"
            );
        }

        private void WritePersonLppContributionLine(LppEmployee person, LppContribution contribution)
        {
            var personId = this.personIds[person].ToString(System.Globalization.CultureInfo.InvariantCulture);

            // Every column starts empty and only the applicable ones are filled. A valid
            // contribution therefore leaves error empty, and an invalid one leaves the three
            // amounts and validAsOf empty.
            var code = "";
            var mutationKind = "";
            var mutationCode = "";
            // A missing LppCode or a missing Code leaves the code column empty. The two mutation
            // columns are filled only when a mutation is present.
            if (contribution.LppCode != null)
            {
                if (contribution.LppCode.Code != null)
                {
                    code = contribution.LppCode.Code;
                }

                if (contribution.LppCode.Mutation != null)
                {
                    mutationKind = this.GetMutationKindString(contribution.LppCode.Mutation.Kind);
                    mutationCode = contribution.LppCode.Mutation.Code;
                }
            }

            var employeeContribution = "";
            var employerContribution = "";
            var thirdPartyContribution = "";
            var validAsOf = "";
            var error = "";
            switch (contribution.Type)
            {
                case LppContributionType.Valid:
                    {
                        // The cast relies on Type being Valid only on LppValidContribution
                        // instances; a mismatch throws InvalidCastException.
                        var validContribution = (LppValidContribution)contribution;

                        var employeeContributionValue = validContribution.EmployeeContribution;
                        // Each amount is optional. A missing amount yields an empty column rather
                        // than zero, and present amounts use the invariant culture, so the decimal
                        // separator is a dot.
                        if (employeeContributionValue.HasValue == true)
                        {
                            employeeContribution = employeeContributionValue.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }

                        var employerContributionValue = validContribution.EmployerContribution;
                        if (employerContributionValue.HasValue == true)
                        {
                            employerContribution = employerContributionValue.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }

                        var thirdPartyContributionValue = validContribution.ThirdPartyContribution;
                        if (thirdPartyContributionValue.HasValue == true)
                        {
                            thirdPartyContribution = thirdPartyContributionValue.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }
                        
                        // A contribution without its own date falls back to the result-wide
                        // ValidAsOf.
                        var validAsOfDate = validContribution.ValidAsOf ?? this.results.ValidAsOf;
                        validAsOf = validAsOfDate.ToString("dd.MM.yyyy");

                        break;
                    }
                    
                case LppContributionType.Invalid:
                    {
                        var invalidContribution = (LppInvalidContribution)contribution;

                        error = this.GetInvalidContributionKindString(invalidContribution.Kind);

                        break;
                    }

                // Any contribution type other than Valid or Invalid aborts the whole write,
                // leaving a partial file.
                default:
                    throw new NotImplementedException();
            }

            this.WriteSectionLine(
                personId,
                code,
                mutationKind,
                mutationCode,
                employeeContribution,
                employerContribution,
                thirdPartyContribution,
                validAsOf,
                error
            );
        }

        /// <summary>
        /// For each person, informations come before warnings. Persons without notifications add no
        /// rows.
        /// </summary>
        private void WritePersonNotifications()
        {
            this.WriteSectionStart("person notifications");
            this.WritePersonNotificationsHeader();
            foreach (var person in this.results.LppPersons)
            {
                foreach (var information in person.Notifications.Informations)
                {
                    this.WritePersonNotificationLine(person, information, "information");
                }
                foreach (var warning in person.Notifications.Warnings)
                {
                    this.WritePersonNotificationLine(person, warning, "warning");
                }
            }
            this.WriteSectionEnd();
        }

        private void WritePersonNotificationsHeader()
        {
            this.WriteSectionLine(
                "id",
                "type",
                "level",
                "code",
                "description"
            );
        }

        private void WritePersonNotificationLine(LppEmployee person, Notification notification, string type)
        {
            var id = this.personIds[person].ToString(System.Globalization.CultureInfo.InvariantCulture);
            var level = this.GetLevelString(notification.Level);
            var code = notification.Code;
            var description = notification.Description;
            this.WriteSectionLine(
                id,
                type,
                level,
                code,
                description
            );
        }

        /// <summary>
        /// Writes exactly three rows in fixed order, whatever the counts are, including zero.
        /// </summary>
        private void WritePersonTotals()
        {
            this.WriteSectionStart("person totals");
            this.WritePersonTotalsHeader();
            this.WritePersonTotalLine("Identified", this.results.EmployeeTotals.NbIdentified);
            this.WritePersonTotalLine("Missing", this.results.EmployeeTotals.NbMissing);
            this.WritePersonTotalLine("Unknown", this.results.EmployeeTotals.NbUnknown);
            this.WriteSectionEnd();
        }

        private void WritePersonTotalsHeader()
        {
            this.WriteSectionLine(
                "type",
                "total"
            );
        }

        private void WritePersonTotalLine(string type, int totalValue)
        {
            var total = totalValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
            this.WriteSectionLine(
                type,
                total
            );
        }

        /// <summary>
        /// Maps each level to the exact member name written to the file. An unlisted value throws
        /// NotImplementedException, so a new enum member needs a case here, as in the three
        /// mappings below.
        /// </summary>
        private string GetLevelString(QualityLevel level)
        {
            switch (level)
            {
                case QualityLevel.Acceptance:
                    return "Acceptance";
                
                case QualityLevel.Plausibility:
                    return "Plausibility";
                
                case QualityLevel.Validity:
                    return "Validity";

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Produces the status column of the persons section.
        /// </summary>
        private string GetLppEmployeeCategoryString(LppEmployeeCategory category)
        {
            switch (category)
            {
                case LppEmployeeCategory.Identified:
                    return "Identified";
                
                case LppEmployeeCategory.Missing:
                    return "Missing";
                
                case LppEmployeeCategory.Unknown:
                    return "Unknown";

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Produces the mutationType column. The mutatedCode column is taken directly from the
        /// mutation.
        /// </summary>
        private string GetMutationKindString(LppMutationKind kind)
        {
            switch (kind)
            {
                case LppMutationKind.AutomaticMutationPossibleFrom:
                    return "AutomaticMutationPossibleFrom";

                case LppMutationKind.AutomaticMutationProcessedFrom:
                    return "AutomaticMutationProcessedFrom";

                case LppMutationKind.ManualMutationRequiredFrom:
                    return "ManualMutationRequiredFrom";

                case LppMutationKind.MappingFrom:
                    return "MappingFrom";

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Produces the error column for invalid contributions.
        /// </summary>
        private string GetInvalidContributionKindString(LppInvalidContributionKind kind)
        {
            switch (kind)
            {
                case LppInvalidContributionKind.LppCodeMissing:
                    return "LppCodeMissing";

                case LppInvalidContributionKind.LppCodeUnknown:
                    return "LppCodeUnknown";

                case LppInvalidContributionKind.NoContributionsAvailable:
                    return "NoContributionsAvailable";

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Titles pass through the same stripping as values, followed only by the row separator.
        /// </summary>
        private void WriteSectionStart(string title)
        {
            var preparedTitle = this.PrepareStringForOutput(title);
            this.outputStream.Write(preparedTitle + lineSeparator);
        }

        private void WriteSectionLine(params string[] items)
        {
            // Null items become empty strings and every item is cleaned before joining, so no
            // value can add an extra column or row. The row ends with U+0001, not a newline.
            var preparedItems = items.Select(i => this.PrepareStringForOutput(i)).ToArray();
            var joinedItems = string.Join(new string(columnSeparator, 1), preparedItems);
            this.outputStream.Write(joinedItems + lineSeparator);
        }

        private void WriteSectionEnd()
        {
            // A lone row separator produces an empty row, which marks where the section ends.
            this.outputStream.Write(lineSeparator);
        }

        /// <summary>
        /// Separator characters in source data are removed rather than escaped, so they are
        /// silently dropped from the output.
        /// </summary>
        private string PrepareStringForOutput(string data)
        {
            if (data == null)
            {
                return "";
            }

            return data
                .Replace(new string(lineSeparator, 1), "")
                .Replace(new string(columnSeparator, 1), "");
        }

        /// <summary>
        /// No CR or LF is written anywhere; these two characters alone delimit rows and columns.
        /// </summary>
        private static readonly char lineSeparator = '\u0001';
        private static readonly char columnSeparator = '\u0002';

        private readonly StreamWriter outputStream;
        private readonly string id;
        private readonly SalaryResultSuccess results;
        /// <summary>
        /// Maps each person to the zero-based id assigned in BuildPersonMapping.
        /// </summary>
        private readonly Dictionary<LppEmployee, int> personIds;
    }
}
