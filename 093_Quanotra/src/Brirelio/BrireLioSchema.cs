/*
 * Maps the XML element names of two schemas, a salary declaration container and its service types,
 * onto enum members with fixed values, keyed by schema version. Each enum carries one namespace
 * tag per major version, prefixed with that version's number. A member tag without a prefix names
 * the element in every version. A 4..: prefix marks a name used from version 4 on, and a ..4:
 * prefix marks one used before it. A member carrying both kinds of tag changes its element name at
 * version 4 but keeps its value, so one member stands for the element across versions.
 */
namespace Quanotra.Brirelio
{
    using Quanotra.ComponentModel;

    /// <summary>
    /// Versions 3 and 4 each have their own namespace here, while the member tags below hold only
    /// local element names.
    /// </summary>
    [RTag("3:http:://www.brirelio.ch/schema/sd/20090803/SalaryDeclarationContainer")]
    [RTag("4:http:://www.brirelio.ch/schema/sd/20130514/SalaryDeclarationContainer")]
    public enum SdcTag
    {
        [RTag("AddresseeContext")]
        AddresseeContext = 0,

        [RTag("Addressees")]
        Addressees = 1,

        [RTag("AHV-AVS")]
        AhvAvs = 2,

        /// <summary>
        /// A member with only a 4..: tag has an element name from version 4 on and none before it;
        /// the other identification members below follow the same rule.
        /// </summary>
        [RTag("4..:AHV-AVS-Identification")]
        AhvAvsIdentification = 3,

        [RTag("4..:AHV-AVS-QuittanceWithoutCompletion")]
        AhvAvsQuittanceWithoutCompletion = 4,

        [RTag("BVG-LPP")]
        BvgLpp = 5,

        [RTag("BVG-LPP-Identification")]
        BvgLppIdentification = 6,

        [RTag("Certificate")]
        Certificate = 7,

        [RTag("ChangesConsideredUpTo")]
        ChangesConsideredUpTo = 8,

        [RTag("Code")]
        Code = 9,

        [RTag("CodeDescriptions")]
        CodeDescriptions = 10,

        [RTag("CompanyName")]
        CompanyName = 11,

        [RTag("Completion")]
        Completion = 12,

        [RTag("4..:CompletionAndResult")]
        CompletionAndResult = 13,

        [RTag("CompletionReleaseIsMissing")]
        CompletionReleaseIsMissing = 14,

        /// <summary>
        /// A member with only a ..4: tag has a name before version 4 and none from version 4 on.
        /// </summary>
        [RTag("..4:CompletionUnwanted")]
        CompletionUnwanted = 15,

        [RTag("Credentials")]
        Credentials = 16,

        [RTag("DeclarationID")]
        DeclarationId = 17,

        [RTag("Delayed")]
        Delayed = 18,

        [RTag("Description")]
        Description = 19,

        [RTag("DescriptionCode")]
        DescriptionCode = 20,

        [RTag("DetailInformation")]
        DetailInformation = 21,

        [RTag("Domain")]
        Domain = 22,

        [RTag("ELM-SalaryStandardVersion")]
        ElmSalaryStandardVersion = 23,

        [RTag("EmailAddress")]
        EmailAddress = 24,

        [RTag("EndUserInformation")]
        EndUserInformation = 25,

        [RTag("EndUserNotification")]
        EndUserNotification = 26,

        [RTag("Error")]
        Error = 27,

        [RTag("ExpiryDate")]
        ExpiryDate = 28,

        [RTag("ExpectedAvailability")]
        ExpectedAvailability = 29,

        [RTag("FAK-CAF")]
        FakCaf = 30,

        [RTag("4..:FAK-CAF-Identification")]
        FakCafIdentification = 31,

        [RTag("FaultContext")]
        FaultContext = 32,

        [RTag("FaultInformation")]
        FaultInformation = 33,

        [RTag("FaultState")]
        FaultState = 34,

        [RTag("Ignored")]
        Ignored = 35,

        [RTag("Info")]
        Info = 36,

        [RTag("Information")]
        Information = 37,

        /// <summary>
        /// Insurance before version 4 and Institution from version 4 on both correspond to value
        /// 38.
        /// </summary>
        [RTag("4..:Institution")]
        [RTag("..4:Insurance")]
        Institution = 38,

        /// <summary>
        /// No prefix, so InstitutionName stays the same in every version, even though its parent
        /// element is renamed.
        /// </summary>
        [RTag("InstitutionName")]
        InstitutionName = 39,

        [RTag("Job")]
        Job = 40,

        [RTag("JobFinished")]
        JobFinished = 41,

        [RTag("JobKey")]
        JobKey = 42,

        [RTag("JobState")]
        JobState = 43,

        [RTag("Key")]
        Key = 44,

