/*
 * Lets the user confirm creating a new case from an upload request and, for declaration types,
 * pick an existing compatible case for the new one to substitute. The constructor stores its
 * inputs and builds the designer controls, then InitializeDynamicComponent filters the manager's
 * cases into the table, fills the labels and sets the enabled states. Checkbox and table selection
 * events re-evaluate whether Create is enabled. Create wraps, in one action run through
 * ErrorManager.ExecuteAsynchronouslyLogAndWarn, the steps: resolve the substitution, create the
 * case through the manager, run its first action, notify the substituted case and clear both
 * caches. The form closes only when error is still false after that call returns.
 */
using Quanotra.Brirelio3.Engine;
using Quanotra.Brirelio3.Engine.Case;
using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.Engine.Message;
using Quanotra.Brirelio3.Gui.UserControls;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Message = Quanotra.Brirelio3.Engine.Data.Message;

namespace Quanotra.Brirelio3.Gui.Forms
{
    public partial class CaseCreationForm : Form
    {
        /// <summary>
        /// uploadRequest must match caseType: SalaryDeclarationRequest for the declaration types,
        /// ContractSynchronizationRequest for TwoWayPivSynchronizationCase; CreateCase casts it and throws on a
        /// mismatch. The request must also have exactly one end receiver.
        /// </summary>
        public CaseCreationForm(BrirelioEngine engine, BrirelioCaseManager manager, AbstractUploadRequest uploadRequest, CaseType caseType, FileInfo originalInputFile)
        {
            this.engine = engine;
            this.manager = manager;
            this.uploadRequest = uploadRequest;
            this.caseType = caseType;
            this.originalInputFile = originalInputFile;
            this.InitializeComponent();
            // Must follow InitializeComponent, because it writes to the designer-created controls,
            // and the field assignments, because filtering reads caseType and uploadRequest.
            this.InitializeDynamicComponent(manager.GetCases());
        }

        /// <summary>
        /// Substitution stays unavailable for synchronization cases and when no candidate exists;
        /// in those cases the table is not filled and the selection handler is not attached.
        /// </summary>
        public void InitializeDynamicComponent(System.Collections.Generic.IEnumerable<AbstractCase> cases)
        {
            if (caseType != CaseType.TwoWayPivSynchronizationCase)
            {
                // ToList runs the lazy query once, so Count and the table assignment see the same
                // candidates.
                var substitutionCases = GetCasesForSubstitution(cases).ToList();
                if (substitutionCases.Count == 0)
                {
                    // We cannot substitute cases.
                    this.checkBoxSubstitutionEnabled.Enabled = false;
                }
                else
                {
                    this.caseTableUserControl1.Cases = substitutionCases;
                    this.caseTableUserControl1.SelectionChanged += this.HandleSelectionChangedOnCaseTableUserControl;
                }
            }
            else
            {
                // We cannot substitute synchronization cases
                this.checkBoxSubstitutionEnabled.Enabled = false;
            }
            // The designer sets no Checked value, so the checkbox starts unchecked: the table
            // starts disabled and Create starts enabled.
            this.UpdateTexts();
            this.UpdateButtonEnabledState();
            this.UpdateCaseTableUserControlEnabledState();
        }

        /// <summary>
        /// Returns cases which are compatible with the chosen case type, end receiver, and state of the case.
        /// </summary>
        private System.Collections.Generic.IEnumerable<AbstractCase> GetCasesForSubstitution(System.Collections.Generic.IEnumerable<AbstractCase> cases)
        {
            // Filters by case type, then state, then end receiver. GetEndReceivers().Single() is
            // evaluated for each case that passes the first two filters and throws unless the
            // request has exactly one end receiver. Example: with end receiver R, a same-type case
            // in a valid state for R is kept, while one of another type or receiver is dropped.
            return cases
                .Where(c => c.Type == this.caseType)
                .Where(c => this.IsStateCompatibleForSubstitution(c))
                .Select(c => new { c, endReceiver = this.uploadRequest.GetEndReceivers().Single() })
                .Where(c => c.c.EndReceiver.Equals(c.endReceiver))
                .Select(c => c.c)
                ;
        }

        /// <summary>
        /// Each declaration type checks its own state; TwoWayPivSynchronizationCase is never a candidate, and an
        /// unknown type throws.
        /// </summary>
        private bool IsStateCompatibleForSubstitution(AbstractCase brirelioCase)
        {
            // Each cast relies on Type matching the case's concrete class; a mismatch throws
            // InvalidCastException.
            switch (brirelioCase.Type)
            {
                case CaseType.EivDeclarationCase:
                    return ((EivDeclarationCase)brirelioCase).IsStateValidForSubstitution();
                case CaseType.OneWayPivDeclarationCase:
                    return ((OneWayPivDeclarationCase)brirelioCase).IsStateValidForSubstitution();
                case CaseType.TwoWayPivDeclarationCase:
                    return ((TwoWayPivDeclarationCase)brirelioCase).IsStateValidForSubstitution();
                case CaseType.TwoWayPivSynchronizationCase:
                    return false;
                default:
                    throw new NotImplementedException();
            }
        }

