/*
 * Case view for a declaration case that adds a single case-data control to its data panel the
 * first time the case reports a change. Later changes reuse that control rather than building a
 * new one.
 */
using Quanotra.Brirelio.Engine.Case;
using Quanotra.Brirelio.Gui.Resources;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quanotra.Brirelio.Gui.UserControls
{
	public class EivDeclarationCaseControl : CaseUserControl
	{
		public EivDeclarationCaseControl(EivDeclarationCase useCase)
			: base (useCase)
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The base handler runs before the case-data control is created.
		/// </summary>
		protected override void OnCaseChanged(AbstractCase useCase, CaseChangedEventArgs e)
		{
			base.OnCaseChanged(useCase, e);

			this.EnsureCaseDataUserControl();
		}

		/// <summary>
		/// Null when the base Case is not an EivDeclarationCase.
		/// </summary>
		private EivDeclarationCase EivCase
		{
			get
			{
				return this.Case as EivDeclarationCase;
			}
		}

		/// <summary>
		/// Creates the control only once, because a null field means it has not been built yet, so
		/// repeated case changes do not add duplicates to the panel.
		/// </summary>
		private void EnsureCaseDataUserControl()
		{
			if (this.caseDataUserControl == null)
			{
				this.caseDataUserControl = new CaseDataUserControl(this.EivCase);
				this.flowLayoutPanelData.Controls.Add(this.caseDataUserControl);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(EivDeclarationCaseControl));
			this.flowLayoutPanel1 = new FlowLayoutPanel();
			this.panel1 = new Panel();
			this.flowLayoutPanelData = new FlowLayoutPanel();
			this.flowLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
			this.flowLayoutPanel1.Controls.Add(this.panel1);
			this.flowLayoutPanel1.Controls.Add(this.flowLayoutPanelData);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			resources.ApplyResources(this.flowLayoutPanelData, "flowLayoutPanelData");
			this.flowLayoutPanelData.Name = "flowLayoutPanelData";
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.Control;
			this.Controls.Add(this.flowLayoutPanel1);
			this.Name = "EivDeclarationCaseControl";
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private CaseDataUserControl caseDataUserControl;
		private IContainer components;
		private FlowLayoutPanel flowLayoutPanel1;
		private FlowLayoutPanel flowLayoutPanelData;
		private Panel panel1;
	}
}