        [RTag("KTG-AMC")]
        KtgAmc = 45,

        [RTag("4..:KTG-AMC-Identification")]
        KtgAmcIdentification = 46,

        [RTag("LanguageCode")]
        LanguageCode = 47,

        [RTag("MonitoringID")]
        MonitoringId = 48,

        [RTag("Name")]
        Name = 49,

        [RTag("Notification")]
        Notification = 50,

        [RTag("4..:NotSupported")]
        NotSupported = 51,

        /// <summary>
        /// Partial declarations and their responses exist only before version 4.
        /// </summary>
        [RTag("..4:PartialDeclaration")]
        PartialDeclaration = 52,

        [RTag("..4:PartialDeclarationResponse")]
        PartialDeclarationResponse = 53,

        [RTag("Password")]
        Password = 54,

        [RTag("PhoneNumber")]
        PhoneNumber = 55,

        [RTag("PlausibilityState")]
        PlausibilityState = 56,

        [RTag("Plausible")]
        Plausible = 57,

        [RTag("Processing")]
        Processing = 58,

        [RTag("Producer")]
        Producer = 59,

        [RTag("..4:PredecessorRequestID")]
        PredecessorRequestId = 60,

        /// <summary>
        /// Renamed at version 4 from the response-ID form to the declaration-ID form. The attribute
        /// order is reversed compared with Institution, but each prefix still states its own range.
        /// </summary>
        [RTag("..4:PredecessorResponseIDWithAcceptedState")]
        [RTag("4..:PredecessorDeclarationIDWithAcceptedState")]
        PredecessorIdWithAcceptedState = 61,

        [RTag("ProcessByDistributor")]
        ProcessByDistributor = 62,

        [RTag("QualityLevel")]
        QualityLevel = 63,

        [RTag("RequestContext")]
        RequestContext = 64,

        [RTag("RequestID")]
        RequestId = 65,

        [RTag("ResponseContext")]
        ResponseContext = 66,

        [RTag("ResponseID")]
        ResponseId = 67,

        [RTag("ResponseState")]
        ResponseState = 68,

        /// <summary>
        /// Result exists only from version 4 on, alongside CompletionAndResult above.
        /// </summary>
        [RTag("4..:Result")]
        Result = 69,

        [RTag("SalaryDeclaration")]
        SalaryDeclaration = 70,

        [RTag("SalaryResult")]
        SalaryResult = 71,

        [RTag("Staff")]
        Staff = 72,

        [RTag("Substitution")]
        Substitution = 73,

        [RTag("Success")]
        Success = 74,

        [RTag("Summary")]
        Summary = 75,

        /// <summary>
        /// Statistic from version 4 on replaces the longer pre-4 name; Tax below does the same.
        /// </summary>
        [RTag("4..:Statistic")]
        [RTag("..4:SwissFederalStatisticalOffice")]
        Statistic = 76,

        [RTag("4..:StatisticIdentification")]
        StatisticIdentification = 77,

        [RTag("4..:Tax")]
        [RTag("..4:CantonalTaxAdministration")]
        Tax = 78,

        [RTag("4..:TaxIdentification")]
        TaxIdentification = 79,

        [RTag("4..:TaxAtSource")]
        TaxAtSource = 80,

        [RTag("4..:TaxAtSourceIdentification")]
        TaxAtSourceIdentification = 81,

        [RTag("4..:TaxAtSourceQuittanceWithoutCompletion")]
        TaxAtSourceQuittanceWithoutCompletion = 82,

        [RTag("TestCase")]
        TestCase = 83,

        [RTag("TransmissionDate")]
        TransmissionDate = 84,

        [RTag("Url")]
        Url = 85,

        [RTag("UserAgent")]
        UserAgent = 86,

        [RTag("UVG-LAA")]
        UvgLaa = 87,

        [RTag("4..:UVG-LAA-Identification")]
        UvgLaaIdentification = 88,

        [RTag("UVGZ-LAAC")]
        UvgzLaac = 89,

        [RTag("4..:UVGZ-LAAC-Identification")]
        UvgzLaacIdentification = 90,

        [RTag("ValidityPlausibilityChecking")]
        ValidityPlausibilityChecking = 91,

        [RTag("Version")]
        Version = 92,

        [RTag("Warning")]
        Warning = 93,
    }

    /// <summary>
    /// Same two-version namespace scheme as the container tags, applied to the service types
    /// schema.
    /// </summary>
    [RTag("3:http:://www.brirelio.ch/schema/sd/20090803/SalaryDeclarationServiceTypes")]
    [RTag("4:http:://www.brirelio.ch/schema/sd/20130514/SalaryDeclarationServiceTypes")]
   public enum SdstTag
    {
        [RTag("AdditionResult")]
        AdditionResult = 0,

