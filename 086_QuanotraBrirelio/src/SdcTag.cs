/*
 * Maps each salary-declaration container element to its tag text, while the enum itself holds one
 * schema string per version. A member tag with no prefix gives a single name. A version range
 * before the colon, as in "4..:" or "..4:", lets one member carry different names, or none, across
 * the BrirelioVersion values.
 */
using Quanotra.ComponentModel;

namespace Quanotra.Brirelio
{
    /// <summary>
    /// By the range rule noted on Institution, "..3" ends before 3 and so covers only V2, which
    /// gets the text (-); V3 and V4 each name their own schema string.
    /// </summary>
    [RTag ("..3:(-)")]
    [RTag ("3:http:://www.brirelio.ch/schema/sd/20090803/SalaryDeclarationContainer")]
    [RTag ("4:http:://www.brirelio.ch/schema/sd/20130514/SalaryDeclarationContainer")]
    public enum SdcTag
    {
        /// <summary>
        /// No member sets an explicit value, so each integer follows declaration order, and
        /// inserting a member renumbers every member after it.
        /// </summary>
        [RTag ("AddresseeContext")]
        AddresseeContext,

        [RTag ("Addressees")]
        Addressees,

        [RTag ("AHV-AVS")]
        AhvAvs,

        /// <summary>
        /// Declares a name only from V4 on, like every Identification member here except
        /// BvgLppIdentification, which carries no range.
        /// </summary>
        [RTag ("4..:AHV-AVS-Identification")]
        AhvAvsIdentification,

        [RTag ("4..:AHV-AVS-QuittanceWithoutCompletion")]
        AhvAvsQuittanceWithoutCompletion,

        [RTag ("BVG-LPP")]
        BvgLpp,

        [RTag ("BVG-LPP-Identification")]
        BvgLppIdentification,

        [RTag ("Certificate")]
        Certificate,

        [RTag ("ChangesConsideredUpTo")]
        ChangesConsideredUpTo,

        [RTag ("Code")]
        Code,

        [RTag ("CodeDescriptions")]
        CodeDescriptions,

        [RTag ("CompanyName")]
        CompanyName,

        [RTag ("Completion")]
        Completion,

        /// <summary>
        /// Named only from V4 on; V2 and V3 declare no name for it.
        /// </summary>
        [RTag ("4..:CompletionAndResult")]
        CompletionAndResult,

        [RTag ("CompletionReleaseIsMissing")]
        CompletionReleaseIsMissing,

        /// <summary>
        /// The range ends before V4, so only V2 and V3 name this member.
        /// </summary>
        [RTag ("..4:CompletionUnwanted")]
        CompletionUnwanted,

        [RTag ("Credentials")]
        Credentials,

        [RTag ("DeclarationID")]
        DeclarationId,

        [RTag ("Delayed")]
        Delayed,

        [RTag ("Description")]
        Description,

        [RTag ("DescriptionCode")]
        DescriptionCode,

        [RTag ("DetailInformation")]
        DetailInformation,

        [RTag ("Domain")]
        Domain,

        [RTag ("ELM-SalaryStandardVersion")]
        ElmSalaryStandardVersion,

        [RTag ("EmailAddress")]
        EmailAddress,

        [RTag ("EndUserInformation")]
        EndUserInformation,

        [RTag ("EndUserNotification")]
        EndUserNotification,

        [RTag ("Error")]
        Error,

        [RTag ("ExpiryDate")]
        ExpiryDate,

        [RTag ("ExpectedAvailability")]
        ExpectedAvailability,

        [RTag ("FAK-CAF")]
        FakCaf,

        [RTag ("4..:FAK-CAF-Identification")]
        FakCafIdentification,

        [RTag ("FaultContext")]
        FaultContext,

        [RTag ("FaultInformation")]
        FaultInformation,

        [RTag ("FaultState")]
        FaultState,

        [RTag ("Ignored")]
        Ignored,

        [RTag ("Info")]
        Info,

        [RTag ("Information")]
        Information,

        /// <summary>
        /// "..4" ends before version 4, so version 4 takes the name whose range starts at 4.
        /// </summary>
        [RTag ("..4:Insurance")]
        [RTag ("4..:Institution")]
        Institution,

        [RTag ("InstitutionName")]
        InstitutionName,

        [RTag ("Job")]
        Job,

        [RTag ("JobFinished")]
        JobFinished,

        [RTag ("JobKey")]
        JobKey,

        [RTag ("JobState")]
        JobState,

        [RTag ("Key")]
        Key,

        [RTag ("KTG-AMC")]
        KtgAmc,

        [RTag ("4..:KTG-AMC-Identification")]
        KtgAmcIdentification,

        [RTag ("LanguageCode")]
        LanguageCode,

