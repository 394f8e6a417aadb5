/*
 * Dialog offering to replace the latest upload (reports[0], whose date fills the first option), to
 * replace one picked from a list of reports, or to send everything anew. Callers read
 * UseSubstitution and ActiveReport after OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quanotra.Brirelio;

namespace Quanotra.XGen
{
	public partial class BrirelioSubstForm : Form
	{
		/// <summary>
		/// Combo entries are added in list order, so entry i stands for reports[i]. The {0} and {1}
		/// in the first option's text become the short date and time.
		/// </summary>
		public BrirelioSubstForm(DateTime date, IList<TransmissionReport> reports)
		{
			this.reports = reports;
			this.InitializeComponent ();

			this.radioButtonSubst.Text = string.Format (this.radioButtonSubst.Text, date.ToShortDateString (), date.ToShortTimeString ());

			foreach (var item in reports)
			{
				this.comboBoxRequests.Items.Add (string.Format ("{0} {1}", item.SendDate.ToShortDateString (), item.SendDate.ToShortTimeString ()));
			}
		}

		public bool UseSubstitution
		{
			get
			{
				return this.radioButtonSubst.Checked || this.radioButtonSubstSpecific.Checked;
			}
		}

		/// <summary>
		/// Returns reports[0] for the first option, the report at the combo index for the specific
		/// option, and null when sending anew.
		/// </summary>
		public TransmissionReport ActiveReport
		{
			get
			{
				if (this.radioButtonSubst.Checked)
				{
					return this.reports[0];
				}
				else if (this.radioButtonSubstSpecific.Checked)
				{
					return this.reports[this.comboBoxRequests.SelectedIndex];
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Entering the combo checks the specific option, and checking that option moves focus to
		/// the combo, so either control leads to the other.
		/// </summary>
		private void comboBoxRequests_Enter(object sender, EventArgs e)
		{
			this.radioButtonSubstSpecific.Checked = true;
		}

		private void radioButtonSubstSpecific_CheckedChanged(object sender, EventArgs e)
		{
			if (this.radioButtonSubstSpecific.Checked)
			{
				this.comboBoxRequests.Focus ();
			}

			this.UpdateOkButton ();
		}

		private void comboBoxRequests_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.UpdateOkButton ();
		}

		/// <summary>
		/// OK is disabled only while the specific option is checked and no entry is selected (index
		/// -1).
		/// </summary>
		private void UpdateOkButton()
		{
			if (this.radioButtonSubstSpecific.Checked)
			{
				if (this.comboBoxRequests.SelectedIndex >= 0)
				{
					this.buttonOk.Enabled = true;
				}
				else
				{
					this.buttonOk.Enabled = false;
				}
			}
			else
			{
				this.buttonOk.Enabled = true;
			}
		}

		private readonly IList<TransmissionReport> reports;
	}
}
