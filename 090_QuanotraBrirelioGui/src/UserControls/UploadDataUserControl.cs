/*
 * Shows one upload request and, once its case reports a response, the response details and the
 * plausibility result for each receiver. The constructor reads the request from the case and lays
 * out the request id, the date and the buttons. OnCaseChanged then passes each later state change
 * to the Update methods: they add the response labels and the hyperlink once and update them
 * afterwards, and they rebuild the result panels on every event. GetNotifications flattens
 * repartitor and receiver notifications into rows of five strings. These rows decide whether the
 * notifications button is enabled and fill the table that button shows.
 */
using Quanotra.Brirelio.Engine.Case;
using Quanotra.Brirelio.Engine.Data;
using Quanotra.Brirelio.Gui.Forms;
using Quanotra.Brirelio.Gui.Layouts;
using Quanotra.Brirelio.Gui.Resources;
using Quanotra.Brirelio.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using UploadRequest = Quanotra.Brirelio.Engine.Data.UploadRequest;

namespace Quanotra.Brirelio.Gui.UserControls
{
	/// <summary>
	/// Displays the data of an upload request and of its response.
	/// </summary>
	public class UploadDataUserControl : CaseUserControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UploadDataUserControl"/> class.
		/// </summary>
		/// <param name="useCase">The use case.</param>
		public UploadDataUserControl (AbstractOneWayCase useCase)
			: base (useCase)
		{
			// The request is read before the layout is built and is captured by the show-request
			// button's handler, so that button opens the SOAP file of this request.
			UploadRequest uploadRequest = this.OneWayCase.GetUploadRequestData ();

			this.InitializeComponent ();

			// These panels can only be added after InitializeComponent has created
			// flowLayoutPanel; the two-column panel holds labeled values, the button panel holds
			// the buttons.
			this.twoColumnPanel = this.flowLayoutPanel.AddTwoColumnFlowLayout ();
			this.buttonPanel = this.flowLayoutPanel.AddButtonFlowLayout ();

			this.twoColumnPanel.AddLabeledValue (Resources.Texts.RequestId, uploadRequest.Id);
			this.twoColumnPanel.AddLabeledValue (Resources.Texts.RequestDate, uploadRequest.Date.ToString ());
			this.buttonShowNotifications = this.buttonPanel.AddButton (Resources.Texts.ShowNotifications);
			// Both response-related buttons start disabled with no click handler; the Update
			// methods attach a handler the first time they enable a button, and the disabled check
			// is what stops a second handler from being attached.
			this.buttonShowNotifications.Enabled = false;
			this.buttonPanel.AddButton (Resources.Texts.ShowRequest, () => Process.Start (uploadRequest.SoapFile.FullName));

			this.buttonShowResponse = this.buttonPanel.AddButton (Resources.Texts.ShowResponse);
			this.buttonShowResponse.Enabled = false;
		}


		/// <summary>
		/// Called when the case changed.
		/// </summary>
		/// <param name="useCase">The use case.</param>
		/// <param name="e">The <see cref="CaseChangedEventArgs"/> instance containing the event data.</param>
		protected override void OnCaseChanged(AbstractCase useCase, CaseChangedEventArgs e)
		{
			base.OnCaseChanged (useCase, e);

			// Only states whose integer value is above 3 update the response controls; lower
			// states leave the control as it is.
			if ((int) e.CurrentState > 3)
			{
				this.UpdateResponseControls (e);
			}
		}


		private AbstractOneWayCase OneWayCase
		{
			get
			{
				// Yields null when Case is not an AbstractOneWayCase.
				return this.Case as AbstractOneWayCase;
			}
		}


		private void UpdateResponseControls(CaseChangedEventArgs args)
		{
			var uploadResponse = args.UploadStatusResponse;

			// Events without an upload status response are ignored; every Update method below
			// relies on it being non-null.
			if (uploadResponse != null)
			{
				this.UpdateShowResponseButton (args);
				this.UpdateShowNotificationsButton (args);
				this.UpdateResponseIdLabel (args);
				this.UpdateResponseDateLabel (args);
				this.UpdateSpecialInformationLoginHyperLink (args);
				this.UpdatePlausibilityResultsPanel (args);
			}
		}