        [RTag("CheckInteroperability")]
        CheckInteroperability = 1,

        [RTag("CheckInteroperabilityResponse")]
        CheckInteroperabilityResponse = 2,

        /// <summary>
        /// For example, before version 4 DeclareSalaryDeferred maps here and plain DeclareSalary
        /// maps to DeclareSalarySync (value 5). From version 4 on, DeclareSalary maps here (value
        /// 3), so the same element name means value 5 in version 3 and value 3 in version 4.
        /// </summary>
        [RTag("..4:DeclareSalaryDeferred")]
        [RTag("4..:DeclareSalary")]
        DeclareSalary = 3,

        [RTag("4..:DeclareSalaryResponse")]
        [RTag("..4:DeclareSalaryDeferredResponse")]
        DeclareSalaryResponse = 4,

        /// <summary>
        /// Only before version 4, holding the plain DeclareSalary name that value 3 takes over from
        /// version 4.
        /// </summary>
        [RTag("..4:DeclareSalary")]
        DeclareSalarySync = 5,

        /// <summary>
        /// Pairs with DeclareSalarySync, just as DeclareSalaryResponse pairs with value 3 across
        /// the version split.
        /// </summary>
        [RTag("..4:DeclareSalaryResponse")]
        DeclareSalarySyncResponse = 6,

        [RTag("FirstOperand")]
        FirstOperand = 7,

        [RTag("FirstOperandIsCorrect")]
        FirstOperandIsCorrect = 8,

        /// <summary>
        /// GetContributionsFromDeclareSalary before version 4 becomes GetResultFromDeclareSalary
        /// from version 4 on.
        /// </summary>
        [RTag("4..:GetResultFromDeclareSalary")]
        [RTag("..4:GetContributionsFromDeclareSalary")]
        GetResultFromDeclareSalary = 9,

        [RTag("..4:GetContributionsFromDeclareSalaryResponse")]
        [RTag("4..:GetResultFromDeclareSalaryResponse")]
        GetResultFromDeclareSalaryResponse = 10,

        /// <summary>
        /// No prefix, so this element is named the same in every version, unlike the status request
        /// below.
        /// </summary>
        [RTag("GetResultFromSynchronizeContract")]
        GetResultFromSynchronizeContract = 11,

        [RTag("GetResultFromSynchronizeContractResponse")]
        GetResultFromSynchronizeContractResponse = 12,

        /// <summary>
        /// From version 4 on the Deferred suffix is dropped, as it is for the contract status and
        /// synchronize members below.
        /// </summary>
        [RTag("4..:GetStatusFromDeclareSalary")]
        [RTag("..4:GetStatusFromDeclareSalaryDeferred")]
        GetStatusFromDeclareSalary = 13,

        [RTag("4..:GetStatusFromDeclareSalaryResponse")]
        [RTag("..4:GetStatusFromDeclareSalaryDeferredResponse")]
        GetStatusFromDeclareSalaryResponse = 14,

        [RTag("..4:GetStatusFromSynchronizeContractDeferred")]
        [RTag("4..:GetStatusFromSynchronizeContract")]
        GetStatusFromSynchronizeContract = 15,

        [RTag("..4:GetStatusFromSynchronizeContractDeferredResponse")]
        [RTag("4..:GetStatusFromSynchronizeContractResponse")]
        GetStatusFromSynchronizeContractResponse = 16,

        [RTag("MonitoringID")]
        MonitoringId = 17,

        [RTag("Ping")]
        Ping = 18,

        [RTag("PingResponse")]
        PingResponse = 19,

        [RTag("SalaryDeclarationFault")]
        SalaryDeclarationFault = 20,

        [RTag("SecondOperand")]
        SecondOperand = 21,

        [RTag("SubtractionResult")]
        SubtractionResult = 22,

        [RTag("4..:SynchronizeContract")]
        [RTag("..4:SynchronizeContractDeferred")]
        SynchronizeContract = 23,

        [RTag("..4:SynchronizeContractDeferredResponse")]
        [RTag("4..:SynchronizeContractResponse")]
        SynchronizeContractResponse = 24,

        /// <summary>
        /// Only before version 4, where plain SynchronizeContract belongs here rather than to value
        /// 23, mirroring DeclareSalarySync.
        /// </summary>
        [RTag("..4:SynchronizeContract")]
        SynchronizeContractSync = 25,

        [RTag("..4:SynchronizeContractResponse")]
        SynchronizeContractSyncResponse = 26,

        [RTag("SystemDateTime")]
        SystemDateTime = 27,

        [RTag("UmlautString")]
        UmlautString = 28,

        [RTag("UmlautStringIsCorrect")]
        UmlautStringIsCorrect = 29,
    }
}