        private void HandleCheckedChangedOnCheckBoxSubstitution(object sender, EventArgs e)
        {
            this.UpdateCaseTableUserControlEnabledState();
            this.UpdateButtonEnabledState();
        }

        private void HandleSelectionChangedOnCaseTableUserControl(object sender, EventArgs e)
        {
            this.UpdateButtonEnabledState();
        }

        private void UpdateTexts()
        {
            var caseTypeString = TextGenerator.GetCaseTypeString(this.caseType);
            this.labeledValueUserControlCaseType.Value = caseTypeString;

            // Runs for every case type, including synchronization, so any request reaching this
            // form needs exactly one end receiver or Single throws here.
            var endReceiver = this.uploadRequest.GetEndReceivers().Single();
            var endReceiverText = TextGenerator.GetEndReceiverText(endReceiver);
            this.labeledValueUserControlEndReceiver.Value = endReceiverText;

            var isTestCase = this.uploadRequest.IsTestCase();
            var isTestCaseText = TextGenerator.GetYesOrNoText(isTestCase);
            this.labeledValueUserControlTestCase.Value = isTestCaseText;

            // Shown as the negation of IsCompletionUnwanted: completion unwanted gives "no" for
            // data release required.
            var isDataReleaseRequired = !this.uploadRequest.IsCompletionUnwanted();
            var isDataReleaseRequiredText = TextGenerator.GetYesOrNoText(isDataReleaseRequired);
            this.labeledValueUserControlDataReleaseRequired.Value = isDataReleaseRequiredText;
        }

        private void UpdateButtonEnabledState()
        {
            // Unchecked means a plain creation, so Create is enabled; checked requires a selected
            // case. Example: checked with no row selected gives false.
            this.buttonCreate.Enabled = this.checkBoxSubstitutionEnabled.Checked == false ? true : this.caseTableUserControl1.SelectedCase != null;
        }

        private void UpdateCaseTableUserControlEnabledState()
        {
            // The table is usable only while substitution is requested, so a stale selection is
            // not offered otherwise.
            this.caseTableUserControl1.Enabled = this.checkBoxSubstitutionEnabled.Checked;
        }

        private void HandleClickOnButtonCreate(object sender, EventArgs e)
        {
            // Captured by the lambda and set in its catch block; it decides below whether the form
            // closes.
            var error = false;

            Action action = () =>
            {
                var substitutedCase = this.GetSubstitutedCase();
                Substitution substitution = null;
                if (substitutedCase != null)
                {
                    substitution = this.GetSubstitution(substitutedCase);
                }

                AbstractCase createdCase = null;

                try
                {
                    // Order matters: the case must exist before its first action, and the old case
                    // is notified only after both succeeded, so a failure leaves it without a
                    // substitution notice.
                    createdCase = this.CreateCase(substitution);
                    this.PerformFirstActionsOnCase(createdCase);
                    if (substitutedCase != null)
                    {
                        this.NotifySubstitution(substitutedCase);
                    }
                }
                catch (Exception ex)
                {
                    error = true;
                    // If CreateCase itself threw, there is no case to mark; otherwise a
                    // timestamped log message goes to its failure file and the manager marks it as
                    // failed together with the original input file.
                    if (createdCase != null)
                    {
                        var logMessage = ErrorManager.GetLogMessage(DateTime.Now, ex);
                        createdCase.WriteFailureFile(logMessage);
                        this.manager.MarkAsFailure(createdCase, this.originalInputFile);
                    }
                    // Rethrows so the exception leaves the action and reaches
                    // ErrorManager.ExecuteAsynchronouslyLogAndWarn.
                    throw;
                }
                finally
                {
                    // Runs on success and failure alike, releasing cached data of both the new and
                    // the substituted case.
                    if (createdCase != null)
                    {
                        createdCase.ClearCache();
                    }
                    if (substitutedCase != null)
                    {
                        substitutedCase.ClearCache();
                    }
                }
            };
            
            // Picks the wait operation to match PerformFirstActionsOnCase: EIV cases generate a
            // file (Processing), every other known type uploads (Uploading).
            var operation = this.GetCaseCreationWaitOperation();

            ErrorManager.ExecuteAsynchronouslyLogAndWarn(this, action, operation);

            if (error == false)
            {
                this.Close();
            }
        }

