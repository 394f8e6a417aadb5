/*
 * Writes a BvgLpp salary result as an integration file: a series of titled sections, each with a
 * header row followed by data rows, using the section primitives of the generic base writer. The
 * constructor gives every person a numeric id from their position after sorting by last name,
 * first name and birthday. That id links the rows of the persons, contributions and person
 * notifications sections. Write emits the base id section first and then the remaining sections in
 * a fixed order. Enum values become fixed text through switch helpers, which throw
 * NotImplementedException for any value they do not list.
 */
using Quanotra.Brirelio.Engine.Data;
using Quanotra.Brirelio.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BvgLpp = Quanotra.Brirelio.Engine.Data.BvgLpp;

namespace Quanotra.Brirelio.Engine
{
    /// <summary>
    /// Fixing T to BvgLppSalaryResultSuccess gives this.results the insurance, code descriptions,
    /// persons and totals that the sections below read.
    /// </summary>
    sealed class BvgLppIntegrationFileWriter : IntegrationFileWriter<BvgLppSalaryResultSuccess>
    {
        #region Constructor

        public BvgLppIntegrationFileWriter(FileInfo outputFile, string id, BvgLppSalaryResultSuccess results)
            : base(outputFile, id, results)
        {
            // The mapping is built once, before any Write call, because every person row looks its
            // id up here; a person that was not in results.LppPersons at construction would make
            // the dictionary indexer throw KeyNotFoundException.
            this.personIds = this.BuildPersonMapping(results);
        }

        #endregion

        #region Public methods