		private void UpdateShowResponseButton(CaseChangedEventArgs args)
		{
			if (this.buttonShowResponse.Enabled == false)
			{
				this.buttonShowResponse.Enabled = true;
				// The handler captures the args of the event that enabled the button, so later
				// events do not change which response file it opens.
				this.buttonShowResponse.Click += (s, e) => Process.Start (args.UploadStatusResponseSoapFile.FullName);
			}
		}


		private void UpdateShowNotificationsButton(CaseChangedEventArgs args)
		{
			// Stays disabled while no notifications exist, so a later event that brings
			// notifications can still enable it; once enabled, the handler keeps the args from
			// that event.
			if (this.buttonShowNotifications.Enabled == false && this.DisplayButtonShowNotifications (args))
			{
				this.buttonShowNotifications.Enabled = true;
				this.buttonShowNotifications.Click += (s, e) => this.HandleClickOnButtonShowNotifications (args);
			}
		}


		private void UpdateResponseIdLabel(CaseChangedEventArgs args)
		{
			// Without a response context no id label is created, or an existing one keeps its
			// previous value.
			if (args.UploadStatusResponse.ResponseContext == null)
			{
				return;
			}

			var responseId = args.UploadStatusResponse.ResponseContext.ResponseId;

			// Created on the first response with a context and updated in place afterwards, so the
			// panel holds a single response id row.
			if (this.labelResponseId == null)
			{
				this.labelResponseId = this.twoColumnPanel.AddLabeledValue (Resources.Texts.ResponseId, responseId);
			}
			else
			{
				this.labelResponseId.Value = responseId;
			}
		}


		private void UpdateResponseDateLabel(CaseChangedEventArgs args)
		{
			if (args.UploadStatusResponse.ResponseContext == null)
			{
				return;
			}

			var responseDate = args.UploadStatusResponse.ResponseContext.TransmissionDate;

			// Same pattern as the response id label: created once, then updated in place.
			if (this.labelResponseDate == null)
			{
				this.labelResponseDate = this.twoColumnPanel.AddLabeledValue (Resources.Texts.ResponseDate, responseDate.ToString ());
			}
			else
			{
				this.labelResponseDate.Value = responseDate.ToString ();
			}
		}


		private void UpdateSpecialInformationLoginHyperLink(CaseChangedEventArgs args)
		{
			// Added only once; later events do not replace the hyperlink even if the response
			// context changes.
			if (this.hyperLinkLogin == null)
			{
				var context = args.UploadStatusResponse.ResponseContext;

				if (context != null)
				{
					this.hyperLinkLogin = this.twoColumnPanel.AddHyperLink (Resources.Texts.SpecialInformations, context);
				}
			}
		}


		private void UpdatePlausibilityResultsPanel(CaseChangedEventArgs args)
		{
			// Panels from an earlier event are removed first, so each event shows exactly one
			// panel for each job state in the current response.
			foreach (var panel in this.plausibilityResultsPanels)
			{
				this.flowLayoutPanel.RemoveTwoColumnFlowLayout (panel);
			}
			this.plausibilityResultsPanels.Clear ();

			foreach (var state in args.UploadStatusResponse.PlausibilityState.Plausible.JobState)
			{
				var panel = new TwoColumnFlowLayoutPanel ();
				// Each job state is resolved to a receiver against the request's company
				// institutions, the same way GetNotifications resolves the notification origin.
				var reference = state.GetReference (args.UploadRequest);
				var institutions = args.UploadRequest.SalaryDeclaration.Company.Institutions;
				var receiver = Receiver.Create (reference, institutions, state);

				this.InitializeResult (panel, receiver);

				this.flowLayoutPanel.AddTwoColumnFlowLayout (panel);
				this.plausibilityResultsPanels.Add (panel);
			}
		}