        private WaitFormOperation GetCaseCreationWaitOperation()
        {
            switch (this.caseType)
            {
                case CaseType.EivDeclarationCase:
                    return WaitFormOperation.Processing;
                case CaseType.OneWayPivDeclarationCase:
                case CaseType.TwoWayPivDeclarationCase:
                case CaseType.TwoWayPivSynchronizationCase:
                    return WaitFormOperation.Uploading;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Null when substitution is not checked; when checked it is whatever row the table reports
        /// as selected.
        /// </summary>
        private AbstractCase GetSubstitutedCase()
        {
            AbstractCase substitutedCase = null;
            if (this.checkBoxSubstitutionEnabled.Checked)
            {
                substitutedCase = this.caseTableUserControl1.SelectedCase;
            }
            return substitutedCase;
        }

        /// <summary>
        /// For EIV the id comes from the substituted case's upload request message and the type is
        /// the literal "EIV". For both PIV declaration types, the id comes from the upload request
        /// message and originalIdType from the upload response message's Id. Synchronization cases
        /// throw.
        /// </summary>
        private Substitution GetSubstitution(AbstractCase substitutedCase)
        {
            string originalId;
            string originalIdType;

            switch (substitutedCase.Type)
            {
                case CaseType.EivDeclarationCase:
                    originalId = ((Message)substitutedCase.GetUploadRequestData()).Id;
                    originalIdType = "EIV";
                    break;
                case CaseType.OneWayPivDeclarationCase:
                case CaseType.TwoWayPivDeclarationCase:
                    var oneWayCase = (AbstractOneWayCase)substitutedCase;
                    originalId = ((Message)oneWayCase.GetUploadRequestData()).Id;
                    originalIdType = ((Message)oneWayCase.GetUploadResponseData()).Id;
                    break;
                case CaseType.TwoWayPivSynchronizationCase:
                    throw new NotImplementedException();
                default:
                    throw new NotImplementedException();
            }

            return new Substitution(originalId, originalIdType);
        }

        /// <summary>
        /// Synchronization cases ignore substitution; each branch casts uploadRequest to the
        /// request type its manager method expects.
        /// </summary>
        private AbstractCase CreateCase(Substitution substitution)
        {
            AbstractCase createdCase;
            switch (this.caseType)
            {
                case CaseType.EivDeclarationCase:
                    var eivDeclarationRequest = (SalaryDeclarationRequest)this.uploadRequest;
                    createdCase = this.manager.CreateEivDeclarationCase(this.engine, eivDeclarationRequest, substitution);
                    break;
                case CaseType.OneWayPivDeclarationCase:
                    var oneWayDeclarationRequest = (SalaryDeclarationRequest)this.uploadRequest;
                    createdCase = this.manager.CreateOnePivDeclarationCase(this.engine, oneWayDeclarationRequest, substitution);
                    break;
                case CaseType.TwoWayPivDeclarationCase:
                    var twoWayDeclarationRequest = (SalaryDeclarationRequest)this.uploadRequest;
                    createdCase = this.manager.CreateTwoWayDeclarationCase(this.engine, twoWayDeclarationRequest, substitution);
                    break;
                case CaseType.TwoWayPivSynchronizationCase:
                    var synchronizationRequest = (ContractSynchronizationRequest)this.uploadRequest;
                    createdCase = this.manager.CreateTwoWaySynchronizationCase(this.engine, synchronizationRequest);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return createdCase;
        }

        /// <summary>
        /// EIV cases only generate their file here; the other three types upload their data through
        /// the engine.
        /// </summary>
        private void PerformFirstActionsOnCase(AbstractCase abstractCase)
        {
            switch (abstractCase.Type)
            {
                case CaseType.EivDeclarationCase:
                    var eivDeclarationCase = (EivDeclarationCase)abstractCase;
                    eivDeclarationCase.GenerateEivFile(this.engine);
                    break;
                case CaseType.OneWayPivDeclarationCase:
                case CaseType.TwoWayPivDeclarationCase:
                case CaseType.TwoWayPivSynchronizationCase:
                    // TwoWayPivSynchronizationCase is also cast to AbstractOneWayCase here, so its case class
                    // must derive from it.
                    var declarationCase = (AbstractOneWayCase)abstractCase;
                    declarationCase.UploadData(engine);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        private void NotifySubstitution(AbstractCase substitutedCase)
        {
            switch (substitutedCase.Type)
            {
                case CaseType.EivDeclarationCase:
                case CaseType.OneWayPivDeclarationCase:
                case CaseType.TwoWayPivDeclarationCase:
                    substitutedCase.NotifyThatCaseHasBeenSubstituted();
                    break;
                case CaseType.TwoWayPivSynchronizationCase:
                    // Substitution is never enabled for TwoWayPivSynchronizationCase, so this is not reached
                    // through the dialog.
                    throw new InvalidOperationException();
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The designer also sets this button as CancelButton with DialogResult Cancel, so Escape
        /// behaves like this click.
        /// </summary>
        private void HandleClickOnButtonCancel(object sender, EventArgs e)
        {
            this.Close();
        }

        private void HandleFormLoad(object sender, EventArgs e)
        {
            this.caseTableUserControl1.SetColumnHeadersHeighToAutoSize();
        }



        /// <summary>
        /// Set once in the constructor; originalInputFile is used only when a created case is
        /// marked as failed.
        /// </summary>
        private readonly BrirelioEngine engine;
        private readonly BrirelioCaseManager manager;
        private readonly AbstractUploadRequest uploadRequest;
        private readonly CaseType caseType;
        private readonly FileInfo originalInputFile;
    }
}
