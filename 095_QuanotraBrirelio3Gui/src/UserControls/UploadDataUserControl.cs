/*
 * Builds a read-only summary of one upload exchange. It adds a panel for the request and response
 * identifiers and dates, with an optional special-information link, then one panel per
 * plausibility result, then a row of buttons. Each result panel picks its status text from the
 * result type and casts to the matching subclass to add extra rows. Notifications from the
 * response and from each result are flattened into five-string rows. These rows decide whether the
 * notifications button appears and also fill the table it opens. The other buttons open the saved
 * request and response SOAP files through the shell.
 */
using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.Gui.Forms;
using Quanotra.Brirelio3.Gui.Layouts;
using Quanotra.Brirelio3.Gui.Resources;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace Quanotra.Brirelio3.Gui.UserControls
{
		public class UploadDataUserControl : UserControl
		{
				public UploadDataUserControl(UploadRequest uploadRequest, UploadResponse uploadResponse)
				{
						this.InitializeComponent();
						// InitializeComponent must run first because it creates flowLayoutPanel,
						// which every dynamic builder appends to.
						this.InitializeDynamicComponents(uploadRequest, uploadResponse);
				}

				/// <summary>
				/// The panels are appended in call order, so the common data comes first, then the
				/// receivers, then the buttons.
				/// </summary>
				private void InitializeDynamicComponents(UploadRequest uploadRequest, UploadResponse uploadResponse)
				{
						this.InitializeCommonControls(uploadRequest, uploadResponse);
						this.InitializeEndReceiversControls(uploadResponse);
						this.InitializeButtons(uploadRequest, uploadResponse);
				}

				private void InitializeCommonControls(UploadRequest uploadRequest, UploadResponse uploadResponse)
				{
						TwoColumnFlowLayoutPanel panel = this.flowLayoutPanel.AddTwoColumnFlowLayout();
						this.InitializeRequestId(panel, uploadRequest);
						this.InitializeRequestDate(panel, uploadRequest);
						this.InitializeResponseId(panel, uploadResponse);
						this.InitializeResponseDate(panel, uploadResponse);
						this.InitializeSpecialInformationLogin(panel, uploadResponse);
				}

				private void InitializeEndReceiversControls(UploadResponse uploadResponse)
				{
						// Each plausibility result gets its own panel, and an empty result list
						// adds no receiver panels.
						foreach (PlausibilityResult plausibilityResult in uploadResponse.PlausibilityResults)
						{
								TwoColumnFlowLayoutPanel panel = this.flowLayoutPanel.AddTwoColumnFlowLayout();
								this.InitializeResult(panel, plausibilityResult);
						}
				}

				private void InitializeButtons(UploadRequest uploadRequest, UploadResponse uploadResponse)
				{
						ButtonFlowLayoutPanel panel = this.flowLayoutPanel.AddButtonFlowLayout();
						// The notifications button is added only when at least one notification
						// row exists, whether from the response or from any result.
						if (this.DisplayButtonShowNotifications(uploadResponse))
						{
								string text = Texts.ShowNotifications;
								// The delegate captures uploadResponse, so the notification rows
								// are rebuilt from it on each click.
								Action clickAction = delegate
								{
										HandleClickOnButtonShowNotifications(uploadResponse);
								};
								panel.AddButton(text, clickAction);
						}
						string text2 = Texts.ShowRequest;
						Action clickAction2 = delegate
						{
								// The SOAP file path is handed to Process.Start, which opens it
								// with whatever program the system associates with it.
								Process.Start(uploadRequest.SoapFile.FullName);
						};
						panel.AddButton(text2, clickAction2);
						string text3 = Texts.ShowResponse;
						Action clickAction3 = delegate
						{
								Process.Start(uploadResponse.SoapFile.FullName);
						};
						panel.AddButton(text3, clickAction3);
				}

				private void HandleClickOnButtonShowNotifications(UploadResponse uploadResponse)
				{
						DataTable dataSource = this.GetNotificationsDataSource(uploadResponse);
						DataGridViewForm.Show(this, dataSource);
				}

				private void InitializeRequestId(TwoColumnFlowLayoutPanel panel, UploadRequest uploadRequest)
				{
						string labelText = Texts.RequestId;
						string labeledValue = uploadRequest.Id;
						panel.AddLabeledValue(labelText, labeledValue);
				}

				private void InitializeRequestDate(TwoColumnFlowLayoutPanel panel, UploadRequest uploadRequest)
				{
						string labelText = Texts.RequestDate;
						string labeledValue = uploadRequest.Date.ToString();
						panel.AddLabeledValue(labelText, labeledValue);
				}

				private void InitializeResponseId(TwoColumnFlowLayoutPanel panel, UploadResponse uploadResponse)
				{
						string labelText = Texts.ResponseId;
						string labeledValue = uploadResponse.Id;
						panel.AddLabeledValue(labelText, labeledValue);
				}

				private void InitializeResponseDate(TwoColumnFlowLayoutPanel panel, UploadResponse uploadResponse)
				{
						string labelText = Texts.ResponseDate;
						string labeledValue = uploadResponse.Date.ToString();
						panel.AddLabeledValue(labelText, labeledValue);
				}

				private void InitializeSpecialInformationLogin(TwoColumnFlowLayoutPanel panel, UploadResponse uploadResponse)
				{
						LoginData specialInformationLogin = uploadResponse.SpecialInformationLogin;
						// The link row appears only when the response carries a
						// special-information login.
						if (specialInformationLogin != null)
						{
								string labelText = Texts.SpecialInformations;
								panel.AddHyperLink(labelText, specialInformationLogin);
						}
				}

				private void InitializeResult(TwoColumnFlowLayoutPanel panel, PlausibilityResult result)
				{
						string labelText = Texts.EndReceiver;
						string labeledValue = TextGenerator.GetEndReceiverText(result.EndReceiver);
						panel.AddLabeledValue(labelText, labeledValue);
						// Type selects the subclass to cast to; if Type disagrees with the runtime
						// class, the cast throws InvalidCastException. An unlisted type leaves
						// only the end-receiver row.
						switch (result.Type)
						{
								case PlausibilityResultType.Delayed:
										this.InitializeResult(panel, (PlausibilityResultDelayed)result);
										return;
								case PlausibilityResultType.Error:
										this.InitializeResult(panel, (PlausibilityResultError)result);
										return;
								case PlausibilityResultType.Ignored:
										this.InitializeResult(panel, (PlausibilityResultIgnored)result);
										return;
								case PlausibilityResultType.Processing:
										this.InitializeResult(panel, (PlausibilityResultProcessing)result);
										break;
								case PlausibilityResultType.Success:
										this.InitializeResult(panel, (PlausibilityResultSuccess)result);
										return;
								default:
										return;
						}
				}

				/// <summary>
				/// These overloads are chosen at compile time by the argument's static type, so
				/// they are reached only through the casts in the switch above.
				/// </summary>
				private void InitializeResult(TwoColumnFlowLayoutPanel panel, PlausibilityResultDelayed result)
				{
						string labelText = Texts.UploadStatus;
						string labeledValue = Texts.WaitingForProcessing;
						panel.AddLabeledValue(labelText, labeledValue);
						string labelText2 = Texts.DelayCause;
						string labeledValue2 = result.Information;
						panel.AddLabeledValue(labelText2, labeledValue2);
				}

				private void InitializeResult(TwoColumnFlowLayoutPanel panel, PlausibilityResultError result)
				{
						string labelText = Texts.UploadStatus;
						string labeledValue = Texts.Error;
						panel.AddLabeledValue(labelText, labeledValue);
						// Each optional error part becomes a row only when it is non-null.
						// FaultCode is nullable, so Value is read only after this check.
						if (result.Error.FaultCode != null)
						{
								string labelText2 = Texts.ErrorType;
								string labeledValue2 = TextGenerator.GetFaultCodeString(result.Error.FaultCode.Value);
								panel.AddLabeledValue(labelText2, labeledValue2);
						}
						if (result.Error.Message != null)
						{
								string labelText3 = Texts.Message;
								string labeledValue3 = result.Error.Message;
								panel.AddLabeledValue(labelText3, labeledValue3);
						}
						if (result.Error.Detail != null)
						{
								string labelText4 = Texts.Message;
								string labeledValue4 = result.Error.Detail;
								panel.AddLabeledValue(labelText4, labeledValue4);
						}
				}

				private void InitializeResult(TwoColumnFlowLayoutPanel panel, PlausibilityResultIgnored result)
				{
						string labelText = Texts.UploadStatus;
						string labeledValue = Texts.Ignored;
						panel.AddLabeledValue(labelText, labeledValue);
				}

				private void InitializeResult(TwoColumnFlowLayoutPanel panel, PlausibilityResultSuccess result)
				{
						string labelText = Texts.UploadStatus;
						string labeledValue = Texts.Success;
						panel.AddLabeledValue(labelText, labeledValue);
						if (result.DataReleaseLogin != null)
						{
								string labelText2 = Texts.DataRelease;
								panel.AddHyperLink(labelText2, result.DataReleaseLogin);
						}
				}

				private void InitializeResult(TwoColumnFlowLayoutPanel panel, PlausibilityResultProcessing result)
				{
						string labelText = Texts.UploadStatus;
						string labeledValue = Texts.StillProcessing;
						panel.AddLabeledValue(labelText, labeledValue);
				}

				private DataTable GetNotificationsDataSource(UploadResponse uploadResponse)
				{
						// The table is declared outside the try so the catch can dispose a partly
						// built table before rethrowing. On success, the caller owns the table.
						DataTable dataTable = null;
						DataTable result;
						try
						{
								dataTable = new DataTable();
								string columnName = Texts.NotificationOrigin;
								string columnName2 = Texts.NotificationType;
								string columnName3 = Texts.NotificationLevel;
								string columnName4 = Texts.NotificationCode;
								string columnName5 = Texts.NotificationDescription;
								dataTable.Columns.Add(columnName, typeof(string));
								dataTable.Columns.Add(columnName2, typeof(string));
								dataTable.Columns.Add(columnName3, typeof(string));
								dataTable.Columns.Add(columnName4, typeof(string));
								dataTable.Columns.Add(columnName5, typeof(string));
								// Each row list holds exactly five strings in the order GetList
								// builds them, so indexes 0 to 4 map onto the five columns added
								// above.
								foreach (List<string> list in this.GetNotifications(uploadResponse))
								{
										DataRow dataRow = dataTable.NewRow();
										dataRow[columnName] = list[0];
										dataRow[columnName2] = list[1];
										dataRow[columnName3] = list[2];
										dataRow[columnName4] = list[3];
										dataRow[columnName5] = list[4];
										dataTable.Rows.Add(dataRow);
								}
								result = dataTable;
						}
						catch (Exception)
						{
								if (dataTable != null)
								{
										dataTable.Dispose();
								}
								throw;
						}
						return result;
				}

				private bool DisplayButtonShowNotifications(UploadResponse uploadResponse)
				{
						// The query is deferred, so Any stops at the first row instead of building
						// every notification.
						return this.GetNotifications(uploadResponse).Any<List<string>>();
				}

				private IEnumerable<List<string>> GetNotifications(UploadResponse uploadResponse)
				{
						// Rows start with the response-level entries, with Repartitor as their
						// origin, followed by each result's entries tagged with its end-receiver
						// text. For example, a response with two informations and one warning plus
						// one Error result holding one error yields four rows: Information,
						// Information, Warning, then Error.
						IEnumerable<List<string>> enumerable = new List<List<string>>();
						enumerable = enumerable.Concat(from information in uploadResponse.Notifications.Informations
						select this.GetList(Texts.Repartitor, Texts.Information, information));
						enumerable = enumerable.Concat(from warning in uploadResponse.Notifications.Warnings
						select this.GetList(Texts.Repartitor, Texts.Warning, warning));
						foreach (PlausibilityResult plausibilityResult in uploadResponse.PlausibilityResults)
						{
								// origin is declared inside the loop, so each deferred Select
								// captures its own receiver text, not the last one.
								string origin = TextGenerator.GetEndReceiverText(plausibilityResult.EndReceiver);
								enumerable = enumerable.Concat(from information in this.GetResultInformations(plausibilityResult)
								select this.GetList(origin, Texts.Information, information));
								enumerable = enumerable.Concat(from warning in this.GetResultWarings(plausibilityResult)
								select this.GetList(origin, Texts.Warning, warning));
								enumerable = enumerable.Concat(from error in this.GetResultErrors(plausibilityResult)
								select this.GetList(origin, Texts.Error, error));
						}
						return enumerable;
				}

				/// <summary>
				/// The order here fixes the column layout read back in GetNotificationsDataSource:
				/// origin, type, level text, code, description.
				/// </summary>
				private List<string> GetList(string origin, string type, Notification notification)
				{
						return new List<string>
						{
								origin,
								type,
								TextGenerator.GetLevelText(notification.Level),
								notification.Code,
								notification.Description
						};
				}

				/// <summary>
				/// Only Error and Success results carry informations. Other types return an empty
				/// array, so the Concat adds nothing for them.
				/// </summary>
				private IEnumerable<Notification> GetResultInformations(PlausibilityResult result)
				{
						switch (result.Type)
						{
								case PlausibilityResultType.Error:
										return ((PlausibilityResultError)result).Error.Informations;
								case PlausibilityResultType.Success:
										return ((PlausibilityResultSuccess)result).Notifications.Informations;
						}
						return new Notification[0];
				}

				/// <summary>
				/// The same type rule applies to warnings: Error and Success results supply them,
				/// and any other type yields none.
				/// </summary>
				private IEnumerable<Notification> GetResultWarings(PlausibilityResult result)
				{
						switch (result.Type)
						{
								case PlausibilityResultType.Error:
										return ((PlausibilityResultError)result).Error.Warnings;
								case PlausibilityResultType.Success:
										return ((PlausibilityResultSuccess)result).Notifications.Warnings;
						}
						return new Notification[0];
				}

				/// <summary>
				/// Errors come only from Error results; every other type contributes no error rows.
				/// </summary>
				private IEnumerable<Notification> GetResultErrors(PlausibilityResult result)
				{
						if (result.Type == PlausibilityResultType.Error)
						{
								return ((PlausibilityResultError)result).Error.Errors;
						}
						return new Notification[0];
				}

				/// <summary> 
				/// Clean up any resources being used.
				/// </summary>
				/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
				protected override void Dispose(bool disposing)
				{
						// components is disposed only during explicit disposal and only when the
						// designer created it.
						if (disposing && (this.components != null))
						{
								this.components.Dispose();
						}
						base.Dispose(disposing);
				}

				#region Code généré par le Concepteur de composants

				/// <summary> 
				/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
				/// le contenu de cette méthode avec l'éditeur de code.
				/// </summary>
				private void InitializeComponent()
				{
						System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UploadDataUserControl));
						this.groupBox1 = new System.Windows.Forms.GroupBox();
						this.flowLayoutPanel = new SeparatedFlowLayoutPanel();
						this.groupBox1.SuspendLayout();
						this.SuspendLayout();
						// 
						// groupBox1
						// 
						resources.ApplyResources(this.groupBox1, "groupBox1");
						this.groupBox1.Controls.Add(this.flowLayoutPanel);
						this.groupBox1.MinimumSize = new System.Drawing.Size(25, 25);
						this.groupBox1.Name = "groupBox1";
						this.groupBox1.TabStop = false;
						// 
						// flowLayoutPanel
						// 
						resources.ApplyResources(this.flowLayoutPanel, "flowLayoutPanel");
						this.flowLayoutPanel.MinimumSize = new System.Drawing.Size(25, 25);
						this.flowLayoutPanel.Name = "flowLayoutPanel";
						// 
						// UploadDataUserControl
						// 
						resources.ApplyResources(this, "$this");
						this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
						this.Controls.Add(this.groupBox1);
						this.Name = "UploadDataUserControl";
						this.groupBox1.ResumeLayout(false);
						this.groupBox1.PerformLayout();
						this.ResumeLayout(false);
						this.PerformLayout();
				}

				#endregion

				private System.ComponentModel.IContainer components;
				private System.Windows.Forms.GroupBox groupBox1;
				/// <summary>
				/// Receives every panel built by the dynamic initializers, in the order they are
				/// added.
				/// </summary>
				private SeparatedFlowLayoutPanel flowLayoutPanel;
		}
}
