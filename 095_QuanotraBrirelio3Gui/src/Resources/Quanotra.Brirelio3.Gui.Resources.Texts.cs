/*
 * Exposes the entries of the embedded "Quanotra.Brirelio3.Gui.Resources.Texts" string table as
 * static read-only properties. One ResourceManager serves every lookup; it is built on first use
 * from this assembly. A shared static culture chooses which localized set answers. Each property
 * passes its own fixed key and that culture to GetString on every read, so Culture must be set
 * before texts are read. Reads made before that use the calling thread's UI culture.
 */
namespace Quanotra.Brirelio3.Gui.Resources
{
    /// <summary>
    /// Strongly typed accessor over the "Quanotra.Brirelio3.Gui.Resources.Texts" resource set; each
    /// property looks up one string key in the culture held by Culture, so renaming a property
    /// without renaming the resource key makes the lookup return null.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Texts
    {

        /// <summary>
        /// Manager shared by all properties. It stays null until the first read of ResourceManager
        /// and is then kept for the rest of the process, since nothing resets it.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Culture passed to every GetString call. It is null by default, which makes
        /// ResourceManager use the calling thread's CurrentUICulture on each lookup. The field is
        /// static and not tied to a thread, so one assignment changes the language for every
        /// thread.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Every member is static, so an instance carries no state. The constructor is internal,
        /// which keeps it out of reach outside the assembly.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Texts()
        {
        }

        /// <summary>
        /// Creates the manager on first access. The check and the assignment are not locked, so two
        /// threads racing on the first call can each build one, and the later write wins. Both use
        /// the same base name and assembly, so their lookups come out the same.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {

            get
            {
                // ReferenceEquals tests for null by identity, so no equality operator on the type
                // can change the outcome.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // The base name must match the embedded resource's manifest name without its
                    // culture part and the .resources suffix. Satellite assemblies are searched
                    // relative to typeof(Texts).Assembly. If no set is found for the requested
                    // culture or any fallback, GetString throws MissingManifestResourceException
                    // instead of returning null.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Quanotra.Brirelio3.Gui.Resources.Texts", typeof(Texts).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {

            get
            {
                return resourceCulture;
            }

            // Assigning null restores the default, where lookups follow each thread's
            // CurrentUICulture. A change takes effect on the next property read, because no
            // looked-up string is stored. Text already placed on controls keeps its old language
            // until it is read and assigned again.
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Like every property below, each read looks the key up afresh. The key is matched
        /// exactly, and a key absent from the chosen culture and all its fallbacks yields null
        /// rather than an exception.
        /// </summary>
        internal static string Acceptance
        {

            get
            {
                return ResourceManager.GetString("Acceptance", resourceCulture);
            }
        }

        /// <summary>
        /// Short all-capital keys such as this one must match exactly as written. ResourceManager
        /// compares keys with case unless its IgnoreCase is set, and this class never sets it.
        /// </summary>
        internal static string ACI
        {

            get
            {
                return ResourceManager.GetString("ACI", resourceCulture);
            }
        }

        internal static string AMC
        {

            get
            {
                return ResourceManager.GetString("AMC", resourceCulture);
            }
        }

        /// <summary>
        /// Fallback runs from the requested specific culture to its neutral parent and then to the
        /// default resources embedded in this assembly. A translation missing for this key
        /// therefore shows the default-language text, not null.
        /// </summary>
        internal static string AutomaticMutationPossible
        {

            get
            {
                return ResourceManager.GetString("AutomaticMutationPossible", resourceCulture);
            }
        }

        internal static string AutomaticMutationProcessed
        {

            get
            {
                return ResourceManager.GetString("AutomaticMutationProcessed", resourceCulture);
            }
        }

        /// <summary>
        /// ResourceManager caches each culture's resource set once it is loaded. Repeated reads of
        /// this or any other property therefore do not reload the resource file.
        /// </summary>
        internal static string AVS
        {

            get
            {
                return ResourceManager.GetString("AVS", resourceCulture);
            }
        }

        internal static string AvsInsuranceId
        {

            get
            {
                return ResourceManager.GetString("AvsInsuranceId", resourceCulture);
            }
        }

        internal static string BirthDay
        {

            get
            {
                return ResourceManager.GetString("BirthDay", resourceCulture);
            }
        }

        internal static string CAF
        {

            get
            {
                return ResourceManager.GetString("CAF", resourceCulture);
            }
        }

        /// <summary>
        /// CaseDataUserControl.InitializeType uses this as the label of the case type row. The
        /// control reads it once, so a later Culture change does not relabel a control that is
        /// already open.
        /// </summary>
        internal static string CaseType
        {

            get
            {
                return ResourceManager.GetString("CaseType", resourceCulture);
            }
        }

        internal static string Category
        {

            get
            {
                return ResourceManager.GetString("Category", resourceCulture);
            }
        }

        internal static string CivilStatus
        {

            get
            {
                return ResourceManager.GetString("CivilStatus", resourceCulture);
            }
        }

        internal static string CodeMissing
        {

            get
            {
                return ResourceManager.GetString("CodeMissing", resourceCulture);
            }
        }

        internal static string CodeUnknown
        {

            get
            {
                return ResourceManager.GetString("CodeUnknown", resourceCulture);
            }
        }

        /// <summary>
        /// Caption and Text keys come in pairs that share a stem. Each is fetched on its own, so a
        /// culture that translates one but not the other shows a caption and a body in different
        /// languages through fallback.
        /// </summary>
        internal static string DataAlreadyIntegratedCaption
        {

            get
            {
                return ResourceManager.GetString("DataAlreadyIntegratedCaption", resourceCulture);
            }
        }

        internal static string DataAlreadyIntegratedText
        {

            get
            {
                return ResourceManager.GetString("DataAlreadyIntegratedText", resourceCulture);
            }
        }

        internal static string DataDownloaded
        {

            get
            {
                return ResourceManager.GetString("DataDownloaded", resourceCulture);
            }
        }

        internal static string DataIntegrated
        {

            get
            {
                return ResourceManager.GetString("DataIntegrated", resourceCulture);
            }
        }

        /// <summary>
        /// This pair is independent of the DataAlreadyIntegrated pair above. Each of the four keys
        /// needs its own entry in every localized file.
        /// </summary>
        internal static string DataIntegrationNotPossibleTestCaption
        {

            get
            {
                return ResourceManager.GetString("DataIntegrationNotPossibleTestCaption", resourceCulture);
            }
        }

        internal static string DataIntegrationNotPossibleTestText
        {

            get
            {
                return ResourceManager.GetString("DataIntegrationNotPossibleTestText", resourceCulture);
            }
        }

        internal static string DataNotAccepted
        {

            get
            {
                return ResourceManager.GetString("DataNotAccepted", resourceCulture);
            }
        }

        /// <summary>
        /// Short and Sentence variants are separate keys. Nothing here derives one from the other,
        /// so each needs its own entry in every localized file.
        /// </summary>
        internal static string DataNotAcceptedSentence
        {

            get
            {
                return ResourceManager.GetString("DataNotAcceptedSentence", resourceCulture);
            }
        }

        internal static string DataNotPlausible
        {

            get
            {
                return ResourceManager.GetString("DataNotPlausible", resourceCulture);
            }
        }

        internal static string DataNotPlausibleSentence
        {

            get
            {
                return ResourceManager.GetString("DataNotPlausibleSentence", resourceCulture);
            }
        }

        internal static string DataNotValid
        {

            get
            {
                return ResourceManager.GetString("DataNotValid", resourceCulture);
            }
        }

        internal static string DataNotValidSentence
        {

            get
            {
                return ResourceManager.GetString("DataNotValidSentence", resourceCulture);
            }
        }

        internal static string DataNotYetAvailable
        {

            get
            {
                return ResourceManager.GetString("DataNotYetAvailable", resourceCulture);
            }
        }

        /// <summary>
        /// DataNotYetReleased, DataRelease and DataReleased are distinct keys with near-identical
        /// names. Picking the wrong property still compiles and returns text, so the mix-up shows
        /// only on screen.
        /// </summary>
        internal static string DataNotYetReleased
        {

            get
            {
                return ResourceManager.GetString("DataNotYetReleased", resourceCulture);
            }
        }

        internal static string DataRelease
        {

            get
            {
                return ResourceManager.GetString("DataRelease", resourceCulture);
            }
        }

        internal static string DataReleased
        {

            get
            {
                return ResourceManager.GetString("DataReleased", resourceCulture);
            }
        }

        internal static string DataSent
        {

            get
            {
                return ResourceManager.GetString("DataSent", resourceCulture);
            }
        }

        /// <summary>
        /// DataValidAsOf and DataValidityDate are looked up independently, and either can fall back
        /// to the default language without affecting the other.
        /// </summary>
        internal static string DataValidAsOf
        {

            get
            {
                return ResourceManager.GetString("DataValidAsOf", resourceCulture);
            }
        }

        internal static string DataValidityDate
        {

            get
            {
                return ResourceManager.GetString("DataValidityDate", resourceCulture);
            }
        }

        internal static string DelayCause
        {

            get
            {
                return ResourceManager.GetString("DelayCause", resourceCulture);
            }
        }

        internal static string Detail
        {

            get
            {
                return ResourceManager.GetString("Detail", resourceCulture);
            }
        }

        internal static string Divorced
        {

            get
            {
                return ResourceManager.GetString("Divorced", resourceCulture);
            }
        }

        internal static string DownloadStatus
        {

            get
            {
                return ResourceManager.GetString("DownloadStatus", resourceCulture);
            }
        }

        internal static string EivDeclarationCase
        {

            get
            {
                return ResourceManager.GetString("EivDeclarationCase", resourceCulture);
            }
        }

        /// <summary>
        /// This key is capitalised differently from EivDeclarationCase. The property passes its key
        /// verbatim, so the resource entry must use exactly the same capitalisation.
        /// </summary>
        internal static string EIVFileGenerated
        {

            get
            {
                return ResourceManager.GetString("EIVFileGenerated", resourceCulture);
            }
        }

        internal static string EmployeeIdentified
        {

            get
            {
                return ResourceManager.GetString("EmployeeIdentified", resourceCulture);
            }
        }

        internal static string EmployeeMissing
        {

            get
            {
                return ResourceManager.GetString("EmployeeMissing", resourceCulture);
            }
        }

        internal static string EmployeeUnknown
        {

            get
            {
                return ResourceManager.GetString("EmployeeUnknown", resourceCulture);
            }
        }

        internal static string EndDate
        {

            get
            {
                return ResourceManager.GetString("EndDate", resourceCulture);
            }
        }

        internal static string Ended
        {

            get
            {
                return ResourceManager.GetString("Ended", resourceCulture);
            }
        }

        internal static string EndReceiver
        {

            get
            {
                return ResourceManager.GetString("EndReceiver", resourceCulture);
            }
        }

        /// <summary>
        /// Error, Warning, Information and Success are ordinary lookups. Reading one on an error
        /// path still needs the resource set to be present, because a missing set makes GetString
        /// throw.
        /// </summary>
        internal static string Error
        {

            get
            {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        /// <summary>
        /// The key string is matched exactly as written here. Its spelling is part of the agreement
        /// with the resource file, and a resource file spelled differently returns null.
        /// </summary>
        internal static string ErrorOccured
        {

            get
            {
                return ResourceManager.GetString("ErrorOccured", resourceCulture);
            }
        }

        /// <summary>
        /// Both service error texts are looked up at the moment they are read. If another thread
        /// changes Culture in between, the wording follows the newer value.
        /// </summary>
        internal static string ErrorServiceNotInteroperable
        {

            get
            {
                return ResourceManager.GetString("ErrorServiceNotInteroperable", resourceCulture);
            }
        }

        internal static string ErrorServiceNotReachable
        {

            get
            {
                return ResourceManager.GetString("ErrorServiceNotReachable", resourceCulture);
            }
        }

        internal static string ErrorType
        {

            get
            {
                return ResourceManager.GetString("ErrorType", resourceCulture);
            }
        }

        internal static string ExpectedDataAvailability
        {

            get
            {
                return ResourceManager.GetString("ExpectedDataAvailability", resourceCulture);
            }
        }

        /// <summary>
        /// The result is display text that changes with culture. Comparing it against stored data
        /// or a fixed string breaks as soon as Culture changes.
        /// </summary>
        internal static string Female
        {

            get
            {
                return ResourceManager.GetString("Female", resourceCulture);
            }
        }

        internal static string File
        {

            get
            {
                return ResourceManager.GetString("File", resourceCulture);
            }
        }

        internal static string FirstName
        {

            get
            {
                return ResourceManager.GetString("FirstName", resourceCulture);
            }
        }

        /// <summary>
        /// Gender, Female and Male are three separate keys, and each can fall back to the default
        /// language on its own.
        /// </summary>
        internal static string Gender
        {

            get
            {
                return ResourceManager.GetString("Gender", resourceCulture);
            }
        }

        internal static string Ignored
        {

            get
            {
                return ResourceManager.GetString("Ignored", resourceCulture);
            }
        }

        internal static string Information
        {

            get
            {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }

        /// <summary>
        /// CaseDataUserControl labels a yes/no row with this text. The row's value comes from the
        /// negation of UploadRequest.SkipDataRelease.
        /// </summary>
        internal static string IsDataReleaseRequired
        {

            get
            {
                return ResourceManager.GetString("IsDataReleaseRequired", resourceCulture);
            }
        }

        /// <summary>
        /// In CaseDataUserControl this labels the row whose value is the yes/no text for
        /// UploadRequest.IsTestCase.
        /// </summary>
        internal static string IsTestCase
        {

            get
            {
                return ResourceManager.GetString("IsTestCase", resourceCulture);
            }
        }

        internal static string LAA
        {

            get
            {
                return ResourceManager.GetString("LAA", resourceCulture);
            }
        }

        /// <summary>
        /// LAA and LAAC are distinct keys. Lookup matches whole keys, so one being a prefix of the
        /// other has no effect.
        /// </summary>
        internal static string LAAC
        {

            get
            {
                return ResourceManager.GetString("LAAC", resourceCulture);
            }
        }

        internal static string LastName
        {

            get
            {
                return ResourceManager.GetString("LastName", resourceCulture);
            }
        }

        internal static string LinkValidUpTo
        {

            get
            {
                return ResourceManager.GetString("LinkValidUpTo", resourceCulture);
            }
        }

        internal static string LPP
        {

            get
            {
                return ResourceManager.GetString("LPP", resourceCulture);
            }
        }

        /// <summary>
        /// The Lpp-prefixed keys are independent entries, and nothing groups them. A new one needs
        /// both a resource entry and a property of this shape, with the key string repeated
        /// exactly.
        /// </summary>
        internal static string LppCode
        {

            get
            {
                return ResourceManager.GetString("LppCode", resourceCulture);
            }
        }

        internal static string LppCodeDescription
        {

            get
            {
                return ResourceManager.GetString("LppCodeDescription", resourceCulture);
            }
        }

        internal static string LppCodeMutated
        {

            get
            {
                return ResourceManager.GetString("LppCodeMutated", resourceCulture);
            }
        }

        internal static string LppCodeMutation
        {

            get
            {
                return ResourceManager.GetString("LppCodeMutation", resourceCulture);
            }
        }

        /// <summary>
        /// The three contribution keys differ only in their last word. Each returns its own text,
        /// and none is built from another.
        /// </summary>
        internal static string LppContributionEmployee
        {

            get
            {
                return ResourceManager.GetString("LppContributionEmployee", resourceCulture);
            }
        }

        internal static string LppContributionEmployer
        {

            get
            {
                return ResourceManager.GetString("LppContributionEmployer", resourceCulture);
            }
        }

        internal static string LppContributionThirdParty
        {

            get
            {
                return ResourceManager.GetString("LppContributionThirdParty", resourceCulture);
            }
        }

        internal static string Male
        {

            get
            {
                return ResourceManager.GetString("Male", resourceCulture);
            }
        }

        internal static string ManualMutationRequired
        {

            get
            {
                return ResourceManager.GetString("ManualMutationRequired", resourceCulture);
            }
        }

        internal static string Married
        {

            get
            {
                return ResourceManager.GetString("Married", resourceCulture);
            }
        }

        internal static string Message
        {

            get
            {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }

        /// <summary>
        /// No and Yes are separate reads. Code that shows both should read them at the same
        /// Culture, or they can come out in different languages.
        /// </summary>
        internal static string No
        {

            get
            {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }

        internal static string NoContributionsAvailable
        {

            get
            {
                return ResourceManager.GetString("NoContributionsAvailable", resourceCulture);
            }
        }

        /// <summary>
        /// Each Notification key is read on demand. A header built from it keeps the text of the
        /// culture that was in force when it was built.
        /// </summary>
        internal static string NotificationCode
        {

            get
            {
                return ResourceManager.GetString("NotificationCode", resourceCulture);
            }
        }

        internal static string NotificationDescription
        {

            get
            {
                return ResourceManager.GetString("NotificationDescription", resourceCulture);
            }
        }

        internal static string NotificationLevel
        {

            get
            {
                return ResourceManager.GetString("NotificationLevel", resourceCulture);
            }
        }

        internal static string NotificationOrigin
        {

            get
            {
                return ResourceManager.GetString("NotificationOrigin", resourceCulture);
            }
        }

        internal static string NotificationType
        {

            get
            {
                return ResourceManager.GetString("NotificationType", resourceCulture);
            }
        }

        /// <summary>
        /// The property takes no count. Any number shown beside this text has to be added by the
        /// caller.
        /// </summary>
        internal static string NumberOfIdentifiedEmployees
        {

            get
            {
                return ResourceManager.GetString("NumberOfIdentifiedEmployees", resourceCulture);
            }
        }

        internal static string NumberOfMissingEmployees
        {

            get
            {
                return ResourceManager.GetString("NumberOfMissingEmployees", resourceCulture);
            }
        }

        internal static string NumberOfUnknownEmployees
        {

            get
            {
                return ResourceManager.GetString("NumberOfUnknownEmployees", resourceCulture);
            }
        }

        internal static string OFS
        {

            get
            {
                return ResourceManager.GetString("OFS", resourceCulture);
            }
        }

        internal static string OneWayPivDeclarationCase
        {

            get
            {
                return ResourceManager.GetString("OneWayPivDeclarationCase", resourceCulture);
            }
        }

        /// <summary>
        /// The three partnership keys differ only in their endings, and each is resolved on its own
        /// through the culture fallback chain.
        /// </summary>
        internal static string PartnershipDissolvedByDeath
        {

            get
            {
                return ResourceManager.GetString("PartnershipDissolvedByDeath", resourceCulture);
            }
        }

        internal static string PartnershipDissolvedByDeclarationOfLost
        {

            get
            {
                return ResourceManager.GetString("PartnershipDissolvedByDeclarationOfLost", resourceCulture);
            }
        }

        internal static string PartnershipDissolvedByLaw
        {

            get
            {
                return ResourceManager.GetString("PartnershipDissolvedByLaw", resourceCulture);
            }
        }

        internal static string Plausibility
        {

            get
            {
                return ResourceManager.GetString("Plausibility", resourceCulture);
            }
        }

        /// <summary>
        /// With Culture left null, reading this from a background thread uses that thread's
        /// CurrentUICulture, which can differ from the UI thread's.
        /// </summary>
        internal static string PleaseWait
        {

            get
            {
                return ResourceManager.GetString("PleaseWait", resourceCulture);
            }
        }

        internal static string ProcessingData
        {

            get
            {
                return ResourceManager.GetString("ProcessingData", resourceCulture);
            }
        }

        internal static string ReceivingData
        {

            get
            {
                return ResourceManager.GetString("ReceivingData", resourceCulture);
            }
        }

        internal static string RegisteredPartnership
        {

            get
            {
                return ResourceManager.GetString("RegisteredPartnership", resourceCulture);
            }
        }

        internal static string Repartitor
        {

            get
            {
                return ResourceManager.GetString("Repartitor", resourceCulture);
            }
        }

        internal static string RequestDate
        {

            get
            {
                return ResourceManager.GetString("RequestDate", resourceCulture);
            }
        }

        /// <summary>
        /// RequestId and ResponseId are separate keys from SubstitutionRequestId and
        /// SubstitutionResponseId further down.
        /// </summary>
        internal static string RequestId
        {

            get
            {
                return ResourceManager.GetString("RequestId", resourceCulture);
            }
        }

        internal static string ResponseDate
        {

            get
            {
                return ResourceManager.GetString("ResponseDate", resourceCulture);
            }
        }

        internal static string ResponseId
        {

            get
            {
                return ResourceManager.GetString("ResponseId", resourceCulture);
            }
        }

        internal static string SendingData
        {

            get
            {
                return ResourceManager.GetString("SendingData", resourceCulture);
            }
        }

        internal static string Separated
        {

            get
            {
                return ResourceManager.GetString("Separated", resourceCulture);
            }
        }

        /// <summary>
        /// The Show keys each resolve independently. Adding a translation for one changes nothing
        /// for the others.
        /// </summary>
        internal static string ShowEmployeeNotifications
        {

            get
            {
                return ResourceManager.GetString("ShowEmployeeNotifications", resourceCulture);
            }
        }

        internal static string ShowEmployees
        {

            get
            {
                return ResourceManager.GetString("ShowEmployees", resourceCulture);
            }
        }

        internal static string ShowLppCodes
        {

            get
            {
                return ResourceManager.GetString("ShowLppCodes", resourceCulture);
            }
        }

        internal static string ShowLppContributions
        {

            get
            {
                return ResourceManager.GetString("ShowLppContributions", resourceCulture);
            }
        }

        internal static string ShowNotifications
        {

            get
            {
                return ResourceManager.GetString("ShowNotifications", resourceCulture);
            }
        }

        internal static string ShowRequest
        {

            get
            {
                return ResourceManager.GetString("ShowRequest", resourceCulture);
            }
        }

        internal static string ShowResponse
        {

            get
            {
                return ResourceManager.GetString("ShowResponse", resourceCulture);
            }
        }

        internal static string Single
        {

            get
            {
                return ResourceManager.GetString("Single", resourceCulture);
            }
        }

        internal static string SocialInsuranceId
        {

            get
            {
                return ResourceManager.GetString("SocialInsuranceId", resourceCulture);
            }
        }

        internal static string SpecialInformations
        {

            get
            {
                return ResourceManager.GetString("SpecialInformations", resourceCulture);
            }
        }

        /// <summary>
        /// CaseDataUserControl.InitializeStartTime reads this as the label of the start row. The
        /// value there is the case's StartTime converted with ToString.
        /// </summary>
        internal static string StartDate
        {

            get
            {
                return ResourceManager.GetString("StartDate", resourceCulture);
            }
        }

        /// <summary>
        /// Labels the state row that CaseDataUserControl adds with an empty value and later fills
        /// through UpdateState.
        /// </summary>
        internal static string State
        {

            get
            {
                return ResourceManager.GetString("State", resourceCulture);
            }
        }

        internal static string StillProcessing
        {

            get
            {
                return ResourceManager.GetString("StillProcessing", resourceCulture);
            }
        }

        internal static string Substituted
        {

            get
            {
                return ResourceManager.GetString("Substituted", resourceCulture);
            }
        }

        /// <summary>
        /// CaseDataUserControl reads this label only when the request's Substitution and its
        /// RequestId are both non-null. The response id label follows the same rule with
        /// ResponseId.
        /// </summary>
        internal static string SubstitutionRequestId
        {

            get
            {
                return ResourceManager.GetString("SubstitutionRequestId", resourceCulture);
            }
        }

        internal static string SubstitutionResponseId
        {

            get
            {
                return ResourceManager.GetString("SubstitutionResponseId", resourceCulture);
            }
        }

        internal static string Success
        {

            get
            {
                return ResourceManager.GetString("Success", resourceCulture);
            }
        }

        /// <summary>
        /// Keys are found by name, not by their position in the resource file, so where an entry
        /// sits there has no effect on lookup.
        /// </summary>
        internal static string BrirelioDeclarationId
        {

            get
            {
                return ResourceManager.GetString("BrirelioDeclarationId", resourceCulture);
            }
        }

        internal static string BrirelioRequestId
        {

            get
            {
                return ResourceManager.GetString("BrirelioRequestId", resourceCulture);
            }
        }

        internal static string Transcription
        {

            get
            {
                return ResourceManager.GetString("Transcription", resourceCulture);
            }
        }

        internal static string TwoWayPivDeclarationCase
        {

            get
            {
                return ResourceManager.GetString("TwoWayPivDeclarationCase", resourceCulture);
            }
        }

        internal static string TwoWaySynchronizationCase
        {

            get
            {
                return ResourceManager.GetString("TwoWaySynchronizationCase", resourceCulture);
            }
        }

        internal static string Unknown
        {

            get
            {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }

        internal static string UploadStatus
        {

            get
            {
                return ResourceManager.GetString("UploadStatus", resourceCulture);
            }
        }

        internal static string Validity
        {

            get
            {
                return ResourceManager.GetString("Validity", resourceCulture);
            }
        }

        internal static string WaitingForProcessing
        {

            get
            {
                return ResourceManager.GetString("WaitingForProcessing", resourceCulture);
            }
        }

        internal static string Warning
        {

            get
            {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }

        internal static string Windowed
        {

            get
            {
                return ResourceManager.GetString("Windowed", resourceCulture);
            }
        }

        /// <summary>
        /// Each read returns the current text, but a title assigned from it does not update by
        /// itself when Culture changes. The caller has to assign it again.
        /// </summary>
        internal static string WindowTitle
        {

            get
            {
                return ResourceManager.GetString("WindowTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Last property of the class. It follows the same rules as every other: exact key match,
        /// the shared culture, and null when the key is missing.
        /// </summary>
        internal static string Yes
        {

            get
            {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