        public override void Write()
        {
            // The base call writes the id section, so the id comes ahead of everything else; the
            // order of the calls below is the order of the sections in the file.
            base.Write();

            this.WriteInsurance();
            this.WriteGlobalNotifications();
            this.WriteLppCodes();
            this.WritePersonData();
            this.WritePersonLppContributions();
            this.WritePersonNotifications();
            this.WritePersonTotals();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Ids are zero-based positions in the sorted order, not in the order of LppPersons, and
        /// string keys are sorted with the default comparer. Example: persons P1 (B, X), P2 (A, Z)
        /// and P3 (A, Y) as (last, first) get P3 = 0, P2 = 1 and P1 = 2. ToDictionary throws
        /// ArgumentException if two persons compare equal under LppEmployee's equality.
        /// </summary>
        private Dictionary<LppEmployee, int> BuildPersonMapping(BvgLppSalaryResultSuccess results)
        {
            return results.LppPersons.OrderBy(p => p.LastName).
                                      ThenBy(p => p.FirstName).
                                      ThenBy(p => p.BirthDay).
                                      Select((e, i) => Tuple.Create(e, i)).
                                      ToDictionary(t => t.Item1, t => t.Item2);
        }

        /// <summary>
        /// Unlike the other sections, this one always has exactly one data row, built from the
        /// single Insurance object.
        /// </summary>
        void WriteInsurance()
        {
            var insurance = this.results.Insurance;

            this.WriteSectionStart("insurance");

            this.WriteInsuranceHeader();
            this.WriteInsuranceLine(insurance);

            this.WriteSectionEnd();
        }

        void WriteInsuranceHeader()
        {
            this.WriteSectionLine("insuranceId",
                                  "insuranceCompanyName",
                                  "customerIdentity",
                                  "contractIdentity",
                                  "payrollUnit");
        }

        /// <summary>
        /// Null properties still produce a column, because the base writer turns null into an empty
        /// string.
        /// </summary>
        void WriteInsuranceLine(BvgLpp insurance)
        {
            string insuranceId = insurance.InsuranceId;
            string insuranceCompanyName = insurance.InsuranceCompanyName;
            string customerIdentity = insurance.CustomerIdentity;
            string contractIdentity = insurance.ContractIdentity;
            string payrollUnit = insurance.PayrollUnit;

            this.WriteSectionLine(insuranceId,
                                  insuranceCompanyName,
                                  customerIdentity,
                                  contractIdentity,
                                  payrollUnit);
        }

        /// <summary>
        /// An empty LppCodeDescriptions collection still writes the title, the header and the
        /// section end.
        /// </summary>
        void WriteLppCodes()
        {
            this.WriteSectionStart("lpp codes");

            this.WriteLppCodesHeader();
            foreach (var lppCode in this.results.LppCodeDescriptions)
            {
                this.WriteLppCodeLine(lppCode);
            }

            this.WriteSectionEnd();
        }

        void WriteLppCodesHeader()
        {
            this.WriteSectionLine("code",
                                  "description");
        }

        void WriteLppCodeLine(LppCodeDefinition lppCode)
        {
            string code = lppCode.Code;
            string description = lppCode.Description;


            this.WriteSectionLine(code,
                                  description);
        }

        /// <summary>
        /// Rows follow the order of LppPersons rather than the sorted order, so the ids in this
        /// section need not be ascending.
        /// </summary>
        void WritePersonData()
        {
            this.WriteSectionStart("persons");

            this.WritePersonDataHeader();
            foreach (var person in this.results.LppPersons)
            {
                this.WritePersonDataLine(person);
            }

            this.WriteSectionEnd();
        }

        void WritePersonDataHeader()
        {
            this.WriteSectionLine("id",
                                  "avsNumber",
                                  "asNumber",
                                  "firstName",
                                  "lastName",
                                  "sex",
                                  "civilStatus",
                                  "birthday",
                                  "status");
        }

        void WritePersonDataLine(LppEmployee person)
        {
            int personId = this.personIds[person];
            string avsInsuranceId = person.AvsInsuranceId;
            string asInsuranceId = person.SocialInsuranceId;
            string firstName = person.FirstName;
            string lastName = person.LastName;
            string sex = person.Sex.ToText();
            string civilStatus = person.CivilStatus.ToText();
            // The dot is a literal in this custom format, so 5 March 1980 is written as
            // 05.03.1980.
            string birthday = person.BirthDay.ToString("dd.MM.yyyy");
            // The category value goes into the column headed "status".
            string category = this.GetLppEmployeeCategoryString(person.Category);

            this.WriteSectionLine(personId.ToString(CultureInfo.InvariantCulture),
                                  avsInsuranceId,
                                  asInsuranceId,
                                  firstName,
                                  lastName,
                                  sex,
                                  civilStatus,
                                  birthday,
                                  category);
        }

        /// <summary>
        /// Each contribution gets one row, grouped by person in LppPersons order; a person with no
        /// contributions adds no rows.
        /// </summary>
        void WritePersonLppContributions()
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

        void WritePersonLppContributionsHeader()
        {
            this.WriteSectionLine("id",
                                  "code",
                                  "mutationType",
                                  "mutatedCode",
                                  "employeeContribution",
                                  "employerContribution",
                                  "thirdPartyContribution",
                                  "validAsOf",
                                  "error");
        }

        /// <summary>
        /// Every column starts empty and is filled only when its source exists. The code and
        /// mutation columns come from LppCode; the amounts and the date are set only for Valid
        /// contributions, and the error only for Invalid ones. Any other type throws
        /// NotImplementedException before the row is written, and earlier rows stay in the stream.
        /// </summary>
        void WritePersonLppContributionLine(LppEmployee person, LppContribution contribution)
        {
            int personId = this.personIds[person];

            var idString = personId.ToString(CultureInfo.InvariantCulture);

            var codeString = "";
            var mutationTypeString = "";
            var mutatedCodeString = "";

            // A missing LppCode leaves the code, mutation type and mutated code columns empty; a
            // null Mutation.Code also ends up empty through the base writer.
            if (contribution.LppCode != null)
            {
                if (contribution.LppCode.Code != null)
                {
                    codeString = contribution.LppCode.Code;
                }
                if (contribution.LppCode.Mutation != null)
                {
                    mutationTypeString = this.GetMutationKindString(contribution.LppCode.Mutation.Kind);
                    mutatedCodeString = contribution.LppCode.Mutation.Code;
                }
            }

            var employeeContributionString = "";
            var employerContributionString = "";
            var thirdPartyContributionString = "";
            var validAsOfString = "";
            var errorString = "";

            switch (contribution.Type)
            {
                case LppContributionType.Valid:
                    var validContribution = (LppValidContribution)contribution;
                    var employeeContribution = validContribution.EmployeeContribution;
                    var employerContribution = validContribution.EmployerContribution;
                    var thirdPartyContribution = validContribution.ThirdPartyContribution;

                    // Each amount is optional, and a missing one leaves its column empty. The
                    // invariant culture writes 1234.5 as 1234.5, with a dot and no grouping,
                    // whatever the machine culture.
                    if (employeeContribution != null) employeeContributionString = employeeContribution.Value.ToString(CultureInfo.InvariantCulture);
                    if (employerContribution != null) employerContributionString = employerContribution.Value.ToString(CultureInfo.InvariantCulture);
                    if (thirdPartyContribution != null) thirdPartyContributionString = thirdPartyContribution.Value.ToString(CultureInfo.InvariantCulture);

                    // A contribution without its own date falls back to the result-wide ValidAsOf,
                    // so every valid row carries a date.
                    var validAsOf = validContribution.ValidAsOf ?? this.results.ValidAsOf;
                    validAsOfString = validAsOf.ToString("dd.MM.yyyy");
                    break;
                case LppContributionType.Invalid:
                    var invalidContribution = (LppInvalidContribution)contribution;
                    errorString = this.GetInvalidContributionKindString(invalidContribution.Kind);
                    break;
                default:
                    throw new NotImplementedException();
            }

            this.WriteSectionLine(idString,
                                  codeString,
                                  mutationTypeString,
                                  mutatedCodeString,
                                  employeeContributionString,
                                  employerContributionString,
                                  thirdPartyContributionString,
                                  validAsOfString,
                                  errorString);
        }

        /// <summary>
        /// For each person, info notifications come before warnings; the type column distinguishes
        /// them as "information" or "warning".
        /// </summary>
        void WritePersonNotifications()
        {
            this.WriteSectionStart("person notifications");

            this.WritePersonNotificationsHeader();
            foreach (var person in this.results.LppPersons)
            {
                foreach (var notification in person.Notifications.Info)
                {
                    this.WritePersonNotificationLine(person, notification, "information");
                }
                foreach (var notification in person.Notifications.Warning)
                {
                    this.WritePersonNotificationLine(person, notification, "warning");
                }
            }

            this.WriteSectionEnd();
        }

        void WritePersonNotificationsHeader()
        {
            this.WriteSectionLine("id",
                                  "type",
                                  "level",
                                  "code",
                                  "description");
        }

        void WritePersonNotificationLine(LppEmployee person, INotification notification, string type)
        {
            int personId = this.personIds[person];
            var levelString = this.GetLevelString(notification.QualityLevel);

            // The person id is the first column, so these rows match the global notification
            // layout with one extra leading column.
            this.WriteSectionLine(personId.ToString(CultureInfo.InvariantCulture),
                                  type,
                                  levelString,
                                  notification.DescriptionCode.ToString(),
                                  notification.Description);
        }

        /// <summary>
        /// Exactly three rows, always in the order Identified, Missing, Unknown. The values come
        /// from EmployeeTotals and are not counted from LppPersons.
        /// </summary>
        void WritePersonTotals()
        {
            this.WriteSectionStart("person totals");

            this.WritePersonTotalsHeader();
            this.WritePersonTotalLine("Identified", this.results.EmployeeTotals.Identified.Total);
            this.WritePersonTotalLine("Missing", this.results.EmployeeTotals.Missing.Total);
            this.WritePersonTotalLine("Unknown", this.results.EmployeeTotals.Unknown.Total);

            this.WriteSectionEnd();
        }

        void WritePersonTotalsHeader()
        {
            this.WriteSectionLine("type",
                                  "total");
        }

        void WritePersonTotalLine(string type, int totalValue)
        {
            string totalValueString = totalValue.ToString(CultureInfo.InvariantCulture);

            this.WriteSectionLine(type, totalValueString);
        }

        /// <summary>
        /// The output text equals each enum member name; any member not listed throws
        /// NotImplementedException and aborts the rest of Write.
        /// </summary>
        string GetLppEmployeeCategoryString(LppEmployeeCategory category)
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
        /// Same scheme as the category mapping: the member name is written as text, and unlisted
        /// kinds throw.
        /// </summary>
        string GetMutationKindString(LppMutationKind kind)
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
        /// Supplies the error column for Invalid contributions only; unlisted kinds throw.
        /// </summary>
        string GetInvalidContributionKindString(LppInvalidContributionKind kind)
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

        #endregion

        #region Private fields

        /// <summary>
        /// Filled once in the constructor and never changed; it is read by every person-keyed row
        /// writer.
        /// </summary>
        private readonly Dictionary<LppEmployee, int> personIds;

        #endregion
    }
}
