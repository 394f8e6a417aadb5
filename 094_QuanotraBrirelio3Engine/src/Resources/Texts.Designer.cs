namespace Quanotra.Brirelio3.Engine.Resources {
    /// <summary>
    ///   Une classe de ressource fortement typée, destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Texts {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Texts() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Quanotra.Brirelio3.Engine.Resources.Texts", typeof(Texts).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string SummaryAmountInChf {
            get {
                return ResourceManager.GetString("SummaryAmountInChf", resourceCulture);
            }
        }
        
        internal static string SummaryAutomaticMutationPossibleFrom {
            get {
                return ResourceManager.GetString("SummaryAutomaticMutationPossibleFrom", resourceCulture);
            }
        }
        
        internal static string SummaryAutomaticMutationProcessedFrom {
            get {
                return ResourceManager.GetString("SummaryAutomaticMutationProcessedFrom", resourceCulture);
            }
        }
        
        internal static string SummaryChangesConsideredUpTo {
            get {
                return ResourceManager.GetString("SummaryChangesConsideredUpTo", resourceCulture);
            }
        }
        
        internal static string SummaryCompanyAddress {
            get {
                return ResourceManager.GetString("SummaryCompanyAddress", resourceCulture);
            }
        }
        
        internal static string SummaryCompanyName {
            get {
                return ResourceManager.GetString("SummaryCompanyName", resourceCulture);
            }
        }
        
        internal static string SummaryDivorced {
            get {
                return ResourceManager.GetString("SummaryDivorced", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeAsNumber {
            get {
                return ResourceManager.GetString("SummaryEmployeeAsNumber", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeAvsNumber {
            get {
                return ResourceManager.GetString("SummaryEmployeeAvsNumber", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeBirthday {
            get {
                return ResourceManager.GetString("SummaryEmployeeBirthday", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeCivilStatus {
            get {
                return ResourceManager.GetString("SummaryEmployeeCivilStatus", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeContent {
            get {
                return ResourceManager.GetString("SummaryEmployeeContent", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeEmployeeContribution {
            get {
                return ResourceManager.GetString("SummaryEmployeeEmployeeContribution", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeEmployerContribution {
            get {
                return ResourceManager.GetString("SummaryEmployeeEmployerContribution", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeExit {
            get {
                return ResourceManager.GetString("SummaryEmployeeExit", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeFirstName {
            get {
                return ResourceManager.GetString("SummaryEmployeeFirstName", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeLastName {
            get {
                return ResourceManager.GetString("SummaryEmployeeLastName", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeLppContributions {
            get {
                return ResourceManager.GetString("SummaryEmployeeLppContributions", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeEntry {
            get {
                return ResourceManager.GetString("SummaryEmployeEntry", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeRemarks {
            get {
                return ResourceManager.GetString("SummaryEmployeeRemarks", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeRequest {
            get {
                return ResourceManager.GetString("SummaryEmployeeRequest", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeResponse {
            get {
                return ResourceManager.GetString("SummaryEmployeeResponse", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeSex {
            get {
                return ResourceManager.GetString("SummaryEmployeeSex", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeSoftware {
            get {
                return ResourceManager.GetString("SummaryEmployeeSoftware", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeStatus {
            get {
                return ResourceManager.GetString("SummaryEmployeeStatus", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeThirdPartyContribution {
            get {
                return ResourceManager.GetString("SummaryEmployeeThirdPartyContribution", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeTotals {
            get {
                return ResourceManager.GetString("SummaryEmployeeTotals", resourceCulture);
            }
        }
        
        internal static string SummaryEmployeeValidAsOf {
            get {
                return ResourceManager.GetString("SummaryEmployeeValidAsOf", resourceCulture);
            }
        }
        
        internal static string SummaryEmptyLppCode {
            get {
                return ResourceManager.GetString("SummaryEmptyLppCode", resourceCulture);
            }
        }
        
        internal static string SummaryFemale {
            get {
                return ResourceManager.GetString("SummaryFemale", resourceCulture);
            }
        }
        
        internal static string SummaryIdentified {
            get {
                return ResourceManager.GetString("SummaryIdentified", resourceCulture);
            }
        }
        
        internal static string SummaryImportNotPossible {
            get {
                return ResourceManager.GetString("SummaryImportNotPossible", resourceCulture);
            }
        }
        
        internal static string SummaryInsuranceContractId {
            get {
                return ResourceManager.GetString("SummaryInsuranceContractId", resourceCulture);
            }
        }
        
        internal static string SummaryInsuranceName {
            get {
                return ResourceManager.GetString("SummaryInsuranceName", resourceCulture);
            }
        }
        
        internal static string SummaryInsurancePayrollUnit {
            get {
                return ResourceManager.GetString("SummaryInsurancePayrollUnit", resourceCulture);
            }
        }
        
        internal static string SummaryLppCode {
            get {
                return ResourceManager.GetString("SummaryLppCode", resourceCulture);
            }
        }
        
        internal static string SummaryLppCodeMissing {
            get {
                return ResourceManager.GetString("SummaryLppCodeMissing", resourceCulture);
            }
        }
        
        internal static string SummaryLppCodes {
            get {
                return ResourceManager.GetString("SummaryLppCodes", resourceCulture);
            }
        }
        
        internal static string SummaryLppCodesTotal {
            get {
                return ResourceManager.GetString("SummaryLppCodesTotal", resourceCulture);
            }
        }
        
        internal static string SummaryLppCodeUnknown {
            get {
                return ResourceManager.GetString("SummaryLppCodeUnknown", resourceCulture);
            }
        }
        
        internal static string SummaryLppDescription {
            get {
                return ResourceManager.GetString("SummaryLppDescription", resourceCulture);
            }
        }
        
        internal static string SummaryMale {
            get {
                return ResourceManager.GetString("SummaryMale", resourceCulture);
            }
        }
        
        internal static string SummaryManualMutationRequiredFrom {
            get {
                return ResourceManager.GetString("SummaryManualMutationRequiredFrom", resourceCulture);
            }
        }
        
        internal static string SummaryMappingFrom {
            get {
                return ResourceManager.GetString("SummaryMappingFrom", resourceCulture);
            }
        }
        
        internal static string SummaryMarried {
            get {
                return ResourceManager.GetString("SummaryMarried", resourceCulture);
            }
        }
        
        internal static string SummaryMissing {
            get {
                return ResourceManager.GetString("SummaryMissing", resourceCulture);
            }
        }
        
        internal static string SummaryNoContributionAvailable {
            get {
                return ResourceManager.GetString("SummaryNoContributionAvailable", resourceCulture);
            }
        }
        
        internal static string SummaryNotificationCode {
            get {
                return ResourceManager.GetString("SummaryNotificationCode", resourceCulture);
            }
        }
        
        internal static string SummaryNotificationDescription {
            get {
                return ResourceManager.GetString("SummaryNotificationDescription", resourceCulture);
            }
        }
        
        internal static string SummaryNotificationInformation {
            get {
                return ResourceManager.GetString("SummaryNotificationInformation", resourceCulture);
            }
        }
        
        internal static string SummaryNotifications {
            get {
                return ResourceManager.GetString("SummaryNotifications", resourceCulture);
            }
        }
        
        internal static string SummaryNotificationType {
            get {
                return ResourceManager.GetString("SummaryNotificationType", resourceCulture);
            }
        }
        
        internal static string SummaryNotificationWarning {
            get {
                return ResourceManager.GetString("SummaryNotificationWarning", resourceCulture);
            }
        }
        
        internal static string SummaryParthershipDissolvedByDeclarationOfLost {
            get {
                return ResourceManager.GetString("SummaryParthershipDissolvedByDeclarationOfLost", resourceCulture);
            }
        }
        
        internal static string SummaryPartnershipDissolvedByDeath {
            get {
                return ResourceManager.GetString("SummaryPartnershipDissolvedByDeath", resourceCulture);
            }
        }
        
        internal static string SummaryPartnershipDissolvedByLaw {
            get {
                return ResourceManager.GetString("SummaryPartnershipDissolvedByLaw", resourceCulture);
            }
        }
        
        internal static string SummaryRegisteredPartnership {
            get {
                return ResourceManager.GetString("SummaryRegisteredPartnership", resourceCulture);
            }
        }
        
        internal static string SummarySeparated {
            get {
                return ResourceManager.GetString("SummarySeparated", resourceCulture);
            }
        }
        
        internal static string SummarySingle {
            get {
                return ResourceManager.GetString("SummarySingle", resourceCulture);
            }
        }
        
        internal static string SummaryTitleDeclaration {
            get {
                return ResourceManager.GetString("SummaryTitleDeclaration", resourceCulture);
            }
        }
        
        internal static string SummaryTitleSynchronization {
            get {
                return ResourceManager.GetString("SummaryTitleSynchronization", resourceCulture);
            }
        }
        
        internal static string SummaryTotalIdentified {
            get {
                return ResourceManager.GetString("SummaryTotalIdentified", resourceCulture);
            }
        }
        
        internal static string SummaryTotalIdentifiedWithDetails {
            get {
                return ResourceManager.GetString("SummaryTotalIdentifiedWithDetails", resourceCulture);
            }
        }
        
        internal static string SummaryTotalLppCodeMissing {
            get {
                return ResourceManager.GetString("SummaryTotalLppCodeMissing", resourceCulture);
            }
        }
        
        internal static string SummaryTotalManualMutationRequired {
            get {
                return ResourceManager.GetString("SummaryTotalManualMutationRequired", resourceCulture);
            }
        }
        
        internal static string SummaryTotalMapping {
            get {
                return ResourceManager.GetString("SummaryTotalMapping", resourceCulture);
            }
        }
        
        internal static string SummaryTotalMissing {
            get {
                return ResourceManager.GetString("SummaryTotalMissing", resourceCulture);
            }
        }
        
        internal static string SummaryTotalMissingWithDetails {
            get {
                return ResourceManager.GetString("SummaryTotalMissingWithDetails", resourceCulture);
            }
        }
        
        internal static string SummaryTotalMutationPossible {
            get {
                return ResourceManager.GetString("SummaryTotalMutationPossible", resourceCulture);
            }
        }
        
        internal static string SummaryTotalMutationProcessed {
            get {
                return ResourceManager.GetString("SummaryTotalMutationProcessed", resourceCulture);
            }
        }
        
        internal static string SummaryTotalSame {
            get {
                return ResourceManager.GetString("SummaryTotalSame", resourceCulture);
            }
        }
        
        internal static string SummaryTotalUnknown {
            get {
                return ResourceManager.GetString("SummaryTotalUnknown", resourceCulture);
            }
        }
        
        internal static string SummaryTotalUnknownWithDetails {
            get {
                return ResourceManager.GetString("SummaryTotalUnknownWithDetails", resourceCulture);
            }
        }
        
        internal static string SummaryUnknown {
            get {
                return ResourceManager.GetString("SummaryUnknown", resourceCulture);
            }
        }
        
        internal static string SummaryValidAsOf {
            get {
                return ResourceManager.GetString("SummaryValidAsOf", resourceCulture);
            }
        }
        
        internal static string SummaryWidowed {
            get {
                return ResourceManager.GetString("SummaryWidowed", resourceCulture);
            }
        }
        
        internal static string SummmaryEmployeeLppCodes {
            get {
                return ResourceManager.GetString("SummmaryEmployeeLppCodes", resourceCulture);
            }
        }
    }
}