		private void HandleClickOnButtonShowNotifications(CaseChangedEventArgs args)
		{
			var dataSource = this.GetNotificationsDataSource (args);

			DataGridViewForm.Show (this, dataSource);
		}


		private void InitializeResult(TwoColumnFlowLayoutPanel panel, Receiver receiver)
		{
			{
				// The receiver's display name heads every result panel, before the status rows.
				panel.AddLabeledValue (Resources.Texts.EndReceiver, TextGenerator.DisplayName (receiver));
			}
			// The first interface the status implements decides the layout, so a status that
			// matches several is shown by the earliest branch; an unknown status type throws
			// NotImplementedException.
			if (receiver.State.Status is IPlausibilityDelayed)
			{
				this.InitializeResult (panel, receiver.State.Status as IPlausibilityDelayed);
			}
			else if (receiver.State.Status is IPlausibilityError)
			{
				this.InitializeResult (panel, receiver.State.Status as IPlausibilityError);
			}
			else if (receiver.State.Status is IPlausibilityIgnored)
			{
				this.InitializeResult (panel, receiver.State.Status as IPlausibilityIgnored);
			}
			else if (receiver.State.Status is IPlausibilitySuccess)
			{
				this.InitializeResult (panel, receiver.State.Status as IPlausibilitySuccess);
			}
			else if (receiver.State.Status is IPlausibilityProcessing)
			{
				this.InitializeResult (panel, receiver.State.Status as IPlausibilityProcessing);
			}
			else
			{
				throw new NotImplementedException ();
			}
		}


		private void InitializeResult(TwoColumnFlowLayoutPanel panel, IPlausibilityDelayed status)
		{
			{
				var name = Texts.UploadStatus;
				var value = Texts.WaitingForProcessing;
				panel.AddLabeledValue (name, value);
			}
			{
				var name = Texts.DelayCause;
				var value = status.EndUserInformation;
				panel.AddLabeledValue (name, value);
			}
		}


		private void InitializeResult(TwoColumnFlowLayoutPanel panel, IPlausibilityError status)
		{
			{
				var name = Texts.UploadStatus;
				var value = Texts.Error;
				panel.AddLabeledValue (name, value);
			}
			// The error type row needs both the fault information and its fault state; otherwise
			// it is left out.
			if (status.FaultInformation != null &&
						status.FaultInformation.FaultState != null)
			{
				var name = Texts.ErrorType;
				var value = TextGenerator.GetFaultCodeString (status.FaultInformation.FaultState.Code);
				panel.AddLabeledValue (name, value);
			}
			if (string.IsNullOrEmpty (status.EndUserInformation) == false)
			{
				var name = Texts.Message;
				var value = status.EndUserInformation;
				panel.AddLabeledValue (name, value);
			}
			// End-user and detail information both use the Message label, so an error with both
			// shows two Message rows.
			if (string.IsNullOrEmpty (status.DetailInformation) == false)
			{
				var name = Texts.Message;
				var value = status.DetailInformation;
				panel.AddLabeledValue (name, value);
			}
		}


		private void InitializeResult(TwoColumnFlowLayoutPanel panel, IPlausibilityIgnored status)
		{
			{
				var name = Texts.UploadStatus;
				var value = Texts.Ignored;
				panel.AddLabeledValue (name, value);
			}
		}


		private void InitializeResult(TwoColumnFlowLayoutPanel panel, IPlausibilitySuccess status)
		{
			panel.AddLabeledValue (Texts.UploadStatus, Texts.Success);
		}


		private void InitializeResult(TwoColumnFlowLayoutPanel panel, IPlausibilityProcessing status)
		{
			panel.AddLabeledValue (Texts.UploadStatus, Texts.StillProcessing);
		}


