/*
 * Holds the XML names used to build and read salary declaration documents with LINQ to XML.
 * Attributes holds names that have no namespace. SD, SDC and SDST each combine one private
 * namespace with local names, so a lookup matches an element only when both its namespace and its
 * local name agree. The same local name in two classes, such as Key in SD and in SDC, therefore
 * gives two different names that never match each other. Every field is static and read-only, and
 * each is set once when its class is first used.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine
{
    /// <summary>
    /// Groups names by namespace so that callers choose the namespace through the nested class they
    /// reference, such as XmlTags.SD.Person, and never handle namespace strings themselves.
    /// </summary>
    public static class XmlTags
    {
        /// <summary>
        /// Each name here comes from an implicit conversion of a plain string, so it carries no
        /// namespace. It matches only attributes written without a prefix.
        /// </summary>
        public static class Attributes
        {
            /// <summary>
            /// The attribute names start lower case and are distinct from the capitalised element
            /// names in SD. For example, the attribute manualMutationRequiredFrom does not match
            /// the element SD.ManualMutationRequiredFrom, because both the case and the namespace
            /// differ.
            /// </summary>
            public static readonly XName Canton = "canton";
            public static readonly XName InstitutionId = "institutionID";
            /// <summary>
            /// InstitutionId and InstitutionIdRef are separate names, so code reading one attribute
            /// never picks up the other.
            /// </summary>
            public static readonly XName InstitutionIdRef = "institutionIDRef";
            public static readonly XName MappingFrom = "mappingFrom";
            public static readonly XName ManualMutationRequiredFrom = "manualMutationRequiredFrom";
            public static readonly XName AutomaticMutationPossibleFrom = "automaticMutationPossibleFrom";
            public static readonly XName AutomaticMutationProcessedFrom = "automaticMutationProcessedFrom";
        }

        /// <summary> Namespace Tags </summary>
        public static class SD
        {
            /// <summary>
            /// Static fields are initialised in the order they are written. Namespace must stay
            /// above the fields that use it; if it moved below them, it would still be null when
            /// they are built, and the class would fail to initialise.
            /// </summary>
            private static readonly XNamespace Namespace = "http://www.brirelio.ch/schema/sd/20090803/SalaryDeclaration";

            /// <summary>
            /// Each field joins the namespace with a local name through the + operator. Two fields
            /// with the same local name in this class compare equal, so XName equality can be used
            /// directly in queries.
            /// </summary>
            public static readonly XName Address							  = Namespace + "Address";
			/// <summary>
			/// The field names drop the hyphens and capitals of the local names. The string on the
			/// right is what appears in the document, so searches must go by it and not by the
			/// field name.
			/// </summary>
			public static readonly XName AhvAvs								  = Namespace + "AHV-AVS";
			public static readonly XName AhvAvsNumber						  = Namespace + "AHV-AVS-Number";
			public static readonly XName AhvAvsSalaries						  = Namespace + "AHV-AVS-Salaries";
			public static readonly XName AhvAvsTotals						  = Namespace + "AHV-AVS-Totals";
			public static readonly XName AhvAvsSalary						  = Namespace + "AHV-AVS-Salary";
			/// <summary>
			/// These element names share their words with the three attributes of the same name in
			/// Attributes. Only the namespace and the first letter's case keep them apart.
			/// </summary>
			public static readonly XName AutomaticMutationPossibleFrom		  = Namespace + "AutomaticMutationPossibleFrom";
			public static readonly XName AutomaticMutationProcessedFrom		  = Namespace + "AutomaticMutationProcessedFrom";
			public static readonly XName BvgLpp								  = Namespace + "BVG-LPP";
			public static readonly XName BvgLppCode							  = Namespace + "BVG-LPP-Code";
			public static readonly XName BvgLppSalaries						  = Namespace + "BVG-LPP-Salaries";
			public static readonly XName BvgLppSalary						  = Namespace + "BVG-LPP-Salary";
			public static readonly XName CantonalTaxAdministration			  = Namespace + "CantonalTaxAdministration";
			public static readonly XName City								  = Namespace + "City";
			public static readonly XName CivilStatus						  = Namespace + "CivilStatus";
			public static readonly XName CodeDescription					  = Namespace + "CodeDescription";
			public static readonly XName Company							  = Namespace + "Company";
			public static readonly XName CompanyDescription					  = Namespace + "CompanyDescription";
			public static readonly XName ComplementaryLine					  = Namespace + "ComplementaryLine";
			public static readonly XName ContractIdentity					  = Namespace + "ContractIdentity";
			public static readonly XName Contribution						  = Namespace + "Contribution";
			public static readonly XName Contributions						  = Namespace + "Contributions";
			/// <summary>
			/// The local name "Contributions-BVG-LPP-Code" is distinct from both "Contributions"
			/// and "BVG-LPP-Code", and each has its own field.
			/// </summary>
			public static readonly XName ContributionsBvgLppCode			  = Namespace + "Contributions-BVG-LPP-Code";
            public static readonly XName Country							  = Namespace + "Country";
			public static readonly XName CustomerIdentity					  = Namespace + "CustomerIdentity";
			public static readonly XName DateOfBirth						  = Namespace + "DateOfBirth";
			public static readonly XName Description						  = Namespace + "Description";
			public static readonly XName DescriptionCode					  = Namespace + "DescriptionCode";
			public static readonly XName DetailsAvailable					  = Namespace + "DetailsAvailable";
			public static readonly XName EmployeeContribution				  = Namespace + "EmployeeContribution";
			public static readonly XName EmployerContribution				  = Namespace + "EmployerContribution";
			/// <summary>
			/// The four FAK-CAF names follow the same pattern as the AHV-AVS, KTG-AMC, UVG-LAA and
			/// UVGZ-LAAC groups: a base element plus Salaries, Salary and Totals variants. The
			/// BVG-LPP group has no Totals name here.
			/// </summary>
			public static readonly XName FakCaf								  = Namespace + "FAK-CAF";
			public static readonly XName FakCafSalaries						  = Namespace + "FAK-CAF-Salaries";
			public static readonly XName FakCafSalary						  = Namespace + "FAK-CAF-Salary";
			public static readonly XName FakCafTotals						  = Namespace + "FAK-CAF-Totals";
			public static readonly XName Firstname							  = Namespace + "Firstname";
			public static readonly XName GeneralValidAsOf					  = Namespace + "GeneralValidAsOf";
			/// <summary>
			/// The field name HrRcName maps to the hyphenated local name "HR-RC-Name".
			/// </summary>
			public static readonly XName HrRcName							  = Namespace + "HR-RC-Name";
			public static readonly XName Identical							  = Namespace + "Identical";
			public static readonly XName Identified							  = Namespace + "Identified";
			public static readonly XName Info								  = Namespace + "Info";
			public static readonly XName Insurances							  = Namespace + "Insurances";
			public static readonly XName InsuranceCompanyName				  = Namespace + "InsuranceCompanyName";
			/// <summary>
			/// The field name uses "Id", but the local name keeps "ID" in capitals, and XML
			/// matching is case sensitive.
			/// </summary>
			public static readonly XName InsuranceId						  = Namespace + "InsuranceID";
			public static readonly XName Key								  = Namespace + "Key";
			public static readonly XName KtgAmc								  = Namespace + "KTG-AMC";
			public static readonly XName KtgAmcSalaries						  = Namespace + "KTG-AMC-Salaries";
			public static readonly XName KtgAmcSalary						  = Namespace + "KTG-AMC-Salary";
			public static readonly XName KtgAmcTotals						  = Namespace + "KTG-AMC-Totals";
			public static readonly XName Lastname							  = Namespace + "Lastname";
			public static readonly XName Locality							  = Namespace + "Locality";
			/// <summary>
			/// Along with AutomaticMutationPossibleFrom and AutomaticMutationProcessedFrom, this
			/// forms a group of three element names in this namespace.
			/// </summary>
			public static readonly XName ManualMutationRequiredFrom			  = Namespace + "ManualMutationRequiredFrom";
			public static readonly XName MappedFrom							  = Namespace + "MappedFrom";
			public static readonly XName Missing								  = Namespace + "Missing";
			public static readonly XName Name								  = Namespace + "Name";
			public static readonly XName NoContributionsAvailable			  = Namespace + "NoContributionsAvailable";
			public static readonly XName Notification						  = Namespace + "Notification";
			/// <summary>
			/// Each counter name follows the pattern NumberOf-…-Tags, and the words in the middle
			/// must match the document exactly.
			/// </summary>
			public static readonly XName NumberOfAhvAvsSalaryTags			  = Namespace + "NumberOf-AHV-AVS-Salary-Tags";
			/// <summary>
			/// The field names drop "Salary", but the local names keep it: NumberOfBvgLppTags
			/// stands for "NumberOf-BVG-LPP-Salary-Tags". The same holds for FAK-CAF, KTG-AMC,
			/// UVG-LAA and UVGZ-LAAC.
			/// </summary>
			public static readonly XName NumberOfBvgLppTags					  = Namespace + "NumberOf-BVG-LPP-Salary-Tags";
			public static readonly XName NumberOfFakCafTags					  = Namespace + "NumberOf-FAK-CAF-Salary-Tags";
			public static readonly XName NumberOfKtgAmcTags					  = Namespace + "NumberOf-KTG-AMC-Salary-Tags";
			public static readonly XName NumberOfUvgLaaTags					  = Namespace + "NumberOf-UVG-LAA-Salary-Tags";
			public static readonly XName NumberOfUvgzLaacTags				  = Namespace + "NumberOf-UVGZ-LAAC-Salary-Tags";
			/// <summary>
			/// Unlike the insurance counters, the field name here keeps "Salary" from its local
			/// name.
			/// </summary>
			public static readonly XName NumberOfStatisticSalaryTags		  = Namespace + "NumberOf-StatisticSalary-Tags";
			public static readonly XName NumberOfTaxAnnuityTags				  = Namespace + "NumberOf-TaxAnnuity-Tags";
			public static readonly XName NumberOfTaxSalaryTags				  = Namespace + "NumberOf-TaxSalary-Tags";
			public static readonly XName Password							  = Namespace + "Password";
			public static readonly XName Particulars						  = Namespace + "Particulars";
			public static readonly XName PayrollUnit						  = Namespace + "PayrollUnit";
			public static readonly XName Person								  = Namespace + "Person";
			public static readonly XName Persons							  = Namespace + "Persons";
			public static readonly XName Postbox							  = Namespace + "Postbox";
			public static readonly XName QualityLevel						  = Namespace + "QualityLevel";
			public static readonly XName SalaryCounters						  = Namespace + "SalaryCounters";
			public static readonly XName SalaryTotals						  = Namespace + "SalaryTotals";
			public static readonly XName Sex								  = Namespace + "Sex";
			/// <summary>
			/// The hyphen sits inside the word, in "Social-InsuranceIdentification", unlike the
			/// other hyphenated names in this class.
			/// </summary>
			public static readonly XName SocialInsuranceIdentification		  = Namespace + "Social-InsuranceIdentification";
			public static readonly XName Staff								  = Namespace + "Staff";
			public static readonly XName StatisticSalaries					  = Namespace + "StatisticSalaries";
			public static readonly XName StatisticSalary					  = Namespace + "StatisticSalary";
			public static readonly XName Street								  = Namespace + "Street";
			/// <summary>
			/// SvAsAhvAvsNumber and SvAsNumber are two distinct names, and both differ from
			/// AhvAvsNumber above.
			/// </summary>
			public static readonly XName SvAsAhvAvsNumber					  = Namespace + "SV-AS-AHV-AVS-Number";
			public static readonly XName SvAsNumber							  = Namespace + "SV-AS-Number";
			public static readonly XName SwissFederalStatisticalOffice		  = Namespace + "SwissFederalStatisticalOffice";
			public static readonly XName TaxAnnuity							  = Namespace + "TaxAnnuity";
			public static readonly XName TaxSalaries						  = Namespace + "TaxSalaries";
			public static readonly XName TaxSalary							  = Namespace + "TaxSalary";
			public static readonly XName ThirdPartyContribution				  = Namespace + "ThirdPartyContribution";
			public static readonly XName Total								  = Namespace + "Total";
            public static readonly XName Unknown							  = Namespace + "Unknown";
			public static readonly XName UvgLaa								  = Namespace + "UVG-LAA";
			public static readonly XName UvgLaaSalaries						  = Namespace + "UVG-LAA-Salaries";
			public static readonly XName UvgLaaSalary						  = Namespace + "UVG-LAA-Salary";
			/// <summary>
			/// UvgLaaSuva is a separate element name from UvgLaa, so code looking for one never
			/// finds the other.
			/// </summary>
			public static readonly XName UvgLaaSuva							  = Namespace + "UVG-LAA-Suva";
			public static readonly XName UvgLaaTotals						  = Namespace + "UVG-LAA-Totals";
			public static readonly XName UvgzLaac							  = Namespace + "UVGZ-LAAC";
			public static readonly XName UvgzLaacSalaries					  = Namespace + "UVGZ-LAAC-Salaries";
			public static readonly XName UvgzLaacSalary						  = Namespace + "UVGZ-LAAC-Salary";
			public static readonly XName UvgzLaacTotals						  = Namespace + "UVGZ-LAAC-Totals";
			public static readonly XName ValidAsOf							  = Namespace + "ValidAsOf";
			public static readonly XName Warning							  = Namespace + "Warning";
			public static readonly XName WithdrawalDate						  = Namespace + "WithdrawalDate";
			public static readonly XName Work								  = Namespace + "Work";
			/// <summary>
			/// The field name ZipCode maps to "ZIP-Code", with capitals and a hyphen.
			/// </summary>
			public static readonly XName ZipCode							  = Namespace + "ZIP-Code";
        }

        /// <summary>
        /// Built the same way as SD but in its own namespace. Names such as AhvAvs, Key, Password,
        /// Staff and Warning exist in both classes, and each resolves only to elements of its own
        /// namespace.
        /// </summary>
        public static class SDC
        {
            /// <summary>
            /// This field is also declared above the names that use it, so it is initialised before
            /// they are.
            /// </summary>
            private static readonly XNamespace Namespace = "http://www.brirelio.ch/schema/sd/20090803/SalaryDeclarationContainer";

			public static readonly XName AddresseeContext						= Namespace + "AddresseeContext";
			public static readonly XName Addressees								= Namespace + "Addressees";
			public static readonly XName AhvAvs									= Namespace + "AHV-AVS";
			public static readonly XName BvgLpp									= Namespace + "BVG-LPP";
			public static readonly XName BvgLppIdentification					= Namespace + "BVG-LPP-Identification";
			public static readonly XName CantonalTaxAdministration				= Namespace + "CantonalTaxAdministration";
			public static readonly XName ChangesConsideredUpTo					= Namespace + "ChangesConsideredUpTo";
			public static readonly XName CompanyName							= Namespace + "CompanyName";
			/// <summary>
			/// The trailing space after the field name has no effect. Only the quoted string
			/// becomes part of the name.
			/// </summary>
			public static readonly XName Completion 								= Namespace + "Completion";
			public static readonly XName CompletionReleaseIsMissing				= Namespace + "CompletionReleaseIsMissing";
			public static readonly XName CompletionUnwanted						= Namespace + "CompletionUnwanted";
			public static readonly XName Credentials							= Namespace + "Credentials";
			public static readonly XName Code									= Namespace + "Code";
			public static readonly XName CodeDescriptions						= Namespace + "CodeDescriptions";
			/// <summary>
			/// The field names use "Id", but the local names keep "ID": DeclarationID,
			/// MonitoringID, RequestID and ResponseID.
			/// </summary>
			public static readonly XName DeclarationId 							= Namespace + "DeclarationID";
			public static readonly XName Delayed								= Namespace + "Delayed";
			public static readonly XName Description							= Namespace + "Description";
			public static readonly XName DescriptionCode						= Namespace + "DescriptionCode";
            public static readonly XName DetailInformation                      = Namespace + "DetailInformation";
			public static readonly XName Domain									= Namespace + "Domain";
			public static readonly XName EndUserInformation						= Namespace + "EndUserInformation";
			public static readonly XName Error									= Namespace + "Error";
			public static readonly XName ExpiryDate 							= Namespace + "ExpiryDate";
			public static readonly XName ExpectedAvailability 					= Namespace + "ExpectedAvailability";
            /// <summary>
            /// FakCaf, UvgLaa and UvgzLaac exist here as well as in SD, each under its own
            /// namespace, so a query must use the class that matches the element's namespace.
            /// </summary>
            public static readonly XName FakCaf                                 = Namespace + "FAK-CAF";
            public static readonly XName FaultInformation						= Namespace + "FaultInformation";
			public static readonly XName FaultState								= Namespace + "FaultState";
			public static readonly XName Ignored								= Namespace + "Ignored";
			public static readonly XName Info									= Namespace + "Info";
			public static readonly XName Information							= Namespace + "Information";
			public static readonly XName Insurance								= Namespace + "Insurance";
			public static readonly XName Job									= Namespace + "Job";
			public static readonly XName JobState								= Namespace + "JobState";
			public static readonly XName Key									= Namespace + "Key";
			public static readonly XName KtgAmc									= Namespace + "KTG-AMC";
			public static readonly XName LanguageCode							= Namespace + "LanguageCode";
			public static readonly XName MonitoringId							= Namespace + "MonitoringID";
			public static readonly XName Notification							= Namespace + "Notification";
			public static readonly XName Password								= Namespace + "Password";
			public static readonly XName PlausibilityState 						= Namespace + "PlausibilityState";
			public static readonly XName Plausible 								= Namespace + "Plausible";
			public static readonly XName Processing								= Namespace + "Processing";
			/// <summary>
			/// The field name keeps "ID" in capitals, matching its local name, unlike the other Id
			/// fields in this class.
			/// </summary>
			public static readonly XName PredecessorRequestID 					= Namespace + "PredecessorRequestID";
			/// <summary>
			/// This is a separate name from PredecessorRequestID. Because names match only as a
			/// whole, neither one matches the other.
			/// </summary>
			public static readonly XName PredecessorResponseIDWithAcceptedState = Namespace + "PredecessorResponseIDWithAcceptedState";
			public static readonly XName ProcessByDistributor 					= Namespace + "ProcessByDistributor";
			public static readonly XName QualityLevel							= Namespace + "QualityLevel";
			public static readonly XName RequestContext							= Namespace + "RequestContext";
			public static readonly XName RequestId								= Namespace + "RequestID";
			public static readonly XName ResponseContext						= Namespace + "ResponseContext";
			public static readonly XName ResponseId								= Namespace + "ResponseID";
			public static readonly XName ResponseState							= Namespace + "ResponseState";
			public static readonly XName SalaryDeclaration						= Namespace + "SalaryDeclaration";
			public static readonly XName SalaryResult							= Namespace + "SalaryResult";
            public static readonly XName Staff                                  = Namespace + "Staff";
            /// <summary>
            /// Substitution and SalaryDeclaration both belong to this namespace, not to SD.
            /// </summary>
            public static readonly XName Substitution							= Namespace + "Substitution";
			public static readonly XName Success								= Namespace + "Success";
			public static readonly XName Summary 								= Namespace + "Summary";
			public static readonly XName SwissFederalStatisticalOffice			= Namespace + "SwissFederalStatisticalOffice";
			public static readonly XName TestCase 								= Namespace + "TestCase";
			public static readonly XName TransmissionDate						= Namespace + "TransmissionDate";
			public static readonly XName Url									= Namespace + "Url";
			public static readonly XName UserAgent								= Namespace + "UserAgent";
            public static readonly XName UvgLaa                                 = Namespace + "UVG-LAA";
			/// <summary>
			/// This field aligns its name with spaces rather than tabs. The value is built the same
			/// way as the others.
			/// </summary>
			public static readonly XName UvgzLaac                               = Namespace + "UVGZ-LAAC";
			public static readonly XName Warning								= Namespace + "Warning";
		}

        /// <summary>
        /// Built the same way as SD and SDC in a third namespace. Most names here come in pairs of
        /// an element and the same name with a "Response" suffix.
        /// </summary>
        public static class SDST
        {
            /// <summary>
            /// Initialised before the fields below, for the same reason as in SD.
            /// </summary>
            private static readonly XNamespace Namespace = "http://www.brirelio.ch/schema/sd/20090803/SalaryDeclarationServiceTypes";

			/// <summary>
			/// AdditionResult and SubtractionResult go with FirstOperand and SecondOperand below,
			/// and each is its own name in this namespace.
			/// </summary>
			public static readonly XName AdditionResult								= Namespace + "AdditionResult";
			/// <summary>
			/// For example, CheckInteroperability pairs with CheckInteroperabilityResponse, and
			/// DeclareSalary with DeclareSalaryResponse. Ping, SynchronizeContract and the two
			/// GetResult/GetContributions names follow the same pattern.
			/// </summary>
			public static readonly XName CheckInteroperability						= Namespace + "CheckInteroperability";
			public static readonly XName CheckInteroperabilityResponse				= Namespace + "CheckInteroperabilityResponse";
			public static readonly XName DeclareSalary								= Namespace + "DeclareSalary";
			public static readonly XName DeclareSalaryResponse						= Namespace + "DeclareSalaryResponse";
			public static readonly XName FirstOperand								= Namespace + "FirstOperand";
			public static readonly XName FirstOperandIsCorrect						= Namespace + "FirstOperandIsCorrect";
			public static readonly XName GetContributionsFromDeclareSalary			= Namespace + "GetContributionsFromDeclareSalary";
			public static readonly XName GetContributionsFromDeclareSalaryResponse	= Namespace + "GetContributionsFromDeclareSalaryResponse";
			public static readonly XName GetResultFromSynchronizeContract			= Namespace + "GetResultFromSynchronizeContract";
			public static readonly XName GetResultFromSynchronizeContractResponse	= Namespace + "GetResultFromSynchronizeContractResponse";
			/// <summary>
			/// SDC also has a MonitoringID name, but the two are in different namespaces and do not
			/// match each other.
			/// </summary>
			public static readonly XName MonitoringId								= Namespace + "MonitoringID";
			public static readonly XName Ping 										= Namespace + "Ping";
			public static readonly XName PingResponse 								= Namespace + "PingResponse";
			/// <summary>
			/// This name stands alone and has no Response partner in this class.
			/// </summary>
			public static readonly XName SalaryDeclarationFault						= Namespace + "SalaryDeclarationFault";
			public static readonly XName SecondOperand								= Namespace + "SecondOperand";
			public static readonly XName SubtractionResult							= Namespace + "SubtractionResult";
			public static readonly XName SynchronizeContract						= Namespace + "SynchronizeContract";
			public static readonly XName SynchronizeContractResponse				= Namespace + "SynchronizeContractResponse";
			public static readonly XName SystemDateTime								= Namespace + "SystemDateTime";
			/// <summary>
			/// UmlautString and UmlautStringIsCorrect are two different names. FirstOperand and
			/// FirstOperandIsCorrect form a similar pair.
			/// </summary>
			public static readonly XName UmlautString								= Namespace + "UmlautString";
			public static readonly XName UmlautStringIsCorrect						= Namespace + "UmlautStringIsCorrect";
		}
    }
}
