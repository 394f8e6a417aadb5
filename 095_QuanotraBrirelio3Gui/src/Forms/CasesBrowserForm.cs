/*
 * Shows the manager's cases in a table and, when the selection changes, loads the selected case on
 * a background thread while a marquee progress bar fills the bottom panel, then replaces the bar
 * with a control matching the case type. At most one loader thread is started at a time, because
 * loaderThread is the gate: a selection made during a load only updates selectedCase. The loader
 * posts its result to the UI thread with BeginInvoke, where the completion handler either shows
 * the case, starts loading the newer selection, or reports the failure and reloads the case list.
 * The closing flag keeps the thread from posting once the form starts closing.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Quanotra.Brirelio3.Engine;
using Quanotra.Brirelio3.Engine.Case;
using Quanotra.Brirelio3.Gui.UserControls;

namespace Quanotra.Brirelio3.Gui.Forms
{
    /// <summary>
    /// The cases manager GUI.
    /// </summary>
    public partial class CasesBrowserForm : Form
    {
        private readonly BrirelioEngine                  engine;
        private readonly BrirelioCaseManager             manager;
        
        /// <summary>
        /// Latest selection in the table; during a load it can differ from the case the running
        /// thread is loading.
        /// </summary>
        private AbstractCase                             selectedCase;
        /// <summary>
        /// Non-null from the moment a load starts until its completion handler finishes on the UI
        /// thread; selection handling checks it to decide whether a load is running.
        /// </summary>
        private Thread                                   loaderThread;
        /// <summary>
        /// Set on the UI thread when closing begins and read by the loader thread before it posts
        /// its result.
        /// </summary>
        private bool                                     closing;

        #region Public Methods
        public CasesBrowserForm(BrirelioEngine engine, BrirelioCaseManager manager)
        {
            this.engine   = engine;
            this.manager  = manager;

            // Must run first: InitializeDynamicComponents uses caseTableUserControl1, which is
            // created here.
            this.InitializeComponent();
            this.InitializeDynamicComponents();
        }

        public void InitializeDynamicComponents()
        {
            this.caseTableUserControl1.Cases = this.manager.GetCases();
            this.caseTableUserControl1.SelectionChanged += this.HandleSelectionChangedOnCaseTableUserControl1;
        }

        /// <summary>
        /// The case controls receive this form in their constructors, so they can push changed case
        /// data back into the table through here.
        /// </summary>
        public void UpdateCaseData(AbstractCase brirelioCase)
        {
            this.caseTableUserControl1.UpdateCaseData(brirelioCase);
        }
        #endregion

        #region GUI Event Handlers
        private void HandleFormLoad(object sender, EventArgs e)
        {
            this.caseTableUserControl1.SetColumnHeadersHeighToAutoSize();
        }

        private void HandleClickOnMenuAdvanced(object sender, EventArgs e)
        {
            using (var advancedForm = new AdvancedForm(this.engine, this.manager))
            {
                advancedForm.ShowDialog(this);
            }
        }

        private void HandleClickOnMenuAbout(object sender, EventArgs e)
        {
            using (var aboutForm = new AboutForm())
            {
                aboutForm.ShowDialog(this);
            }
        }

        private void HandleClickOnMenuClose(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Returning true marks Escape as handled, so it is not passed on to the focused
            // control.
            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        
        private void HandleClosing(object sender, FormClosingEventArgs e)
        {
            this.closing = true;
        }

        /// <summary>
        /// With no load running, clear the panel and drop the previous case's cache, then start
        /// loading the new one. During a load only selectedCase changes. Example: select A (load
        /// starts), then B, then C before A ends; when A finishes, the completion handler sees C
        /// selected, clears A's cache and loads C, so B is never loaded.
        /// </summary>
        private void HandleSelectionChangedOnCaseTableUserControl1(object sender, EventArgs e)
        {
            if (this.loaderThread == null)
            {
                this.RemoveControlsFromBottomPanel();
            }
            if ((this.selectedCase != null) && (this.loaderThread == null))
            {
                this.selectedCase.ClearCache();
            }

            this.selectedCase = this.caseTableUserControl1.SelectedCase;

            var brirelioCase = this.selectedCase;
            if ((brirelioCase != null) && (this.loaderThread == null))
            {

                this.AddProgressBarToBottomPanel();
                this.loaderThread = this.CreateLoaderThread(brirelioCase);
                this.loaderThread.Start();
            }
        }
        #endregion

        #region Automatic Private Methods For Events Management
        private Thread CreateLoaderThread(AbstractCase brirelioCase)
        {
            // A failed load clears the case's cache. The result goes to the UI thread through
            // BeginInvoke, so the completion handler may touch controls and fields.
            return new Thread(() =>
            {
                Exception  exceptionThrown = null;
                try
                {
                    brirelioCase.Load();
                }
                catch (Exception exception)
                {
                    exceptionThrown = exception;
                    brirelioCase.ClearCache();
                }
                finally
                {
                    if (!this.closing)
                    {
                        try
                        {
                            this.BeginInvoke((Action) (() => this.HandleLoaderThreadHasFinished(brirelioCase, exceptionThrown)));
                        }
                        catch (InvalidOperationException)
                        {
                            // The form closed after the check; there is nothing left to report to.
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Always runs on the UI thread, posted by the loader thread after its load ends.
        /// </summary>
        private void HandleLoaderThreadHasFinished(AbstractCase brirelioCase, Exception exceptionThrown)
        {
            if (exceptionThrown != null)
            {
                // On failure the case is passed to MarAsCorrupted and the table gets a fresh list
                // from the manager.
                ErrorManager.LogAndWarn(this, exceptionThrown);
                this.RemoveControlsFromBottomPanel();
                this.loaderThread = null;
                this.manager.MarAsCorrupted(brirelioCase);
                this.caseTableUserControl1.Cases = this.manager.GetCases();
            }
            else if (this.selectedCase == brirelioCase)
            {
                this.RemoveControlsFromBottomPanel();
                this.AddCaseControlToBottomPanel(brirelioCase);
                this.loaderThread = null;
            }
            else
            {
                // The user moved on during the load, so this case's data is dropped; the progress
                // bar stays while the current selection loads.
                brirelioCase.ClearCache();
                // The thread has already posted this call, so it is at most finishing its finally
                // block.
                this.loaderThread.Join();
                if (this.selectedCase == null)
                {
                    this.RemoveControlsFromBottomPanel();
                    this.loaderThread = null;
                }
                else
                {
                    this.loaderThread = this.CreateLoaderThread(this.selectedCase);
                    this.loaderThread.Start();
                }
            }
        }

        private void RemoveControlsFromBottomPanel()
        {
            var controls = this.splitContainerCases.Panel2.Controls;
            if (controls.Count > 0)
            {
                // Disposables are collected before Clear, since Clear removes the controls without
                // disposing them.
                var disposables = controls.OfType<IDisposable>().ToList();                         
                controls.Clear();
                foreach (var disposable in disposables)
                {
                    disposable.Dispose();
                }
            }            
            this.splitContainerCases.Panel2.Refresh();
        }
       
        private void AddProgressBarToBottomPanel()
        {
            var progressBar = new ProgressBar
                              {
                                  Anchor = AnchorStyles.None,
                                  Dock   = DockStyle.None,
                                  Style  = ProgressBarStyle.Marquee
                              };
            // Centres the bar: a 400-pixel-wide panel and a 100-pixel bar give Left = (400 - 100)
            // / 2 = 150.
            progressBar.Left = (this.splitContainerCases.Panel2.Width  - progressBar.Width)  / 2;
            progressBar.Top  = (this.splitContainerCases.Panel2.Height - progressBar.Height) / 2;
            this.splitContainerCases.Panel2.Controls.Add(progressBar);
        }

        private void AddCaseControlToBottomPanel(AbstractCase brirelioCase)
        {
            var userControl    = this.GetUserControl(brirelioCase);
            // The control can't shrink below its layout size and, anchored only to the top, is not
            // stretched across the panel.
            userControl.MinimumSize = userControl.PreferredSize;
            userControl.Anchor = AnchorStyles.Top;
            userControl.Left = (this.splitContainerCases.Panel2.Width  - userControl.Width)  / 2;
            this.splitContainerCases.Panel2.Controls.Add(userControl);
        }

        /// <summary>
        /// Each CaseType maps to its own control; the two-way controls also get the engine and
        /// manager. An unhandled type throws NotSupportedException inside the completion handler.
        /// </summary>
        private UserControl GetUserControl(AbstractCase abstractCase)
        {
            switch (abstractCase.Type)
            {
                case CaseType.EivDeclarationCase:
                {
                    var eivCase = (EivDeclarationCase) abstractCase;
                    return new EivDeclarationCaseControl(this, eivCase);
                }
                case CaseType.OneWayPivDeclarationCase:
                {
                    var oneWayPivCase = (OneWayPivDeclarationCase) abstractCase;
                    return new OneWayPivDeclarationCaseControl(this, oneWayPivCase);
                }
                case CaseType.TwoWayPivDeclarationCase:
                {
                    var twoWayPivCase = (TwoWayPivDeclarationCase)abstractCase;
                    return new TwoWayPivDeclarationCaseControl(this, this.engine, this.manager, twoWayPivCase);
                }
                case CaseType.TwoWayPivSynchronizationCase:
                {
                    var twoWayPivSynchronizationCase = (TwoWayPivSynchronizationCase)abstractCase;
                    return new TwoWayPivSynchronizationCaseControl(this, this.engine, this.manager, twoWayPivSynchronizationCase);
                }
                default:
                    throw new NotSupportedException();
            }
        }
        #endregion
    }
}