		private DataTable GetNotificationsDataSource(CaseChangedEventArgs args)
		{
			DataTable dataTable = null;

			// On success the caller takes ownership of the table; if building it throws, the
			// partly built table is disposed and the exception rethrown.
			try
			{
				dataTable = new DataTable ();

				var originColumnName = Texts.NotificationOrigin;
				var typeColumnName = Texts.NotificationType;
				var levelColumnName = Texts.NotificationLevel;
				var codeColumnName = Texts.NotificationCode;
				var descriptionColumnName = Texts.NotificationDescription;

				dataTable.Columns.Add (originColumnName, typeof (string));
				dataTable.Columns.Add (typeColumnName, typeof (string));
				dataTable.Columns.Add (levelColumnName, typeof (string));
				dataTable.Columns.Add (codeColumnName, typeof (string));
				dataTable.Columns.Add (descriptionColumnName, typeof (string));

				foreach (var list in this.GetNotifications (args))
				{
					var row = dataTable.NewRow ();

					// The index constants match the positions GetList writes: origin, type, level,
					// code, description.
					row[originColumnName] = list[_GetListOriginIndex];
					row[typeColumnName] = list[_GetListTypeIndex];
					row[levelColumnName] = list[_GetListLevelIndex];
					row[codeColumnName] = list[_GetListCodeIndex];
					row[descriptionColumnName] = list[_GetListDescriptionIndex];

					dataTable.Rows.Add (row);
				}
			}
			catch (Exception)
			{
				if (dataTable != null)
				{
					dataTable.Dispose ();
				}
				throw;
			}

			return dataTable;
		}


		private bool DisplayButtonShowNotifications(CaseChangedEventArgs args)
		{
			// Any stops at the first row, but GetNotifications still walks every job state and
			// resolves its receiver before it returns.
			return this.GetNotifications (args).Any ();
		}


		private IEnumerable<List<string>> GetNotifications(CaseChangedEventArgs args)
		{
			// Starts empty and grows by Concat; the Select projections run only when the result is
			// enumerated, while the receiver lookup in the loop runs on each call.
			IEnumerable<List<string>> enumerable = new List<List<string>> ();

			var repartitorNotification = args.UploadStatusResponse.PlausibilityState.Plausible;

			// Repartitor info and warnings come first, then each receiver's information, warnings
			// and errors, in job-state order.
			enumerable = enumerable.Concat (repartitorNotification.Info.Select (
				information => this.GetList (Texts.Repartitor, Texts.Information, information)
			));

			enumerable = enumerable.Concat (repartitorNotification.Warning.Select (
				warning => this.GetList (Texts.Repartitor, Texts.Warning, warning)
			));

			foreach (var state in args.UploadStatusResponse.PlausibilityState.Plausible.JobState)
			{
				var reference = state.GetReference (args.UploadRequest);
				var institutions = args.UploadRequest.SalaryDeclaration.Company.Institutions;
				var receiver = Receiver.Create (reference, institutions, state);

				var origin = TextGenerator.DisplayName (receiver);

				var status = state.Status;

				enumerable = enumerable.Concat (
					this.GetResultInformations (status).Select (
						information => this.GetList (origin, Texts.Information, information)
					)
				);

				enumerable = enumerable.Concat (
					this.GetResultWarnings (status).Select (
						warning => this.GetList (origin, Texts.Warning, warning)
					)
				);

				enumerable = enumerable.Concat (
					this.GetResultErrors (status).Select (
						error => this.GetList (origin, Texts.Error, error)
					)
				);
			}

			return enumerable;
		}


		private List<string> GetList(string origin, string type, INotification notification)
		{
			// Builds one notification row; for example, a repartitor warning yields the Repartitor
			// text, the Warning text, its level text, its code as a string and its description.
			var list = new List<string> ()
			{
				origin,
				type,
				TextGenerator.GetLevelText (notification.QualityLevel),
				notification.DescriptionCode.ToString (),
				notification.Description,
			};

			return list;
		}


