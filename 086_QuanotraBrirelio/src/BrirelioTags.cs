/*
 * Declares two enums that pair C# identifiers with XML names for salary-declaration documents:
 * SdTag for elements and SdAttribute for attributes. Each RTag string holds one name, optionally
 * preceded by a version-range prefix that limits the schema versions the name belongs to. Where
 * one identifier carries two strings with ranges that don't overlap, each version gets its own
 * name for the same identifier. The enums contain no logic, so all of the mapping lives in the
 * attribute strings.
 */
using System;
using System.Linq;


namespace Quanotra.Brirelio
{
    /// <summary>
    /// The type-level strings take a different shape from the member ones: a single number, a
    /// colon, then a namespace string, one for version 4 and one for version 3, which ties each
    /// version number to its own namespace. The third tag uses the '..N:' range prefix with N equal
    /// to 3, so by the range rule its value '(-)' concerns only versions before 3. SdAttribute
    /// carries the same tag but no namespace entries.
    /// </summary>
    [Quanotra.ComponentModel.RTag ("4:http:://www.brirelio.ch/schema/sd/20130514/SalaryDeclaration")]
    [Quanotra.ComponentModel.RTag ("3:http:://www.brirelio.ch/schema/sd/20090803/SalaryDeclaration")]
    [Quanotra.ComponentModel.RTag ("..3:(-)")]
    public enum SdTag
    {
        /// <summary>
        /// An entry with no range prefix applies to every version. A prefix "N..:" limits the name
        /// to version N and later, and "..N:" limits it to the versions before N. Changing a prefix
        /// changes which documents accept or write the element.
        /// </summary>
        [Quanotra.ComponentModel.RTag ("AccountingPeriod")]
        AccountingPeriod,
        /// <summary>
        /// Members have no explicit values, so each takes its declaration position from 0:
        /// AccountingPeriod is 0 and ActivityRate is 1. Inserting a member in the middle renumbers
        /// everything after it, which matters wherever the numeric value, rather than the name, is
        /// stored or compared.
        /// </summary>
        [Quanotra.ComponentModel.RTag ("ActivityRate")]
        ActivityRate,
        [Quanotra.ComponentModel.RTag ("Address")]
        Address,
        [Quanotra.ComponentModel.RTag ("AgriculturalEmployee")]
        AgriculturalEmployee,
        /// <summary>
        /// Many XML names contain hyphens, which C# identifiers cannot, so the identifier is a
        /// PascalCase rendering and the exact spelling exists only in the string: 'AHV-AVS-Number'
        /// becomes AhvAvsNumber. Edit the string to change what appears in XML, and the identifier
        /// to change code references.
        /// </summary>
        [Quanotra.ComponentModel.RTag ("AHV-AVS")]
        AhvAvs,
        [Quanotra.ComponentModel.RTag ("AHV-AVS-Number")]
        AhvAvsNumber,
        [Quanotra.ComponentModel.RTag ("AHV-AVS-Salaries")]
        AhvAvsSalaries,
        [Quanotra.ComponentModel.RTag ("AHV-AVS-Totals")]
        AhvAvsTotals,
        [Quanotra.ComponentModel.RTag ("AHV-AVS-Salary")]
        AhvAvsSalary,
        [Quanotra.ComponentModel.RTag ("AK-CC-BranchNumber")]
        AkCcBranchNumber,
        [Quanotra.ComponentModel.RTag ("AK-CC-CustomerNumber")]
        AkCcCustomerNumber,
        [Quanotra.ComponentModel.RTag ("AK-CC-SubNumber")]
        AkCcSubNumber,
        /// <summary>
        /// '..4:' places Apprentice in version 3 documents and ends it before version 4. Unlike
        /// Comment, it has no '4..:' counterpart, so the enum gives it no version-4 name at all.
        /// </summary>
        [Quanotra.ComponentModel.RTag ("..4:Apprentice")]
        Apprentice,
        /// <summary>
        /// This is the reverse case: '4..:' makes AscertainedTaxableEarning a version-4 name, with
        /// nothing declared for version 3.
        /// </summary>
        [Quanotra.ComponentModel.RTag ("4..:AscertainedTaxableEarning")]
        AscertainedTaxableEarning,
        [Quanotra.ComponentModel.RTag ("AutomaticMutationPossibleFrom")]
        AutomaticMutationPossibleFrom,
        [Quanotra.ComponentModel.RTag ("AutomaticMutationProcessedFrom")]
        AutomaticMutationProcessedFrom,
        [Quanotra.ComponentModel.RTag ("4..:AwaitCorrectionFromCompany")]
        AwaitCorrectionFromCompany,
        [Quanotra.ComponentModel.RTag ("BVG-LPP")]
        BvgLpp,
        [Quanotra.ComponentModel.RTag ("BVG-LPP-AnnualBasis")]
        BvgLppAnnualBasis,
        [Quanotra.ComponentModel.RTag ("BVG-LPP-Code")]
        BvgLppCode,
        /// <summary>
        /// Ranges can differ within one family. BvgLppSalaries and BvgLppSalary have no prefix and
        /// span all versions, while BvgLppPeriodSalary and BvgLppTotals start at version 4. By
        /// contrast, the AHV-AVS, FAK-CAF and KTG-AMC Totals entries are unprefixed.
        /// </summary>
        [Quanotra.ComponentModel.RTag ("4..:BVG-LPP-PeriodSalary")]
        BvgLppPeriodSalary,
        [Quanotra.ComponentModel.RTag ("BVG-LPP-Salaries")]
        BvgLppSalaries,
        [Quanotra.ComponentModel.RTag ("BVG-LPP-Salary")]
        BvgLppSalary,
        [Quanotra.ComponentModel.RTag ("4..:BVG-LPP-Totals")]
        BvgLppTotals,
        [Quanotra.ComponentModel.RTag ("4..:CantonID")]
        CantonId,
        [Quanotra.ComponentModel.RTag ("4..:CategoryOpen")]
        CategoryOpen,
        [Quanotra.ComponentModel.RTag ("4..:CategoryPredefined")]
        CategoryPredefined,
        [Quanotra.ComponentModel.RTag ("City")]
        City,
        [Quanotra.ComponentModel.RTag ("CivilStatus")]
        CivilStatus,
        [Quanotra.ComponentModel.RTag ("CodeDescription")]
        CodeDescription,
        /// <summary>
        /// One identifier, two XML names: "Comments" carries the "..4:" prefix and "Comment"
        /// carries "4..:". "..4" ends before version 4, so a version-4 document uses "Comment" and
        /// older ones "Comments".
        /// </summary>
        [Quanotra.ComponentModel.RTag ("..4:Comments")]
        [Quanotra.ComponentModel.RTag ("4..:Comment")]
        Comment,
        [Quanotra.ComponentModel.RTag ("Company")]
        Company,
        [Quanotra.ComponentModel.RTag ("CompanyDescription")]
        CompanyDescription,
        [Quanotra.ComponentModel.RTag ("4..:CompensationOffice")]
        CompensationOffice,
        [Quanotra.ComponentModel.RTag ("ComplementaryLine")]
        ComplementaryLine,
        [Quanotra.ComponentModel.RTag ("ContractIdentity")]
        ContractIdentity,
        [Quanotra.ComponentModel.RTag ("Contribution")]
        Contribution,
        [Quanotra.ComponentModel.RTag ("Contributions")]
        Contributions,
        [Quanotra.ComponentModel.RTag ("Contributions-BVG-LPP-Code")]
        ContributionsBvgLppCode,
        [Quanotra.ComponentModel.RTag ("4..:ContactPerson")]
        ContactPerson,
        [Quanotra.ComponentModel.RTag ("4..:Correction")]
        Correction,
        [Quanotra.ComponentModel.RTag ("4..:CorrectionMonth")]
        CorrectionMonth,
        [Quanotra.ComponentModel.RTag ("Country")]
        Country,
        [Quanotra.ComponentModel.RTag ("4..:CreationDate")]
        CreationDate,
        [Quanotra.ComponentModel.RTag ("4..:CurrentConfirmed")]
        CurrentConfirmed,
        [Quanotra.ComponentModel.RTag ("4..:CurrentMonth")]
        CurrentMonth,
        [Quanotra.ComponentModel.RTag ("CustomerIdentity")]
        CustomerIdentity,
        [Quanotra.ComponentModel.RTag ("4..:Date")]
        Date,
        [Quanotra.ComponentModel.RTag ("DateOfBirth")]
        DateOfBirth,
        [Quanotra.ComponentModel.RTag ("4..:DeclarationCategory")]
        DeclarationCategory,
        [Quanotra.ComponentModel.RTag ("DegreeOfRelationship")]
        DegreeOfRelationship,
        [Quanotra.ComponentModel.RTag ("Delegate")]
        Delegate,
        [Quanotra.ComponentModel.RTag ("Description")]
        Description,
        [Quanotra.ComponentModel.RTag ("DescriptionCode")]
        DescriptionCode,
        [Quanotra.ComponentModel.RTag ("DetailsAvailable")]
        DetailsAvailable,
        [Quanotra.ComponentModel.RTag ("4..:EmailAddress")]
        EmailAddress,
        [Quanotra.ComponentModel.RTag ("EmployeeContribution")]
        EmployeeContribution,
        [Quanotra.ComponentModel.RTag ("EmployerContribution")]
        EmployerContribution,
        [Quanotra.ComponentModel.RTag ("EmployeeNumber")]
        EmployeeNumber,
        [Quanotra.ComponentModel.RTag ("4..:EndingSalutation")]
        EndingSalutation,
        [Quanotra.ComponentModel.RTag ("4..:Entry")]
        Entry,
        [Quanotra.ComponentModel.RTag ("4..:EntryDate")]
        EntryDate,
        [Quanotra.ComponentModel.RTag ("FAK-CAF")]
        FakCaf,
        [Quanotra.ComponentModel.RTag ("FAK-CAF-BranchNumber")]
        FakCafBranchNumber,
        [Quanotra.ComponentModel.RTag ("FAK-CAF-CustomerNumber")]
        FakCafCustomerNumber,
        [Quanotra.ComponentModel.RTag ("FAK-CAF-SubNumber")]
        FakCafSubNumber,
        [Quanotra.ComponentModel.RTag ("FAK-CAF-Salaries")]
        FakCafSalaries,
        [Quanotra.ComponentModel.RTag ("FAK-CAF-Salary")]
        FakCafSalary,
        [Quanotra.ComponentModel.RTag ("FAK-CAF-Totals")]
        FakCafTotals,
        [Quanotra.ComponentModel.RTag ("Firstname")]
        Firstname,
        /// <summary>
        /// XML names are case-sensitive, so the lowercase strings 'from', 'until' and 'row' must
        /// keep their case even though their identifiers From, Until and Row are capitalised.
        /// </summary>
        [Quanotra.ComponentModel.RTag ("4..:from")]
        From,
        [Quanotra.ComponentModel.RTag ("GeneralSalaryDeclarationDescription")]
        GeneralSalaryDeclarationDescription,
        [Quanotra.ComponentModel.RTag ("GeneralValidAsOf")]
        GeneralValidAsOf,
        [Quanotra.ComponentModel.RTag ("HR-RC-Name")]
        HrRcName,
        [Quanotra.ComponentModel.RTag ("Identical")]
        Identical,
        [Quanotra.ComponentModel.RTag ("Identified")]
        Identified,
        [Quanotra.ComponentModel.RTag ("Info")]
        Info,
        [Quanotra.ComponentModel.RTag ("4..:Institution")]
        Institution,
        /// <summary>
        /// Like Comment, Institutions has two names split at version 4: 'Institutions' from version
        /// 4 on and 'Insurances' before it. Here the '4..:' entry comes first, while in Comment the
        /// '..4:' entry does. Because the two ranges don't overlap, each version still matches
        /// exactly one name whatever the order.
        /// </summary>
        [Quanotra.ComponentModel.RTag ("4..:Institutions")]
        [Quanotra.ComponentModel.RTag ("..4:Insurances")]
        Institutions,
        [Quanotra.ComponentModel.RTag ("InsuranceCompanyName")]
        InsuranceCompanyName,
        [Quanotra.ComponentModel.RTag ("InsuranceID")]
        InsuranceId,
        [Quanotra.ComponentModel.RTag ("Key")]
        Key,
        [Quanotra.ComponentModel.RTag ("KTG-AMC")]
        KtgAmc,
        [Quanotra.ComponentModel.RTag ("KTG-AMC-Salaries")]
        KtgAmcSalaries,
        [Quanotra.ComponentModel.RTag ("KTG-AMC-Salary")]
        KtgAmcSalary,
        [Quanotra.ComponentModel.RTag ("KTG-AMC-Totals")]
        KtgAmcTotals,
        [Quanotra.ComponentModel.RTag ("4..:LanguageCode")]
        LanguageCode,
        [Quanotra.ComponentModel.RTag ("Lastname")]
        Lastname,
        [Quanotra.ComponentModel.RTag ("LeaveEntitlement")]
        LeaveEntitlement,
        [Quanotra.ComponentModel.RTag ("4..:Link")]
        Link,
        [Quanotra.ComponentModel.RTag ("Locality")]
        Locality,
        [Quanotra.ComponentModel.RTag ("ManualMutationRequiredFrom")]
        ManualMutationRequiredFrom,
        [Quanotra.ComponentModel.RTag ("MappedFrom")]
        MappedFrom,
        [Quanotra.ComponentModel.RTag ("Missing")]
        Missing,
        [Quanotra.ComponentModel.RTag ("4..:Mutation")]
        Mutation,
        [Quanotra.ComponentModel.RTag ("4..:Month")]
        Month,
        [Quanotra.ComponentModel.RTag ("4..:MunicipalityID")]
        MunicipalityId,
        [Quanotra.ComponentModel.RTag ("Name")]
        Name,
        [Quanotra.ComponentModel.RTag ("Nationality")]
        Nationality,
        [Quanotra.ComponentModel.RTag ("4..:New")]
        New,
        [Quanotra.ComponentModel.RTag ("NoContributionsAvailable")]
        NoContributionsAvailable,
        [Quanotra.ComponentModel.RTag ("Notification")]
        Notification,
        /// <summary>
        /// Of the eleven NumberOf-...-Tags names, only NumberOf-Person-Tags and
        /// NumberOf-TaxAtSourceSalary-Tags carry '4..:'. The remaining nine span all versions.
        /// </summary>
        [Quanotra.ComponentModel.RTag ("NumberOf-AHV-AVS-Salary-Tags")]
        NumberOfAhvAvsSalaryTags,
        [Quanotra.ComponentModel.RTag ("NumberOf-BVG-LPP-Salary-Tags")]
        NumberOfBvgLppSalaryTags,
        [Quanotra.ComponentModel.RTag ("NumberOf-FAK-CAF-Salary-Tags")]
        NumberOfFakCafSalaryTags,
        [Quanotra.ComponentModel.RTag ("NumberOf-KTG-AMC-Salary-Tags")]
        NumberOfKtgAmcSalaryTags,
        [Quanotra.ComponentModel.RTag ("4..:NumberOf-Person-Tags")]
        NumberOfPersonTags,
        [Quanotra.ComponentModel.RTag ("NumberOf-StatisticSalary-Tags")]
        NumberOfStatisticSalaryTags,
        [Quanotra.ComponentModel.RTag ("NumberOf-TaxAnnuity-Tags")]
        NumberOfTaxAnnuityTags,
        [Quanotra.ComponentModel.RTag ("4..:NumberOf-TaxAtSourceSalary-Tags")]
        NumberOfTaxAtSourceSalaryTags,
        [Quanotra.ComponentModel.RTag ("NumberOf-TaxSalary-Tags")]
        NumberOfTaxSalaryTags,
        [Quanotra.ComponentModel.RTag ("NumberOf-UVG-LAA-Salary-Tags")]
        NumberOfUvgLaaSalaryTags,
        [Quanotra.ComponentModel.RTag ("NumberOf-UVGZ-LAAC-Salary-Tags")]
        NumberOfUvgzLaacSalaryTags,
        [Quanotra.ComponentModel.RTag ("4..:Old")]
        Old,
        [Quanotra.ComponentModel.RTag ("Owner")]
        Owner,
        [Quanotra.ComponentModel.RTag ("Password")]
        Password,
        [Quanotra.ComponentModel.RTag ("Particulars")]
        Particulars,
        [Quanotra.ComponentModel.RTag ("PayrollUnit")]
        PayrollUnit,
        [Quanotra.ComponentModel.RTag ("4..:Period")]
        Period,
        [Quanotra.ComponentModel.RTag ("Person")]
        Person,
        [Quanotra.ComponentModel.RTag ("Persons")]
        Persons,
        [Quanotra.ComponentModel.RTag ("4..:PhoneNumber")]
        PhoneNumber,
        [Quanotra.ComponentModel.RTag ("Postbox")]
        Postbox,
        [Quanotra.ComponentModel.RTag ("4..:ProofOfInsurance")]
        ProofOfInsurance,
        [Quanotra.ComponentModel.RTag ("QualityLevel")]
        QualityLevel,
        [Quanotra.ComponentModel.RTag ("4..:Reason")]
        Reason,
        [Quanotra.ComponentModel.RTag ("ResidenceCanton")]
        ResidenceCanton,
        [Quanotra.ComponentModel.RTag ("ResidenceCategory")]
        ResidenceCategory,
        [Quanotra.ComponentModel.RTag ("4..:Reversal")]
        Reversal,
        [Quanotra.ComponentModel.RTag ("4..:row")]
        Row,
        [Quanotra.ComponentModel.RTag ("SalaryCounters")]
        SalaryCounters,
        [Quanotra.ComponentModel.RTag ("SalaryTotals")]
        SalaryTotals,
        [Quanotra.ComponentModel.RTag ("Sex")]
        Sex,
        [Quanotra.ComponentModel.RTag ("SingleParent")]
        SingleParent,
        [Quanotra.ComponentModel.RTag ("Social-InsuranceIdentification")]
        SocialInsuranceIdentification,
        [Quanotra.ComponentModel.RTag ("Staff")]
        Staff,
        [Quanotra.ComponentModel.RTag ("4..:StartingSalutation")]
        StartingSalutation,
        /// <summary>
        /// Statistic follows the split-name pattern: 'Statistic' from version 4 and
        /// 'SwissFederalStatisticalOffice' before it, so one identifier serves documents of both
        /// versions.
        /// </summary>
        [Quanotra.ComponentModel.RTag ("4..:Statistic")]
        [Quanotra.ComponentModel.RTag ("..4:SwissFederalStatisticalOffice")]
        Statistic,
        [Quanotra.ComponentModel.RTag ("StatisticSalaries")]
        StatisticSalaries,
        [Quanotra.ComponentModel.RTag ("StatisticSalary")]
        StatisticSalary,
        [Quanotra.ComponentModel.RTag ("4..:Status")]
        Status,
        [Quanotra.ComponentModel.RTag ("Street")]
        Street,
        [Quanotra.ComponentModel.RTag ("4..:Subject")]
        Subject,
        /// <summary>
        /// SuvaCustomerNumber and SuvaSubNumber exist only before version 4, and no '4..:' entry
        /// replaces them, so neither identifier has a version-4 name.
        /// </summary>
        [Quanotra.ComponentModel.RTag ("..4:SuvaCustomerNumber")]
        SuvaCustomerNumber,
        [Quanotra.ComponentModel.RTag ("..4:SuvaSubNumber")]
        SuvaSubNumber,
        [Quanotra.ComponentModel.RTag ("SV-AS-AHV-AVS-Number")]
        SvAsAhvAvsNumber,
        [Quanotra.ComponentModel.RTag ("SV-AS-Number")]
        SvAsNumber,
        /// <summary>
        /// This is the same split as Statistic: a version-3 document uses
        /// 'CantonalTaxAdministration' and a version-4 document uses 'Tax'.
        /// </summary>
        [Quanotra.ComponentModel.RTag ("4..:Tax")]
        [Quanotra.ComponentModel.RTag ("..4:CantonalTaxAdministration")]
        Tax,
        [Quanotra.ComponentModel.RTag ("4..:TaxableEarning")]
        TaxableEarning,
        [Quanotra.ComponentModel.RTag ("TaxAnnuity")]
        TaxAnnuity,
        /// <summary>
        /// Every TaxAtSource entry from here through TaxAtSourceTotals starts at version 4, as does
        /// TaxableEarning above. TaxSalaries and TaxSalary below carry no prefix and apply to all
        /// versions.
        /// </summary>
        [Quanotra.ComponentModel.RTag ("4..:TaxAtSource")]
        TaxAtSource,
        [Quanotra.ComponentModel.RTag ("4..:TaxAtSourceCanton")]
        TaxAtSourceCanton,
        [Quanotra.ComponentModel.RTag ("4..:TaxAtSourceCategory")]
        TaxAtSourceCategory,
        [Quanotra.ComponentModel.RTag ("4..:TaxAtSourceCode")]
        TaxAtSourceCode,
        [Quanotra.ComponentModel.RTag ("4..:TaxAtSourceMunicipalityID")]
        TaxAtSourceMunicipalityId,
        [Quanotra.ComponentModel.RTag ("4..:TaxAtSourceSalaries")]
        TaxAtSourceSalaries,
        [Quanotra.ComponentModel.RTag ("4..:TaxAtSourceSalary")]
        TaxAtSourceSalary,
        [Quanotra.ComponentModel.RTag ("4..:TaxAtSourceTotals")]
        TaxAtSourceTotals,
        [Quanotra.ComponentModel.RTag ("TaxSalaries")]
        TaxSalaries,
        [Quanotra.ComponentModel.RTag ("TaxSalary")]
        TaxSalary,
        [Quanotra.ComponentModel.RTag ("4..:Text")]
        Text,
        [Quanotra.ComponentModel.RTag ("ThirdPartyContribution")]
        ThirdPartyContribution,
        [Quanotra.ComponentModel.RTag ("Total")]
        Total,
        [Quanotra.ComponentModel.RTag ("4..:Total-AHV-AVS-Incomes")]
        TotalAhvAvsIncomes,
        [Quanotra.ComponentModel.RTag ("4..:Total-AHV-AVS-Open")]
        TotalAhvAvsOpen,
        [Quanotra.ComponentModel.RTag ("4..:Total-ALV-AC-Incomes")]
        TotalAlvAcIncomes,
        [Quanotra.ComponentModel.RTag ("4..:Total-ALV-AC-Open")]
        TotalAlvAcOpen,
        /// <summary>
        /// The identifier TotalAlvsAcsIncomes differs from its string 'Total-ALVZ-ACS-Incomes' by
        /// more than case and hyphens. When searching for this element, use the string rather than
        /// deriving one spelling from the other.
        /// </summary>
        [Quanotra.ComponentModel.RTag ("4..:Total-ALVZ-ACS-Incomes")]
        TotalAlvsAcsIncomes,
        [Quanotra.ComponentModel.RTag ("4..:TotalCommission")]
        TotalCommission,
        [Quanotra.ComponentModel.RTag ("4..:Total-FLG-LFA-Incomes")]
        TotalFlgLfaIncomes,
        [Quanotra.ComponentModel.RTag ("4..:TotalMonth")]
        TotalMonth,
        [Quanotra.ComponentModel.RTag ("4..:TotalTaxableEarning")]
        TotalTaxableEarning,
        [Quanotra.ComponentModel.RTag ("4..:TotalTaxAtSource")]
        TotalTaxAtSource,
        [Quanotra.ComponentModel.RTag ("4..:TotalYear")]
        TotalYear,
        [Quanotra.ComponentModel.RTag ("UID-EHRA")]
        UidEhra,
        [Quanotra.ComponentModel.RTag ("UID-BFS")]
        UidBfs,
        [Quanotra.ComponentModel.RTag ("Unknown")]
        Unknown,
        [Quanotra.ComponentModel.RTag ("4..:until")]
        Until,
        [Quanotra.ComponentModel.RTag ("UVG-LAA")]
        UvgLaa,
        [Quanotra.ComponentModel.RTag ("UVG-LAA-Salaries")]
        UvgLaaSalaries,
        [Quanotra.ComponentModel.RTag ("UVG-LAA-Salary")]
        UvgLaaSalary,
        [Quanotra.ComponentModel.RTag ("UVG-LAA-Suva")]
        UvgLaaSuva,
        [Quanotra.ComponentModel.RTag ("UVG-LAA-Totals")]
        UvgLaaTotals,
        [Quanotra.ComponentModel.RTag ("UVGZ-LAAC")]
        UvgzLaac,
        [Quanotra.ComponentModel.RTag ("UVGZ-LAAC-Salaries")]
        UvgzLaacSalaries,
        [Quanotra.ComponentModel.RTag ("UVGZ-LAAC-Salary")]
        UvgzLaacSalary,
        [Quanotra.ComponentModel.RTag ("UVGZ-LAAC-Totals")]
        UvgzLaacTotals,
        [Quanotra.ComponentModel.RTag ("ValidAsOf")]
        ValidAsOf,
        [Quanotra.ComponentModel.RTag ("Warning")]
        Warning,
        [Quanotra.ComponentModel.RTag ("4..:Withdrawal")]
        Withdrawal,
        [Quanotra.ComponentModel.RTag ("WithdrawalDate")]
        WithdrawalDate,
        [Quanotra.ComponentModel.RTag ("Work")]
        Work,
        [Quanotra.ComponentModel.RTag ("WorkingTime")]
        WorkingTime,
        [Quanotra.ComponentModel.RTag ("Workplace")]
        Workplace,
        /// <summary>
        /// WorkplaceCanton and YearsOfService, together with Apprentice and the two Suva entries,
        /// are the five single-name members whose range ends before version 4.
        /// </summary>
        [Quanotra.ComponentModel.RTag ("..4:WorkplaceCanton")]
        WorkplaceCanton,
        [Quanotra.ComponentModel.RTag ("..4:YearsOfService")]
        YearsOfService,
        /// <summary>
        /// The trailing comma after ZipCode is legal C# and lets members be appended without
        /// editing this line. Appending at the end is the only insertion that leaves every earlier
        /// numeric value unchanged.
        /// </summary>
        [Quanotra.ComponentModel.RTag ("ZIP-Code")]
        ZipCode,
    }