        [RTag ("MonitoringID")]
        MonitoringId,

        [RTag ("Name")]
        Name,

        [RTag ("Notification")]
        Notification,

        /// <summary>
        /// Another name declared only from V4 on.
        /// </summary>
        [RTag ("4..:NotSupported")]
        NotSupported,

        /// <summary>
        /// PartialDeclaration and its Response member below stop at V3, with no V4 name.
        /// </summary>
        [RTag ("..4:PartialDeclaration")]
        PartialDeclaration,

        [RTag ("..4:PartialDeclarationResponse")]
        PartialDeclarationResponse,

        [RTag ("Password")]
        Password,

        [RTag ("PhoneNumber")]
        PhoneNumber,

        [RTag ("PlausibilityState")]
        PlausibilityState,

        [RTag ("Plausible")]
        Plausible,

        [RTag ("Processing")]
        Processing,

        [RTag ("Producer")]
        Producer,

        /// <summary>
        /// Only V2 and V3 name this; no tag covers V4.
        /// </summary>
        [RTag ("..4:PredecessorRequestID")]
        PredecessorRequestId,

        /// <summary>
        /// V2 and V3 name this PredecessorResponseIDWithAcceptedState and V4 names it
        /// PredecessorDeclarationIDWithAcceptedState. The pair is listed in the opposite order to
        /// Institution's, and the two ranges do not overlap.
        /// </summary>
        [RTag ("4..:PredecessorDeclarationIDWithAcceptedState")]
        [RTag ("..4:PredecessorResponseIDWithAcceptedState")]
        PredecessorIdWithAcceptedState,

        [RTag ("ProcessByDistributor")]
        ProcessByDistributor,

        [RTag ("QualityLevel")]
        QualityLevel,

        [RTag ("RequestContext")]
        RequestContext,

        [RTag ("RequestID")]
        RequestId,

        [RTag ("ResponseContext")]
        ResponseContext,

        [RTag ("ResponseID")]
        ResponseId,

        [RTag ("ResponseState")]
        ResponseState,

        /// <summary>
        /// Named only from V4 on, alongside CompletionAndResult.
        /// </summary>
        [RTag ("4..:Result")]
        Result,

        [RTag ("SalaryDeclaration")]
        SalaryDeclaration,

        [RTag ("SalaryResult")]
        SalaryResult,

        [RTag ("Staff")]
        Staff,

        [RTag ("Substitution")]
        Substitution,

        [RTag ("Success")]
        Success,

        [RTag ("Summary")]
        Summary,

        /// <summary>
        /// As with Institution, V2 and V3 use SwissFederalStatisticalOffice and V4 uses Statistic.
        /// </summary>
        [RTag ("..4:SwissFederalStatisticalOffice")]
        [RTag ("4..:Statistic")]
        Statistic,

        [RTag ("4..:StatisticIdentification")]
        StatisticIdentification,

        /// <summary>
        /// V2 and V3 name this CantonalTaxAdministration; V4 shortens it to Tax and adds the
        /// TaxIdentification member below.
        /// </summary>
        [RTag ("..4:CantonalTaxAdministration")]
        [RTag ("4..:Tax")]
        Tax,

        [RTag ("4..:TaxIdentification")]
        TaxIdentification,

        /// <summary>
        /// TaxAtSource and its Identification and QuittanceWithoutCompletion members exist by name
        /// only from V4 on.
        /// </summary>
        [RTag ("4..:TaxAtSource")]
        TaxAtSource,

        [RTag ("4..:TaxAtSourceIdentification")]
        TaxAtSourceIdentification,

        [RTag ("4..:TaxAtSourceQuittanceWithoutCompletion")]
        TaxAtSourceQuittanceWithoutCompletion,

        [RTag ("TestCase")]
        TestCase,

        [RTag ("TransmissionDate")]
        TransmissionDate,

        [RTag ("Url")]
        Url,

        [RTag ("UserAgent")]
        UserAgent,

        [RTag ("UVG-LAA")]
        UvgLaa,

        /// <summary>
        /// V4 adds an Identification member after each of UVG-LAA and UVGZ-LAAC.
        /// </summary>
        [RTag ("4..:UVG-LAA-Identification")]
        UvgLaaIdentification,

        [RTag ("UVGZ-LAAC")]
        UvgzLaac,

        [RTag ("4..:UVGZ-LAAC-Identification")]
        UvgzLaacIdentification,

        [RTag ("ValidityPlausibilityChecking")]
        ValidityPlausibilityChecking,

        [RTag ("Version")]
        Version,

        /// <summary>
        /// The trailing comma after the last member is allowed by C# and changes nothing.
        /// </summary>
        [RTag ("Warning")]
        Warning,
    }
}
