/*
 * A window that lists cases in a table and, when one is selected, loads it on a background thread
 * before showing its details and a command bar with data-release links. A selection change
 * disables the command bar and details panel, shows a marquee progress bar and starts a loader
 * thread only if none is running. The thread posts its result back to the UI thread with
 * BeginInvoke. If the selection moved during the load, the finished handler starts a new load for
 * the current selection. The handlers share the fields selectedCase, loaderThread and closing.
 */
using Quanotra.Brirelio.Engine.Case;
using Quanotra.Brirelio.Gui.Resources;
using Quanotra.Brirelio.Gui.UserControls;
using Quanotra.Brirelio.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Quanotra.Brirelio.Gui.Forms
{


	#region CasesBrowserForm Class


	public partial class CasesBrowserForm : CaseForm, IWin32OwnedForm

	#endregion

	#region Constructor


	{

	public CasesBrowserForm(BrirelioCaseManager manager)
		: base(manager)
	{
		this.InitializeComponent();

		// In design mode the table is not filled from CaseManager and the selection handler is not
		// attached.
		if (!Util.InDesignMode)
		{
			InitializeDynamicComponent();
		}
	}

	#endregion

	#region IWin32OwnedForm Members

	public IWin32Window Win32Owner
	{
		get;
		set;
	}

	#endregion

	#region CaseForm Members

	protected override void OnCaseChanged(AbstractCase useCase, CaseChangedEventArgs e)
	{
		base.OnCaseChanged(useCase, e);

		// A new exception on a case writes a timestamped log message to its failure file, marks
		// the case as failed with no original input file and reloads the table.
		if (e.PropertyName == "Exception")
		{
			var exception = useCase.Exception;
			if (exception != null)
			{
				var message = ErrorManager.GetLogMessage(DateTime.Now, exception);
				useCase.WriteFailureFile(message);
				CaseManager.MarkAsFailure(useCase, originalInputFile: null);
				caseTableUserControl1.SetCases(CaseManager.GetCases());
			}
		}
		else
		{
			// The command bar is rebuilt only for the selected case, and only past
			// InitialState. Links then come from the event's upload status.
			if (useCase == this.selectedCase && e.CurrentState > CaseState.InitialState)
			{
				UpdateCommandBar(useCase, e);
			}

			// This applies to any case reaching DataReleased, not only the selected one, and only
			// when Win32Owner has been set.
			if (e.CurrentState == CaseState.DataReleased && this.Win32Owner != null)
			{
				this.Close();
			}
		}	
	}

	protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
	{
		// Escape closes the form whichever control has focus; returning true marks the key as
		// handled.
		if (keyData == Keys.Escape)
		{
			this.Close();
			return true;
		}

		return base.ProcessCmdKey(ref msg, keyData);
	}

	#endregion

	#region Private Methods

	private void InitializeDynamicComponent()
	{
		this.caseTableUserControl1.SetCases(this.CaseManager.GetCases());
		this.caseTableUserControl1.SelectionChanged += this.HandleSelectionChangedOnCaseTableUserControl1;
	}

	/// <summary>
	/// One-way cases are ignored, and with no two-way cases All yields true.
	/// </summary>
	private bool AllCasesIntegrated()
	{
		return this
			.CaseManager
			.GetCases()
			.OfType<AbstractTwoWayCase>()
            .All(c => c.CurrentState >= CaseState.DataReleased);
	}

	private void HandleFormLoad(object sender, EventArgs e)
	{
		this.caseTableUserControl1.SetColumnHeadersHeighToAutoSize();
	}

	private void HandleClickOnMenuAdvanced(object sender, EventArgs e)
	{
		using (var form = new AdvancedForm(this.CaseManager))
		{
			form.ShowDialog(owner: this);
		}
	}

	private void HandleClickOnMenuAbout(object sender, EventArgs e)
	{
		using (var about = new AboutForm())
		{
			about.ShowDialog(owner: this);
		}
	}

	private void HandleClickOnMenuClose(object sender, EventArgs e)
	{
		this.Close();
	}

	private void HandleClosing(object sender, FormClosingEventArgs e)
	{
		// Each descendant that implements IDisposable is disposed. Then closing is set, so a
		// loader thread that finishes later will not post back to the form.
		foreach (var disposable in this.Descendants().OfType<IDisposable>())
		{
			disposable.Dispose();
		}

		this.closing = true;
	}

	# region HandleSelectionChangedOnCaseTableUserControl1

	/// <summary>
	/// While a load is running only selectedCase is updated. Example: select A, and a thread loads
	/// A; select B meanwhile, and no thread starts; when A finishes, selectedCase is B, so A's
	/// cache is cleared and B is loaded.
	/// </summary>
	private void HandleSelectionChangedOnCaseTableUserControl1(object sender, EventArgs e)
	{
		Trace.WriteLine(String.Format("CasesBrowserForm.SelectionChanged.Begin(loaderThread = {0})", this.loaderThread == null ? 0 : this.loaderThread.ManagedThreadId));

		if (this.loaderThread == null)
		{
			this.commandBarStackPanel.Enabled = false;
			this.splitContainerCases.Panel2.Enabled = false;
		}

		// With a load running, the finished handler clears the loaded case's cache instead.
		if (this.selectedCase != null && this.loaderThread == null)
		{
			this.selectedCase.ClearCache();
		}

		this.selectedCase = this.caseTableUserControl1.SelectedCase;

		var useCase = this.selectedCase;

		if (useCase != null && this.loaderThread == null)
		{
			this.AddProgressBarToDetailsPanel();
			this.loaderThread = this.CreateLoaderThread(useCase);
			Trace.WriteLine(String.Format("CasesBrowserForm.SelectionChanged.Start(loaderThread = {0})", this.loaderThread == null ? 0 : this.loaderThread.ManagedThreadId));
			this.loaderThread.Start();
		}

		Trace.WriteLine(String.Format("CasesBrowserForm.SelectionChanged.End(loaderThread = {0})", this.loaderThread == null ? 0 : this.loaderThread.ManagedThreadId));
	}

	#endregion

	private void HandleCommandBarResize(object sender, EventArgs e)
	{
		foreach (var control in this.commandParPanel.Controls.Cast<Control>())
		{
			// Centers each control horizontally: a panel 300 wide and a control 100 wide give Left
			// = 100.
			control.Left = (this.commandParPanel.Width - control.Width) / 2;
			Trace.WriteLine(String.Format("CasesBrowserForm.CommandBarResize(left = {0})", control.Left));
		}
	}

	private void RemoveCommandBar()
	{
		var controls = this.commandBarStackPanel.Controls;

		if (controls.Count > 0)
		{
			// The disposables are copied to a list first because Clear empties the collection they
			// come from; they are disposed after removal.
			var disposables = controls
				.OfType<IDisposable>()
				.ToList();

			controls.Clear();

			foreach (var disposable in disposables)
			{
				disposable.Dispose();
			}

			this.commandBarStackPanel.Refresh();
		}
	}

	/// <summary>
	/// No event exists here, so links come from the case itself; they are added before the command
	/// bar, which puts them ahead of it in the flow panel.
	/// </summary>
	private void AddCommandBar(AbstractCase useCase)
	{
		foreach (var control in GetDataReleaseControl(useCase, null))
        {
			this.commandBarStackPanel.Controls.Add(control);
        }

        {
			var control = this.GetCommandBar(useCase);
			this.commandBarStackPanel.Controls.Add(control);
		}
	}

	/// <summary>
	/// Uses the event's UploadStatusResponse directly; when it is null, only the command bar is
	/// added.
	/// </summary>
	private void UpdateCommandBar(AbstractCase useCase, CaseChangedEventArgs e)
	{
		this.RemoveCommandBar();

        foreach (var control in GetDataReleaseControl(e.UploadStatusResponse))
        {
			this.commandBarStackPanel.Controls.Add(control);
        }

        {
			var control = this.GetCommandBar(useCase);
			this.commandBarStackPanel.Controls.Add(control);
		}
	}

    private IEnumerable<Control> GetDataReleaseControl(AbstractCase useCase, CaseChangedEventArgs e)
    {
        return this.GetDataReleaseControl(this.GetStatusResponse(useCase, e));
    }

    /// <summary>
    /// An event's response takes precedence. Otherwise only a one-way case supplies its stored
    /// response, and any other case gives null.
    /// </summary>
    private UploadStatusResponse GetStatusResponse(AbstractCase useCase, CaseChangedEventArgs e)
    {
        if (e != null)
		{
			return e.UploadStatusResponse;
		}

		if (useCase is AbstractOneWayCase)
		{
			return (useCase as AbstractOneWayCase).UploadStatusResponse;
		}

		return null;
	}

    private IEnumerable<Control> GetDataReleaseControl(UploadStatusResponse response)
	{
		if (response != null)
		{
			// Produces one hyperlink control per completion login info, lazily, so the controls
			// are created as the caller adds them.
			foreach (var control in response.CompletionLoginInfos.Select(info => this.GetDataReleaseControl(info)))
			{
				yield return control;
			}
		}
	}

    private Control GetDataReleaseControl(ICompletionLoginInformation info)
    {
		// The link shows the completion URI in absolute form and its expiry date, labelled with
		// the DataRelease resource text.
		var url = info.GetCompletionUri().AbsoluteUri;
		var expiryDate = info.Completion.ExpiryDate;

        return new HyperLinkUserControl() {
			Url = url,
			ExpiryDate = expiryDate,
			UrlText = Texts.DataRelease
		};
	}

	private void RemoveDetailsPanel()
	{
		var controls = this.splitContainerCases.Panel2.Controls;

		if (controls.Count > 0)
		{
			var disposables = controls
				.OfType<IDisposable>()
				.ToList();

			controls.Clear();

			foreach (var disposable in disposables)
			{
				disposable.Dispose();
			}
		}

		// Refreshes even when the panel was already empty.
		this.splitContainerCases.Panel2.Refresh();
	}

	private void AddProgressBarToDetailsPanel()
	{
		var progressBar = new System.Windows.Forms.ProgressBar()
		{ 
			Anchor = AnchorStyles.None,
			Dock = DockStyle.None,
			Style = ProgressBarStyle.Marquee
		};

		// Centers the bar in Panel2 at the time it is added; Anchor None keeps its relative
		// position when the panel is resized.
		progressBar.Left = (this.splitContainerCases.Panel2.Width - progressBar.Width) / 2;
		progressBar.Top = (this.splitContainerCases.Panel2.Height - progressBar.Height) / 2;

		this.splitContainerCases.Panel2.Controls.Add(progressBar);
	}

	private void AddCaseToDetailsPanel(AbstractCase useCase)
	{
		var control = this.GetCaseDetailsControl(useCase);

		control.Anchor = AnchorStyles.Top;
		// The minimum size is pinned to the preferred size, so the details control does not shrink
		// below its natural layout.
		control.MinimumSize = control.PreferredSize;

		this.splitContainerCases.Panel2.Controls.Add(control);
    }

    private Thread CreateLoaderThread(AbstractCase useCase)
	{
		// Any exception from Load is caught, and the case's cache is cleared. The finally block
		// always queues the result to the UI thread unless the form is closing.
		return new Thread(
			() =>
			{
				Exception exceptionThrown = null;

				try
				{
					useCase.Load();
				}
				catch (Exception exception)
				{
					exceptionThrown = exception;
					useCase.ClearCache();
				}
				finally
				{
					Action handler = () => HandleLoaderThreadHasFinished(useCase, exceptionThrown);

					if (!this.closing)
					{
						try
						{
							// BeginInvoke throws InvalidOperationException when the form's handle
							// no longer exists.
							this.BeginInvoke(handler);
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
	/// Runs on the UI thread. On failure the loaded case is marked corrupted and the table is
	/// reloaded, whatever the current selection. On success it is shown only if it is still
	/// selected. Otherwise the selection is reloaded.
	/// </summary>
	private void HandleLoaderThreadHasFinished(AbstractCase useCase, Exception exceptionThrown)
	{
		Trace.WriteLine(String.Format("CasesBrowserForm.ThreadFinished.Begin(loaderThread = {0})", this.loaderThread == null ? 0 : this.loaderThread.ManagedThreadId));

		this.RemoveCommandBar();
		this.RemoveDetailsPanel();

		if (exceptionThrown != null)
		{
			ErrorManager.LogAndWarn(this, exceptionThrown);
			this.loaderThread = null;
			CaseManager.MarkAsCorrupted(useCase);
			caseTableUserControl1.SetCases(CaseManager.GetCases());
		}
		else if (this.selectedCase == useCase)
		{
			this.AddCommandBar(useCase);
			this.AddCaseToDetailsPanel(useCase);
			this.loaderThread = null;
		}
		else
		{
			Trace.WriteLine(String.Format("CasesBrowserForm.ThreadFinished.Join(loaderThread = {0})", this.loaderThread == null ? 0 : this.loaderThread.ManagedThreadId));
			useCase.ClearCache();
			// The loader has already queued this call from its finally block, so Join only waits
			// for that thread to exit before a new one replaces it.
			this.loaderThread.Join();
			this.loaderThread = this.CreateLoaderThread(this.selectedCase);
			Trace.WriteLine(String.Format("CasesBrowserForm.ThreadFinished.Start(loaderThread = {0})", this.loaderThread == null ? 0 : this.loaderThread.ManagedThreadId));
			this.loaderThread.Start();
		}

		// The panels are re-enabled in every branch, even while a replacement load runs behind the
		// progress bar.
		this.commandBarStackPanel.Enabled = true;
		this.splitContainerCases.Panel2.Enabled = true;

		Trace.WriteLine(String.Format("CasesBrowserForm.ThreadFinished.End(loaderThread = {0})", this.loaderThread == null ? 0 : this.loaderThread.ManagedThreadId));
	}

	#endregion

	#region Protected Dispose Method

	protected override void Dispose(bool disposing)
	{
		if (disposing && (this.components != null))
		{
			this.components.Dispose();
		}

		base.Dispose(disposing);
	}

	#endregion

	#region Windows Form Designer generated code

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CasesBrowserForm));
			this.splitContainerCases = new System.Windows.Forms.SplitContainer();
			this.caseTableUserControl1 = new Quanotra.Brirelio.Gui.UserControls.CaseTableUserControl();
			this.commandParPanel = new System.Windows.Forms.Panel();
			this.commandBarStackPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerCases)).BeginInit();
			this.splitContainerCases.Panel1.SuspendLayout();
			this.splitContainerCases.SuspendLayout();
			this.commandParPanel.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainerCases
			// 
			resources.ApplyResources(this.splitContainerCases, "splitContainerCases");
			this.splitContainerCases.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splitContainerCases.CausesValidation = false;
			this.splitContainerCases.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainerCases.Name = "splitContainerCases";
			// 
			// splitContainerCases.Panel1
			// 
			this.splitContainerCases.Panel1.Controls.Add(this.caseTableUserControl1);
			this.splitContainerCases.Panel1.Controls.Add(this.commandParPanel);
			// 
			// splitContainerCases.Panel2
			// 
			resources.ApplyResources(this.splitContainerCases.Panel2, "splitContainerCases.Panel2");
			this.splitContainerCases.TabStop = false;
			// 
			// caseTableUserControl1
			// 
			resources.ApplyResources(this.caseTableUserControl1, "caseTableUserControl1");
			this.caseTableUserControl1.Name = "caseTableUserControl1";
			// 
			// commandParPanel
			// 
			resources.ApplyResources(this.commandParPanel, "commandParPanel");
			this.commandParPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.commandParPanel.Controls.Add(this.commandBarStackPanel);
			this.commandParPanel.Name = "commandParPanel";
			// 
			// commandBarStackPanel
			// 
			resources.ApplyResources(this.commandBarStackPanel, "commandBarStackPanel");
			this.commandBarStackPanel.BackColor = System.Drawing.SystemColors.Control;
			this.commandBarStackPanel.Name = "commandBarStackPanel";
			this.commandBarStackPanel.Resize += new System.EventHandler(this.HandleCommandBarResize);
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1});
			resources.ApplyResources(this.menuStrip1, "menuStrip1");
			this.menuStrip1.Name = "menuStrip1";
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem2,
            this.toolStripMenuItem3,
            this.toolStripMenuItem4});
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
			this.toolStripMenuItem2.Click += new System.EventHandler(this.HandleClickOnMenuAdvanced);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
			this.toolStripMenuItem3.Click += new System.EventHandler(this.HandleClickOnMenuAbout);
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
			this.toolStripMenuItem4.Click += new System.EventHandler(this.HandleClickOnMenuClose);
			// 
			// CasesBrowserForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainerCases);
			this.Controls.Add(this.menuStrip1);
			this.Name = "CasesBrowserForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HandleClosing);
			this.Load += new System.EventHandler(this.HandleFormLoad);
			this.splitContainerCases.Panel1.ResumeLayout(false);
			this.splitContainerCases.Panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerCases)).EndInit();
			this.splitContainerCases.ResumeLayout(false);
			this.commandParPanel.ResumeLayout(false);
			this.commandParPanel.PerformLayout();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

	}
	#endregion

    #region Fields

    /// <summary>
    /// The case last selected in the table; it can differ from the case a running loader is
    /// loading.
    /// </summary>
    private AbstractCase selectedCase;
	/// <summary>
	/// Non-null while a load is in progress, so at most one loader thread exists at a time.
	/// </summary>
	private Thread loaderThread;
	/// <summary>
	/// Set on the UI thread when closing starts and read by the loader thread before it posts back.
	/// </summary>
	private bool closing;
	private IContainer components;
	private MenuStrip menuStrip1;
	private ToolStripMenuItem toolStripMenuItem1;
	private ToolStripMenuItem toolStripMenuItem2;
	private ToolStripMenuItem toolStripMenuItem3;
	private ToolStripMenuItem toolStripMenuItem4;
	private SplitContainer splitContainerCases;
	private CaseTableUserControl caseTableUserControl1;
	private FlowLayoutPanel commandBarStackPanel;
	private Panel commandParPanel;


	#endregion
}


}