		private IEnumerable<INotification> GetResultInformations(IPlausibilityStatus status)
		{
			// Errors give their fault state's notifications only when fault information and fault
			// state are set, and successes give their own; any other status, or an error without
			// them, yields an empty array.
			if (status is IPlausibilityError)
			{
				var statusError = status as IPlausibilityError;

				if (statusError.FaultInformation != null &&
					statusError.FaultInformation.FaultState != null)
				{
					return statusError.FaultInformation.FaultState.Info;
				}
			}
			else if (status is IPlausibilitySuccess)
			{
				var statusSuccess = status as IPlausibilitySuccess;

				return statusSuccess.Notifications.Info;
			}

			return new INotification[0];
		}


		private IEnumerable<INotification> GetResultWarnings(IPlausibilityStatus status)
		{
			if (status is IPlausibilityError)
			{
				var statusError = status as IPlausibilityError;

				if (statusError.FaultInformation != null &&
					statusError.FaultInformation.FaultState != null)
				{
					return statusError.FaultInformation.FaultState.Warning;
				}
			}
			else if (status is IPlausibilitySuccess)
			{
				var statusSuccess = status as IPlausibilitySuccess;

				return statusSuccess.Notifications.Warning;
			}

			return new INotification[0];
		}


		private IEnumerable<INotification> GetResultErrors(IPlausibilityStatus status)
		{
			// Only error statuses carry error notifications; every other case returns an empty
			// array.
			if (status is IPlausibilityError)
			{
				var statusError = status as IPlausibilityError;

				if (statusError.FaultInformation != null &&
					statusError.FaultInformation.FaultState != null)
				{
					return statusError.FaultInformation.FaultState.Error;
				}
			}

			return new INotification[0];
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose ();
			}
			base.Dispose (disposing);
		}


		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (UploadDataUserControl));
			this.groupBox1 = new System.Windows.Forms.GroupBox ();
			this.flowLayoutPanel = new Quanotra.Brirelio.Gui.Layouts.SeparatedFlowLayoutPanel ();
			this.groupBox1.SuspendLayout ();
			this.SuspendLayout ();
			// 
			// groupBox1
			// 
			resources.ApplyResources (this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add (this.flowLayoutPanel);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// flowLayoutPanel
			// 
			resources.ApplyResources (this.flowLayoutPanel, "flowLayoutPanel");
			this.flowLayoutPanel.Name = "flowLayoutPanel";
			// 
			// UploadDataUserControl
			// 
			resources.ApplyResources (this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add (this.groupBox1);
			this.Name = "UploadDataUserControl";
			this.groupBox1.ResumeLayout (false);
			this.groupBox1.PerformLayout ();
			this.ResumeLayout (false);
			this.PerformLayout ();

		}
		#endregion

		/// <summary>
		/// Positions of the fields within each list returned by GetList.
		/// </summary>
		private const int _GetListOriginIndex = 0;
		private const int _GetListTypeIndex = 1;
		private const int _GetListLevelIndex = 2;
		private const int _GetListCodeIndex = 3;
		private const int _GetListDescriptionIndex = 4;

		/// <summary>
		/// Created on the first response with a context; null until then.
		/// </summary>
		private LabeledValueUserControl labelResponseId;
		private LabeledValueUserControl labelResponseDate;
		private HyperLinkUserControl hyperLinkLogin;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.GroupBox groupBox1;
		private SeparatedFlowLayoutPanel flowLayoutPanel;

		/// <summary>
		/// Result panels added by the last event, kept so the next event can remove them before
		/// rebuilding.
		/// </summary>
		private readonly List<TwoColumnFlowLayoutPanel> plausibilityResultsPanels = new List<TwoColumnFlowLayoutPanel> ();
		private readonly TwoColumnFlowLayoutPanel twoColumnPanel;
		private readonly ButtonFlowLayoutPanel buttonPanel;
		private readonly Button buttonShowNotifications;
		private readonly Button buttonShowResponse;
	}
}