    /// <summary>
    /// Attribute names follow the same scheme as element names, but none carries a range prefix, so
    /// by the range rule each applies to every version. The type-level tag repeats SdTag's
    /// '..3:(-)' entry, and unlike SdTag no namespace entries are given.
    /// </summary>
    [Quanotra.ComponentModel.RTag ("..3:(-)")]
    public enum SdAttribute
    {
        /// <summary>
        /// These two share identifiers with SdTag members but not their strings: the attribute
        /// names start lowercase ('automaticMutationPossibleFrom'), so element and attribute names
        /// stay distinct. Because SdTag and SdAttribute are separate enum types,
        /// SdTag.AutomaticMutationPossibleFrom and SdAttribute.AutomaticMutationPossibleFrom don't
        /// clash.
        /// </summary>
        [Quanotra.ComponentModel.RTag ("automaticMutationPossibleFrom")]
        AutomaticMutationPossibleFrom,
        [Quanotra.ComponentModel.RTag ("automaticMutationProcessedFrom")]
        AutomaticMutationProcessedFrom,
        [Quanotra.ComponentModel.RTag ("canton")]
        Canton,
        [Quanotra.ComponentModel.RTag ("institutionID")]
        InstitutionId,
        [Quanotra.ComponentModel.RTag ("institutionIDRef")]
        InstitutionIdRef,
        /// <summary>
        /// The string here is 'mappingFrom', not a lowercase form of the SdTag element string
        /// 'MappedFrom'. The attribute and element names are therefore different words, not case
        /// variants of each other.
        /// </summary>
        [Quanotra.ComponentModel.RTag ("mappingFrom")]
        MappingFrom,
        [Quanotra.ComponentModel.RTag ("manualMutationRequiredFrom")]
        ManualMutationRequiredFrom,
        /// <summary>
        /// Numbering is implicit here as well: SchemaVersion is 7, the last of eight members, and
        /// adding a member before it would change that value.
        /// </summary>
        [Quanotra.ComponentModel.RTag ("schemaVersion")]
        SchemaVersion,
    }
}
