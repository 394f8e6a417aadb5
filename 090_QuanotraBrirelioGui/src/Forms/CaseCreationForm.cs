/*
 * Dialog that creates one new case of a given type for an upload request, optionally replacing an
 * existing case. The constructor fixes the request, its single processed receiver, the case type
 * and the input file. InitializeDynamicComponent then loads the candidate cases for replacement,
 * and the substitution checkbox and case table decide whether Create is enabled. Clicking Create
 * hands a sequence to ErrorManager with a wait indicator: build a substitution from the selected
 * case, add the case, run its first action, then notify the replaced case. On failure the new case
 * gets a failure file and is marked as failed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Quanotra.Brirelio.Engine.Case;
using Quanotra.Brirelio.Engine.Data;
using Quanotra.Brirelio.Engine;
using Quanotra.Brirelio.Gui.UserControls;
using Quanotra.Brirelio.Model;
using ISubstitution = Quanotra.Brirelio.Engine.Data.ISubstitution;
using UploadRequest = Quanotra.Brirelio.Model.UploadRequest;


namespace Quanotra.Brirelio.Gui.Forms
{
	public class CaseCreationForm : CaseForm, IWin32OwnedForm
	{
		#region Constructors

        /// <summary>
        /// Single throws unless the request reports exactly one processed receiver, so a form is
        /// bound to one receiver.
        /// </summary>
        public CaseCreationForm(BrirelioCaseManager manager, UploadRequest uploadRequest, CaseType caseType, FileInfo originalInputFile)
			: base (manager)
		{
			InitializeComponent( );

			// In design mode the form is built with no data, so only the designer-generated
			// controls are created and the readonly fields stay at their defaults.
			if (!Util.InDesignMode)
			{
				this.uploadRequest			= uploadRequest;
                this.receiver               = uploadRequest.ProcessedReceivers().Single();
				this.caseType				= caseType;
                this.originalInputFile      = originalInputFile;

				this.InitializeDynamicComponent( );
			}
		}

		#endregion


		#region Public Methods and Properties

		public UploadRequest UploadRequest
		{
			get
			{
				return this.uploadRequest;
			}
		}

		/// <summary>
		/// Recomputed on each read from the salary declaration for this form's receiver. Both the
		/// displayed period and the substitution filter use it.
		/// </summary>
		public AccountingPeriod AccountingPeriod
		{
            get
            {
                return this.uploadRequest.SalaryDeclaration.AccountingPeriod(this.receiver.ReceiverId);
            }
		}

        public Receiver Receiver
        {
            get
            {
                return this.receiver;
            }
        }

		/// <summary>
		/// Any value other than true gives false, including null if the context's type allows it.
		/// </summary>
		public bool TestCase
		{
			get
			{
				return this.uploadRequest.RequestContext.TestCase == true;
			}
		}
		
		#endregion


        #region IWin32OwnedForm Members

        /// <summary>
        /// Auto-property with no logic; whoever shows the form sets it.
        /// </summary>
        public IWin32Window Win32Owner
        {
            get;
            set;
        }

        #endregion


        #region Private Methods

		/// <summary>
		/// Must run after the fields are set, because the filter and texts read caseType, receiver
		/// and uploadRequest.
		/// </summary>
		private void InitializeDynamicComponent( )
		{
            // Synchronization cases never offer substitution, which matches NotifySubstitution
            // throwing for that type.
            if (this.caseType != CaseType.TwoWayPivSynchronizationCase)
			{
                var cases = this.CaseManager.GetCases();
                var casesForSubstitution = GetCasesForSubstitution(cases).ToList();
                
                // With no matching case the checkbox is disabled and the selection handler is
                // never attached, so the Create button depends only on the unchecked checkbox.
                if (casesForSubstitution.Count == 0)
				{
					this.checkBoxSubstitutionEnabled.Enabled = false;
				}
				else
				{
                    this.caseTableUserControl1.SetCases(casesForSubstitution);
					this.caseTableUserControl1.SelectionChanged += this.HandleSelectionChangedOnCaseTableUserControl;
				}
			}
			else
			{
                this.checkBoxSubstitutionEnabled.Enabled	= false;
			}

			// These calls set the initial state. With the checkbox unchecked, the table is
			// disabled and Create is enabled.
			this.UpdateTexts( );
			this.UpdateButtonEnabledState( );
			this.UpdateCaseTableUserControlEnabledState( );
		}

        /// <summary>
        /// A case qualifies only if all four hold: same type, a state valid for substitution, the
        /// same receiver and the same accounting period. The casts choose the IReceiver and object
        /// Equals overloads. Evaluation is deferred until the caller's ToList.
        /// </summary>
        private IEnumerable<AbstractCase> GetCasesForSubstitution(IEnumerable<AbstractCase> cases)
        {
            return cases.Where(c => c.Type == this.caseType)
                .Where(c => c.IsStateValidForSubstitution())
                .Where(c => c.Receiver.Equals((IReceiver)this.receiver))
                .Where(c => ((object)c.AccountingPeriod).Equals(this.AccountingPeriod));
        }

        #endregion

        #region Event Handling

		private void HandleFormLoad(object sender, EventArgs e)
		{
			this.caseTableUserControl1.SetColumnHeadersHeighToAutoSize( );
		}

		private void HandleSelectionChangedOnCaseTableUserControl(object sender, EventArgs e)
		{
			this.UpdateButtonEnabledState( );
		}

		private void HandleCheckedChangedOnCheckBoxSubstitution(object sender, EventArgs e)
		{
			this.UpdateCaseTableUserControlEnabledState( );
			this.UpdateButtonEnabledState( );
		}


		/// <summary>
		/// The lambda writes the captured error flag, and the form is closed only if that flag
		/// stayed false after ErrorManager returned.
		/// </summary>
		private void HandleClickOnButtonCreate(object sender, EventArgs e)
		{
            bool error = false;
            Action action = () => {
                // The substitution is built before the try. An exception here or in CreateCase
                // leaves newCase null, so no failure file is written.
                var substitutedCase = GetSubstitutedCase();
                ISubstitution substitution = null;
                if (substitutedCase != null){
                    substitution = substitutedCase.CreateSubstitution();
                }
                AbstractCase newCase = null;
                    
                // Order matters: the case must exist before its first action runs, and the
                // replaced case is notified only after both succeed.
                try {
                    newCase = CreateCase(substitution);
                    PerformFirstActionsOnCase(newCase);
                    if (substitutedCase != null) {
                        NotifySubstitution(substitutedCase);
                    }
                } 
                catch (Exception caseException) 
                {
                    // A failure file and failure mark are written only when AddCase already
                    // returned a case. The rethrow lets ErrorManager log and warn.
                    error = true;
                    if (newCase != null)
                    {
                        var log = ErrorManager.GetLogMessage(DateTime.Now, caseException);
                        newCase.WriteFailureFile(log);
                        this.CaseManager.MarkAsFailure(newCase, originalInputFile);
                    }
                    throw;
                }
                finally {
                    // Both cases' caches are cleared whether or not an error occurred.
                    if (newCase != null) 
                    {
                        newCase.ClearCache();
                    }
                    if (substitutedCase != null)
                    {
                        substitutedCase.ClearCache(); 
                    }
                }
            }; 
			
            // Called before the action runs, so an unsupported type throws here outside the
            // ErrorManager call.
            var waitFormOperation = GetCaseCreationWaitOperation();
            ErrorManager.ExecuteAsynchronouslyLogAndWarn(this, action, waitFormOperation);
            
            if (!error) 
            {
			    Close();
            }
		}

		private void HandleClickOnButtonCancel(object sender, EventArgs e)
		{
			Close();
		}

		#endregion


		#region Texts

		private void UpdateTexts( )
		{
            this.labeledValueUserControlCaseType.Value		= caseType.GetCaseTypeString();
            this.labeledValueUserControlEndReceiver.Value	= receiver.DisplayName();
            this.labeledValueUserControlTestCase.Value		= TestCase.YesOrNoText();
            this.labeledValueUserControlAccountingPeriod.Value = AccountingPeriod.ToString();
		}

		#endregion

		
		#region UpdateEnabledState

		/// <summary>
		/// Create is enabled when substitution is off, or when a case is selected. Example:
		/// checkbox checked and no selection gives false || false, so the button is disabled until
		/// a row is picked.
		/// </summary>
		private void UpdateButtonEnabledState( )
		{
			bool currentCaseSubstitutionEnabled		= !this.checkBoxSubstitutionEnabled.Checked;
			bool selectedCaseIsNotNullAndSubstitutionRequested = !(this.caseTableUserControl1.SelectedCase == null);
			this.buttonCreate.Enabled				= currentCaseSubstitutionEnabled || selectedCaseIsNotNullAndSubstitutionRequested;
		}

		/// <summary>
		/// The table is usable only while substitution is requested, so a selection cannot be made
		/// with the checkbox off.
		/// </summary>
		private void UpdateCaseTableUserControlEnabledState( )
		{
			this.caseTableUserControl1.Enabled		= this.checkBoxSubstitutionEnabled.Checked;
		}

		#endregion


        #region Private case manipulation methods.
        /// <summary>
        /// An EIV case is shown as Processing because its first action generates a file. The three
        /// PIV types are shown as Uploading because their first action uploads data.
        /// </summary>
        private WaitFormOperation GetCaseCreationWaitOperation()
        {
            switch (caseType) {
                case CaseType.EivDeclarationCase:
                    return WaitFormOperation.Processing;
    			case CaseType.OneWayPivDeclarationCase:
                case CaseType.TwoWayPivDeclarationCase:
                case CaseType.TwoWayPivSynchronizationCase:
                    return WaitFormOperation.Uploading;
                  default:
				    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Returns null when the checkbox is off, even if a row is still selected in the table.
        /// </summary>
        private AbstractCase GetSubstitutedCase()
        {
            AbstractCase substitutedCase = null;
            if (this.checkBoxSubstitutionEnabled.Checked) {
                substitutedCase = this.caseTableUserControl1.SelectedCase;										// remplacement d'un cas existant             
            }
            return substitutedCase;
        }

        private AbstractCase CreateCase(ISubstitution substitution)
        {
            return CaseManager.AddCase(caseType, DateTime.Now, uploadRequest, substitution);
        }

        /// <summary>
        /// All three PIV types are handled as AbstractOneWayCase. The cast throws if the created
        /// instance does not derive from it.
        /// </summary>
        private void PerformFirstActionsOnCase(AbstractCase abstractCase)
        {
            switch (abstractCase.Type)
            {
                case CaseType.EivDeclarationCase:
                    var eivCase = (EivDeclarationCase)abstractCase;
                    eivCase.GenerateEivFile();
                    break;
                case CaseType.OneWayPivDeclarationCase:
                case CaseType.TwoWayPivDeclarationCase:
                case CaseType.TwoWayPivSynchronizationCase:
                    var oneWayPivCase = (AbstractOneWayCase)abstractCase;
                    oneWayPivCase.UploadData();
                    break;
                default:
				     throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Replacing a synchronization case is rejected with InvalidOperationException. Any type
        /// not listed throws NotSupportedException.
        /// </summary>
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
                    throw new InvalidOperationException();

                default:
                    throw new NotSupportedException();
            }
        }

        #endregion


		#region Designer

		/// <summary>
		/// Standard designer disposal: components is only non-null if the designer added
		/// container-owned components.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose( );
			}
			base.Dispose (disposing);
		}

		private void InitializeComponent( )
		{
			var resources = new ComponentResourceManager (typeof (CaseCreationForm));
			this.buttonCancel = new Button( );
			this.buttonCreate = new Button( );
			this.checkBoxSubstitutionEnabled = new CheckBox( );
			this.caseTableUserControl1 = new CaseTableUserControl( );
			this.labeledValueUserControlTestCase = new LabeledValueUserControl( );
			this.labeledValueUserControlEndReceiver = new LabeledValueUserControl( );
			this.labeledValueUserControlCaseType = new LabeledValueUserControl( );
			this.labeledValueUserControlAccountingPeriod = new LabeledValueUserControl( );
			this.SuspendLayout( );
			// 
			// buttonCancel
			// 
			resources.ApplyResources (this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += this.HandleClickOnButtonCancel;
			// 
			// buttonCreate
			// 
			resources.ApplyResources (this.buttonCreate, "buttonCreate");
			this.buttonCreate.Name = "buttonCreate";
			this.buttonCreate.UseVisualStyleBackColor = true;
			this.buttonCreate.Click += this.HandleClickOnButtonCreate;
			// 
			// checkBoxSubstitutionEnabled
			// 
			resources.ApplyResources (this.checkBoxSubstitutionEnabled, "checkBoxSubstitutionEnabled");
			this.checkBoxSubstitutionEnabled.Name = "checkBoxSubstitutionEnabled";
			this.checkBoxSubstitutionEnabled.UseVisualStyleBackColor = true;
			this.checkBoxSubstitutionEnabled.CheckedChanged += this.HandleCheckedChangedOnCheckBoxSubstitution;
			// 
			// caseTableUserControl1
			// 
			resources.ApplyResources (this.caseTableUserControl1, "caseTableUserControl1");
			this.caseTableUserControl1.BorderStyle = BorderStyle.FixedSingle;
			this.caseTableUserControl1.Name = "caseTableUserControl1";
			// 
			// labeledValueUserControlTestCase
			// 
			resources.ApplyResources (this.labeledValueUserControlTestCase, "labeledValueUserControlTestCase");
			this.labeledValueUserControlTestCase.Name = "labeledValueUserControlTestCase";
			// 
			// labeledValueUserControlEndReceiver
			// 
			resources.ApplyResources (this.labeledValueUserControlEndReceiver, "labeledValueUserControlEndReceiver");
			this.labeledValueUserControlEndReceiver.Name = "labeledValueUserControlEndReceiver";
			// 
			// labeledValueUserControlCaseType
			// 
			resources.ApplyResources (this.labeledValueUserControlCaseType, "labeledValueUserControlCaseType");
			this.labeledValueUserControlCaseType.Name = "labeledValueUserControlCaseType";
			// 
			// labeledValueUserControlAccountingPeriod
			// 
			resources.ApplyResources (this.labeledValueUserControlAccountingPeriod, "labeledValueUserControlAccountingPeriod");
			this.labeledValueUserControlAccountingPeriod.Name = "labeledValueUserControlAccountingPeriod";
			// 
			// CaseCreationForm
			// 
			resources.ApplyResources (this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add (this.labeledValueUserControlAccountingPeriod);
			this.Controls.Add (this.caseTableUserControl1);
			this.Controls.Add (this.checkBoxSubstitutionEnabled);
			this.Controls.Add (this.labeledValueUserControlTestCase);
			this.Controls.Add (this.labeledValueUserControlEndReceiver);
			this.Controls.Add (this.labeledValueUserControlCaseType);
			this.Controls.Add (this.buttonCreate);
			this.Controls.Add (this.buttonCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CaseCreationForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += this.HandleFormLoad;
			this.ResumeLayout (false);
			this.PerformLayout( );
		}

		#endregion


		#region Fields

		/// <summary>
		/// Set only in the constructor. They stay default in design mode.
		/// </summary>
		private readonly UploadRequest			uploadRequest;
		private readonly Receiver				receiver;
		private readonly CaseType				caseType;
		private readonly FileInfo				originalInputFile;

		private IContainer						components;
		private Button							buttonCancel;
		private Button							buttonCreate;
		private LabeledValueUserControl			labeledValueUserControlCaseType;
		private LabeledValueUserControl			labeledValueUserControlEndReceiver;
		private LabeledValueUserControl			labeledValueUserControlTestCase;
		private CheckBox						checkBoxSubstitutionEnabled;
		private CaseTableUserControl			caseTableUserControl1;
		private LabeledValueUserControl			labeledValueUserControlAccountingPeriod;

		#endregion
    }
}
