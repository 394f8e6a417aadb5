/*
 * Builds a Windows Forms view of one download round trip. It shows request and response ids and
 * dates, then status rows that depend on the salary result kind, and then a row of buttons that
 * open data grids. The constructor runs the designer setup first, because the dynamic part adds
 * its sub-panels to flowLayoutPanel. Each data button is added only when its Get... enumeration
 * yields at least one item; the same enumeration is walked again on click to fill a fresh
 * DataTable for DataGridViewForm. The last two buttons are always added and open the stored SOAP
 * request and response files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.Gui.Forms;
using Quanotra.Brirelio3.Gui.Layouts;
using Quanotra.Brirelio3.Gui.Resources;
using System.Linq;

namespace Quanotra.Brirelio3.Gui.UserControls
{
	/// <summary>
	/// User control that renders one DownloadRequest and its DownloadResponse. It keeps no state
	/// beyond the designer fields; every click handler works from the objects captured when the
	/// buttons were created.
	/// </summary>
	public class DownloadDataUserControl : UserControl
	{
		public DownloadDataUserControl(DownloadRequest downloadRequest, DownloadResponse downloadResponse)
		{
			this.InitializeComponent();
			// Must follow InitializeComponent, since flowLayoutPanel is only created there.
			this.InitializeDynamicComponents(downloadRequest, downloadResponse);
		}

		private void InitializeDynamicComponents(DownloadRequest downloadRequest, DownloadResponse downloadResponse)
		{
			// Labeled values are added before the buttons, so the button sub-panel is added after
			// the value sub-panel.
			this.InitializeCommonControls(downloadRequest, downloadResponse);
			this.InitializeButtons(downloadRequest, downloadResponse);
		}

		private void InitializeCommonControls(DownloadRequest downloadRequest, DownloadResponse downloadResponse)
		{
			// The rows appear in call order: request id, request date, response id, response date,
			// then the rows for the result kind.
			var panel = this.flowLayoutPanel.AddTwoColumnFlowLayout();

			this.InitializeRequestId(panel, downloadRequest);
			this.InitializeRequestDate(panel, downloadRequest);
			this.InitializeResponseId(panel, downloadResponse);
			this.InitializeResponseDate(panel, downloadResponse);
			this.InitializeResults(panel, downloadResponse);
		}

		private void InitializeButtons(DownloadRequest downloadRequest, DownloadResponse downloadResponse)
		{
			var panel = this.flowLayoutPanel.AddButtonFlowLayout();

			// Each Display... check enumerates the matching data source, so a button appears only
			// when its grid would have at least one row.
			if (this.DisplayButtonGlobalNotifications(downloadResponse))
			{
				var text = Texts.ShowNotifications;
				// The lambda captures downloadResponse, so the table is built on each click, not
				// while the control is being set up.
				var handle = new Action(() => this.HandleClickOnButtonShowNotifications(downloadResponse));
				panel.AddButton(text, handle);
			}

			if (this.DisplayButtonLppCodes(downloadResponse))
			{
				var text = Texts.ShowLppCodes;
				var handle = new Action(() => this.HandleClickOnButtonShowLppCodes(downloadResponse));
				panel.AddButton(text, handle);
			}

			if (this.DisplayButtonEmployees(downloadResponse))
			{
				var text = Texts.ShowEmployees;
				var handle = new Action(() => this.HandleClickOnButtonShowEmployees(downloadResponse));
				panel.AddButton(text, handle);
			}

			if (this.DisplayButtonEmployeeNotifications(downloadResponse))
			{
				var text = Texts.ShowEmployeeNotifications;
				var handle = new Action(() => this.HandleClickOnButtonShowEmployeeNotifications(downloadResponse));
				panel.AddButton(text, handle);
			}

			if (this.DisplayButtonLppContributions(downloadResponse))
			{
				var text = Texts.ShowLppContributions;
				var handle = new Action(() => this.HandleClickOnButtonShowLppContributions(downloadResponse));
				panel.AddButton(text, handle);
			}

			// When the conditional buttons fill four or more slots, the last of them gets a flow
			// break so the two SOAP buttons start on a new row. Example: with all five data
			// buttons, count is 5 and Controls[4] breaks; with three, no break is set.
			var count = panel.Controls.Count;
			if (count >= 4)
			{
				var control = panel.Controls[count - 1];
				panel.SetFlowBreak(control, true);
			}

			{
				var text = Texts.ShowRequest;
				// Passes the request file's full path to Process.Start so the system opens it with
				// its associated program.
				var handle = new Action(() => Process.Start(downloadRequest.SoapFile.FullName));
				panel.AddButton(text, handle);
			}

			{
				var text = Texts.ShowResponse;
				var handle = new Action(() => Process.Start(downloadResponse.SoapFile.FullName));
				panel.AddButton(text, handle);
			}
		}

		/// <summary>
		/// The five click handlers share one pattern: build a new table from the response, then
		/// show it in a grid form with this control as the first argument.
		/// </summary>
		private void HandleClickOnButtonShowNotifications(DownloadResponse downloadResponse)
		{
			var dataSource = this.GetDataSourceForGlobalNotifications(downloadResponse);
			DataGridViewForm.Show(this, dataSource);
		}

		private void HandleClickOnButtonShowLppCodes(DownloadResponse downloadResponse)
		{
			var dataSource = this.GetDataSourceForLppCodes(downloadResponse);
			DataGridViewForm.Show(this, dataSource);
		}

		private void HandleClickOnButtonShowEmployees(DownloadResponse downloadResponse)
		{
			var dataSource = this.GetDataSourceForEmployees(downloadResponse);
			DataGridViewForm.Show(this, dataSource);
		}

		private void HandleClickOnButtonShowEmployeeNotifications(DownloadResponse downloadResponse)
		{
			var dataSource = this.GetDataSourceForEmployeeNotifications(downloadResponse);
			DataGridViewForm.Show(this, dataSource);
		}

		private void HandleClickOnButtonShowLppContributions(DownloadResponse downloadResponse)
		{
			var dataSource = this.GetDataSourceForLppContributions(downloadResponse);
			DataGridViewForm.Show(this, dataSource);
		}

		private void InitializeRequestId(TwoColumnFlowLayoutPanel panel, DownloadRequest downloadRequest)
		{
			var label = Texts.RequestId;
			var value = downloadRequest.Id;
			panel.AddLabeledValue(label, value);
		}

		private void InitializeRequestDate(TwoColumnFlowLayoutPanel panel, DownloadRequest downloadRequest)
		{
			var label = Texts.RequestDate;
			// The date is shown with a plain ToString(), unlike the short-date format used for the
			// success dates below.
			var value = downloadRequest.Date.ToString();
			panel.AddLabeledValue(label, value);
		}

		private void InitializeResponseId(TwoColumnFlowLayoutPanel panel, DownloadResponse downloadResponse)
		{
			var label = Texts.ResponseId;
			var value = downloadResponse.Id;
			panel.AddLabeledValue(label, value);
		}

		private void InitializeResponseDate(TwoColumnFlowLayoutPanel panel, DownloadResponse downloadResponse)
		{
			var label = Texts.ResponseDate;
			var value = downloadResponse.Date.ToString();
			panel.AddLabeledValue(label, value);
		}

		/// <summary>
		/// Dispatches on result.Type and casts to the matching subclass, so Type must agree with
		/// the runtime class or the cast throws InvalidCastException. Any other type throws
		/// NotSupportedException and stops the control from being built.
		/// </summary>
		private void InitializeResults(TwoColumnFlowLayoutPanel panel, DownloadResponse response)
		{
			var result = response.SalaryResult;
			switch (result.Type)
			{
				case SalaryResultType.DataReleaseMissing:
					this.InitializeResults(panel, (SalaryResultDataReleaseMissing) result);
					break;

				case SalaryResultType.Processing:
					this.InitializeResults(panel, (SalaryResultProcessing) result);
					break;

				case SalaryResultType.Error:
					this.InitializeResults(panel, (SalaryResultError) result);
					break;

				case SalaryResultType.Success:
					this.InitializeResults(panel, (SalaryResultSuccess) result);
					break;

				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Adds only the status row. No field of the result is read.
		/// </summary>
		private void InitializeResults(TwoColumnFlowLayoutPanel panel, SalaryResultDataReleaseMissing result)
		{
			var label1 = Texts.DownloadStatus;
			var value1 = Texts.DataNotYetReleased;
			panel.AddLabeledValue(label1, value1);
		}

		private void InitializeResults(TwoColumnFlowLayoutPanel panel, SalaryResultProcessing result)
		{
			var label1 = Texts.DownloadStatus;
			var value1 = Texts.DataNotYetAvailable;
			panel.AddLabeledValue(label1, value1);

			// The expected availability row is added only when the nullable date has a value.
			if (result.ExpectedAvailabilityDate != null)
			{
				var label2 = Texts.ExpectedDataAvailability;
				var value2 = result.ExpectedAvailabilityDate.Value.ToString();
				panel.AddLabeledValue(label2, value2);
			}
		}

		private void InitializeResults(TwoColumnFlowLayoutPanel panel, SalaryResultError result)
		{
			var label1 = Texts.DownloadStatus;
			var value1 = Texts.Error;
			panel.AddLabeledValue(label1, value1);

			// Fault code, message and detail are each optional, so this overload adds between one
			// and four rows. The fault code is turned into text by TextGenerator.
			if (result.Error.FaultCode != null)
			{
				var label2 = Texts.ErrorType;
				var value2 = TextGenerator.GetFaultCodeString(result.Error.FaultCode.Value);
				panel.AddLabeledValue(label2, value2);
			}

			if (result.Error.Message != null)
			{
				var label3 = Texts.Message;
				var value3 = result.Error.Message;
				panel.AddLabeledValue(label3, value3);
			}

			if (result.Error.Detail != null)
			{
				var label4 = Texts.Detail;
				var value4 = result.Error.Detail;
				panel.AddLabeledValue(label4, value4);
			}
		}

		private void InitializeResults(TwoColumnFlowLayoutPanel panel, SalaryResultSuccess result)
		{
			var label1 = Texts.DownloadStatus;
			var value1 = Texts.Success;
			panel.AddLabeledValue(label1, value1);

			var label2 = Texts.DataValidityDate;
			// ToShortDateString drops the time part of both dates.
			var value2 = result.ChangesConsideredUpTo.ToShortDateString();
			panel.AddLabeledValue(label2, value2);

			var label3 = Texts.DataValidAsOf;
			var value3 = result.ValidAsOf.ToShortDateString();
			panel.AddLabeledValue(label3, value3);

			var label4 = Texts.NumberOfIdentifiedEmployees;
			// The three employee counts come from EmployeeTotals and are shown as plain integers.
			var value4 = result.EmployeeTotals.NbIdentified.ToString();
			panel.AddLabeledValue(label4, value4);

			var label5 = Texts.NumberOfUnknownEmployees;
			var value5 = result.EmployeeTotals.NbUnknown.ToString();
			panel.AddLabeledValue(label5, value5);

			var label6 = Texts.NumberOfMissingEmployees;
			var value6 = result.EmployeeTotals.NbMissing.ToString();
			panel.AddLabeledValue(label6, value6);
		}

		private bool DisplayButtonGlobalNotifications(DownloadResponse downloadResponse)
		{
			// Any() stops at the first notification it finds, but each Select projection reached
			// before that point still runs.
			return this.GetGlobalNotifications(downloadResponse).Any();
		}

		private DataTable GetDataSourceForGlobalNotifications(DownloadResponse downloadResponse)
		{
			// Declared outside the try so the catch can dispose a partly built table before
			// rethrowing. On success the table goes to the caller.
			DataTable table = null;

			try
			{
				table = new DataTable();

				var column1 = Texts.NotificationOrigin;
				var column2 = Texts.NotificationType;
				var column3 = Texts.NotificationLevel;
				var column4 = Texts.NotificationCode;
				var column5 = Texts.NotificationDescription;

				table.Columns.Add(column1, typeof (string));
				table.Columns.Add(column2, typeof (string));
				table.Columns.Add(column3, typeof (string));
				table.Columns.Add(column4, typeof (string));
				table.Columns.Add(column5, typeof (string));

				// Each list holds five strings in the column order that GetList produces.
				foreach (var list in this.GetGlobalNotifications(downloadResponse))
				{
					var row = table.NewRow();
					row[column1] = list[0];
					row[column2] = list[1];
					row[column3] = list[2];
					row[column4] = list[3];
					row[column5] = list[4];
					table.Rows.Add(row);
				}
			}
			catch (Exception)
			{
				if (table != null)
				{
					table.Dispose();
				}

				throw;
			}

			return table;
		}

		private IEnumerable<List<string>> GetGlobalNotifications(DownloadResponse downloadResponse)
		{
			// Starts from an empty list and chains lazy Concat calls, so nothing is projected
			// until the result is enumerated. Rows come in this order: repartitor informations and
			// warnings, then end-receiver informations, warnings and errors.
			IEnumerable<List<string>> rtn = new List<List<string>>();

			// The repartitor rows read SalaryResult.Notifications for every result kind, whereas
			// the end-receiver rows depend on the kind, through the three helpers below.
			rtn = rtn.Concat(downloadResponse.SalaryResult.Notifications.Informations.Select(information => this.GetList(Texts.Repartitor, Texts.Information, information)));
			rtn = rtn.Concat(downloadResponse.SalaryResult.Notifications.Warnings.Select(warning => this.GetList(Texts.Repartitor, Texts.Warning, warning)));

			rtn = rtn.Concat(this.GetResultInformations(downloadResponse.SalaryResult).Select(information => this.GetList(Texts.EndReceiver, Texts.Information, information)));
			rtn = rtn.Concat(this.GetResultWarings(downloadResponse.SalaryResult).Select(warning => this.GetList(Texts.EndReceiver, Texts.Warning, warning)));
			rtn = rtn.Concat(this.GetResultErrors(downloadResponse.SalaryResult).Select(error => this.GetList(Texts.EndReceiver, Texts.Error, error)));

			return rtn;
		}

		/// <summary>
		/// Returns origin, type, level text, code and description in that order, matching the five
		/// columns of the global notifications table.
		/// </summary>
		private List<string> GetList(string origin, string type, Notification notification)
		{
			return new List<string>
			{
				origin,
				type,
				TextGenerator.GetLevelText(notification.Level),
				notification.Code,
				notification.Description,
			};
		}

		/// <summary>
		/// Error results take informations from their Error object and Success results from their
		/// notifications; every other kind yields an empty array.
		/// </summary>
		private IEnumerable<Notification> GetResultInformations(SalaryResult result)
		{
			switch (result.Type)
			{
				case SalaryResultType.Error:
					return ((SalaryResultError) result).Error.Informations;
				
				case SalaryResultType.Success:
					return ((SalaryResultSuccess) result).Notifications.Informations;
				
				default:
					return new Notification[0];
			}
		}

		/// <summary>
		/// Same dispatch as GetResultInformations, for warnings.
		/// </summary>
		private IEnumerable<Notification> GetResultWarings(SalaryResult result)
		{
			switch (result.Type)
			{
				case SalaryResultType.Error:
					return ((SalaryResultError) result).Error.Warnings;
				
				case SalaryResultType.Success:
					return ((SalaryResultSuccess) result).Notifications.Warnings;
				
				default:
					return new Notification[0];
			}
		}

		/// <summary>
		/// Only Error results carry error notifications; any other kind gives an empty array.
		/// </summary>
		private IEnumerable<Notification> GetResultErrors(SalaryResult result)
		{
			switch (result.Type)
			{
				case SalaryResultType.Error:
					return ((SalaryResultError) result).Error.Errors;
				
				default:
					return new Notification[0];
			}
		}

		private bool DisplayButtonLppCodes(DownloadResponse downloadResponse)
		{
			return this.GetLppCodes(downloadResponse).Any();
		}

		private DataTable GetDataSourceForLppCodes(DownloadResponse downloadResponse)
		{
			DataTable table = null;

			try
			{
				table = new DataTable();

				var column1 = Texts.LppCode;
				var column2 = Texts.LppCodeDescription;

				table.Columns.Add(column1, typeof (string));
				table.Columns.Add(column2, typeof (string));

				foreach (var lppCode in this.GetLppCodes(downloadResponse))
				{
					var row = table.NewRow();
					row[column1] = lppCode.Code;
					row[column2] = lppCode.Description;
					table.Rows.Add(row);
				}
			}
			catch (Exception)
			{
				if (table != null)
				{
					table.Dispose();
				}

				throw;
			}

			return table;
		}

		/// <summary>
		/// Only a Success result carries LPP code descriptions. Every other kind returns an empty
		/// list, which hides the button.
		/// </summary>
		private IEnumerable<LppCodeDefinition> GetLppCodes(DownloadResponse downloadResponse)
		{
			var result = downloadResponse.SalaryResult;

			switch (result.Type)
			{
				case SalaryResultType.Success:
					return ((SalaryResultSuccess) result).LppCodeDescriptions;

				default:
					return new List<LppCodeDefinition>();
			}
		}

		private bool DisplayButtonEmployees(DownloadResponse downloadResponse)
		{
			return this.GetEmployees(downloadResponse).Any();
		}

		/// <summary>
		/// Eight columns. The birth day column is typed DateTime and is fed BirthDay.ToString(), so
		/// the DataTable converts the string back on assignment.
		/// </summary>
		private DataTable GetDataSourceForEmployees(DownloadResponse downloadResponse)
		{
			DataTable table = null;

			try
			{
				table = new DataTable();

				var column1 = Texts.SocialInsuranceId;
				var column2 = Texts.AvsInsuranceId;
				var column3 = Texts.LastName;
				var column4 = Texts.FirstName;
				var column5 = Texts.Gender;
				var column6 = Texts.BirthDay;
				var column7 = Texts.CivilStatus;
				var column8 = Texts.Category;

				table.Columns.Add(column1, typeof (string));
				table.Columns.Add(column2, typeof (string));
				table.Columns.Add(column3, typeof (string));
				table.Columns.Add(column4, typeof (string));
				table.Columns.Add(column5, typeof (string));
				table.Columns.Add(column6, typeof (DateTime));
				table.Columns.Add(column7, typeof (string));
				table.Columns.Add(column8, typeof (string));

				foreach (var lppEmployee in this.GetEmployees(downloadResponse))
				{
					var row = table.NewRow();
					row[column1] = lppEmployee.SocialInsuranceId;
					row[column2] = lppEmployee.AvsInsuranceId;
					row[column3] = lppEmployee.LastName;
					row[column4] = lppEmployee.FirstName;
					// Sex, civil status and category are enums turned into display text by
					// TextGenerator.
					row[column5] = TextGenerator.GetSexString(lppEmployee.Sex);
					row[column6] = lppEmployee.BirthDay.ToString();
					row[column7] = TextGenerator.GetCivilStatusString(lppEmployee.CivilStatus);
					row[column8] = TextGenerator.GetEmployeeCategoryString(lppEmployee.Category);
					table.Rows.Add(row);
				}
			}
			catch (Exception)
			{
				if (table != null)
				{
					table.Dispose();
				}

				throw;
			}

			return table;
		}

		/// <summary>
		/// Returns LppPersons for Success results and an empty list for every other kind.
		/// </summary>
		private IEnumerable<LppEmployee> GetEmployees(DownloadResponse downloadResponse)
		{
			var result = downloadResponse.SalaryResult;

			switch (result.Type)
			{
				case SalaryResultType.Success:
					return ((SalaryResultSuccess) result).LppPersons;

				default:
					return new List<LppEmployee>();
			}
		}

		private bool DisplayButtonEmployeeNotifications(DownloadResponse downloadResponse)
		{
			return this.GetEmployeeNotifications(downloadResponse).Any();
		}

		private DataTable GetDataSourceForEmployeeNotifications(DownloadResponse downloadResponse)
		{
			DataTable table = null;

			try
			{
				table = new DataTable();

				var column1 = Texts.SocialInsuranceId;
				var column2 = Texts.AvsInsuranceId;
				var column3 = Texts.LastName;
				var column4 = Texts.FirstName;
				var column5 = Texts.NotificationType;
				var column6 = Texts.NotificationLevel;
				var column7 = Texts.NotificationCode;
				var column8 = Texts.NotificationDescription;

				table.Columns.Add(column1, typeof (string));
				table.Columns.Add(column2, typeof (string));
				table.Columns.Add(column3, typeof (string));
				table.Columns.Add(column4, typeof (string));
				table.Columns.Add(column5, typeof (string));
				table.Columns.Add(column6, typeof (string));
				table.Columns.Add(column7, typeof (string));
				table.Columns.Add(column8, typeof (string));

				// Each list holds eight strings in the order built by
				// GetListForEmployeeNotification.
				foreach (var list in this.GetEmployeeNotifications(downloadResponse))
				{
					var row = table.NewRow();
					row[column1] = list[0];
					row[column2] = list[1];
					row[column3] = list[2];
					row[column4] = list[3];
					row[column5] = list[4];
					row[column6] = list[5];
					row[column7] = list[6];
					row[column8] = list[7];
					table.Rows.Add(row);
				}
			}
			catch (Exception)
			{
				if (table != null)
				{
					table.Dispose();
				}

				throw;
			}

			return table;
		}

		/// <summary>
		/// Iterator method: for a result that is not Success no case matches, so it yields nothing.
		/// For Success it yields, for each employee in turn, that employee's informations and then
		/// their warnings.
		/// </summary>
		private IEnumerable<List<string>> GetEmployeeNotifications(DownloadResponse downloadResponse)
		{
			var result = downloadResponse.SalaryResult;

			switch (result.Type)
			{
				case SalaryResultType.Success:
					var success = ((SalaryResultSuccess) result);
					foreach (var lppEmployee in success.LppPersons)
					{
						foreach (var notification in lppEmployee.Notifications.Informations)
						{
							yield return this.GetListForEmployeeNotification(lppEmployee, Texts.Information, notification);
						}

						foreach (var notification in lppEmployee.Notifications.Warnings)
						{
							yield return this.GetListForEmployeeNotification(lppEmployee, Texts.Warning, notification);
						}
					}
					break;
			}
		}

		/// <summary>
		/// Repeats the employee's identity fields on every row, so one employee with three
		/// notifications gives three rows.
		/// </summary>
		private List<string> GetListForEmployeeNotification(LppEmployee employee, string type, Notification notification)
		{
			return new List<string>
			{
				employee.SocialInsuranceId,
				employee.AvsInsuranceId,
				employee.LastName,
				employee.FirstName,
				type,
				TextGenerator.GetLevelText(notification.Level),
				notification.Code,
				notification.Description,
			};
		}

		private bool DisplayButtonLppContributions(DownloadResponse downloadResponse)
		{
			return this.GetLppContributions(downloadResponse).Any();
		}

		/// <summary>
		/// The three contribution amounts and the validity date use typed columns. The error column
		/// is a string.
		/// </summary>
		private DataTable GetDataSourceForLppContributions(DownloadResponse downloadResponse)
		{
			DataTable table = null;

			try
			{
				table = new DataTable();

				var column1 = Texts.SocialInsuranceId;
				var column2 = Texts.AvsInsuranceId;
				var column3 = Texts.LastName;
				var column4 = Texts.FirstName;
				var column5 = Texts.LppCode;
				var column6 = Texts.LppCodeMutation;
				var column7 = Texts.LppCodeMutated;
				var column8 = Texts.LppContributionEmployee;
				var column9 = Texts.LppContributionEmployer;
				var column10 = Texts.LppContributionThirdParty;
				var column11 = Texts.DataValidityDate;
				var column12 = Texts.Error;

				table.Columns.Add(column1, typeof (string));
				table.Columns.Add(column2, typeof (string));
				table.Columns.Add(column3, typeof (string));
				table.Columns.Add(column4, typeof (string));
				table.Columns.Add(column5, typeof (string));
				table.Columns.Add(column6, typeof (string));
				table.Columns.Add(column7, typeof (string));
				table.Columns.Add(column8, typeof (decimal));
				table.Columns.Add(column9, typeof (decimal));
				table.Columns.Add(column10, typeof (decimal));
				table.Columns.Add(column11, typeof (DateTime));
				table.Columns.Add(column12, typeof (string));

				foreach (var list in this.GetLppContributions(downloadResponse))
				{
					var row = table.NewRow();
					row[column1] = list[0];
					row[column2] = list[1];
					row[column3] = list[2];
					row[column4] = list[3];
					row[column5] = list[4];
					row[column6] = list[5];
					row[column7] = list[6];

					// The list entries for indices 7 to 10 are null when a value is absent;
					// skipping them leaves the cell as DBNull. Example: an invalid contribution
					// leaves all four cells empty and fills only the error column.
					if (list[7] != null)
					{
						row[column8] = list[7];
					}

					if (list[8] != null)
					{
						row[column9] = list[8];
					}

					if (list[9] != null)
					{
						row[column10] = list[9];
					}

					if (list[10] != null)
					{
						row[column11] = list[10];
					}
					
					row[column12] = list[11];

					table.Rows.Add(row);
				}
			}
			catch (Exception)
			{
				if (table != null)
				{
					table.Dispose();
				}

				throw;
			}

			return table;
		}

		/// <summary>
		/// Yields one row per contribution per employee, only for Success results. An exception
		/// thrown while building a row surfaces to whichever caller is enumerating, including the
		/// Any() check that decides whether to show the button.
		/// </summary>
		private IEnumerable<List<object>> GetLppContributions(DownloadResponse downloadResponse)
		{
			var result = downloadResponse.SalaryResult;

			switch (result.Type)
			{
				case SalaryResultType.Success:
					var success = ((SalaryResultSuccess) result);
					foreach (var lppEmployee in success.LppPersons)
					{
						foreach (var contribution in lppEmployee.LppContributions)
						{
							yield return this.GetListForLppContribution(lppEmployee, contribution);
						}
					}
					break;
			}
		}

		/// <summary>
		/// Builds the twelve values in the exact order that GetDataSourceForLppContributions reads
		/// them by index.
		/// </summary>
		private List<object> GetListForLppContribution(LppEmployee employee, LppContribution contribution)
		{
			string lppCode = null;
			string lppCodeMutation = null;
			string lppCodeMutated = null;

			// The LPP code and its mutation are both optional. A mutation sets both the mutation
			// kind text and the mutated code.
			if (contribution.LppCode != null)
			{
				if (contribution.LppCode.Code != null)
				{
					lppCode = contribution.LppCode.Code;
				}

				if (contribution.LppCode.Mutation != null)
				{
					lppCodeMutation = TextGenerator.GetMutationTypeString(contribution.LppCode.Mutation.Kind);
					lppCodeMutated = contribution.LppCode.Mutation.Code;
				}
			}

			decimal? contributionEmployee = null;
			decimal? contributionEmployer = null;
			decimal? contributionThirdParty = null;
			DateTime? dataValidityDate = null;
			string error = null;

			// A valid contribution fills the amounts and the validity date, each only when
			// present. An invalid one fills only the error text. Any other type throws
			// NotSupportedException.
			switch (contribution.Type)
			{
				case LppContributionType.Valid:
					var validContribution = (LppValidContribution) contribution;

					if (validContribution.EmployeeContribution != null)
					{
						contributionEmployee = validContribution.EmployeeContribution.Value;
					}
					if (validContribution.EmployerContribution != null)
					{
						contributionEmployer = validContribution.EmployerContribution.Value;
					}
					if (validContribution.ThirdPartyContribution != null)
					{
						contributionThirdParty = validContribution.ThirdPartyContribution.Value;
					}
					if (validContribution.ValidAsOf != null)
					{
						dataValidityDate = validContribution.ValidAsOf.Value;
					}
					break;

				case LppContributionType.Invalid:
					var invalidContribution = (LppInvalidContribution) contribution;
					error = TextGenerator.GetInvalidLppContributionString(invalidContribution.Kind);
					break;

				default:
					throw new NotSupportedException();
			}

			// Boxing a nullable with no value gives a null reference, which is what the null
			// checks on list[7] to list[10] test for.
			return new List<object>
			{
				(object) employee.SocialInsuranceId,
				(object) employee.AvsInsuranceId,
				(object) employee.LastName,
				(object) employee.FirstName,
				(object) lppCode,
				(object) lppCodeMutation,
				(object) lppCodeMutated,
				(object) contributionEmployee,
				(object) contributionEmployer,
				(object) contributionThirdParty,
				(object) dataValidityDate,
				(object) error
			};
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// components is never assigned in InitializeComponent, so it stays null and this check
			// skips it.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. ApplyResources loads the localized properties for each control from the
		/// class resources, and the SuspendLayout and ResumeLayout pairs keep layout from running
		/// until every property is set.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DownloadDataUserControl));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.flowLayoutPanel = new Quanotra.Brirelio3.Gui.Layouts.SeparatedFlowLayoutPanel();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// groupBox1
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.flowLayoutPanel);
			this.groupBox1.MinimumSize = new System.Drawing.Size(25, 25);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// flowLayoutPanel
			resources.ApplyResources(this.flowLayoutPanel, "flowLayoutPanel");
			this.flowLayoutPanel.MinimumSize = new System.Drawing.Size(25, 25);
			this.flowLayoutPanel.Name = "flowLayoutPanel";
			// DownloadDataUserControl
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.Name = "DownloadDataUserControl";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Container for designer components; it remains null because no code shown here assigns
		/// it.
		/// </summary>
		private IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// Holds the two-column value sub-panel and the button sub-panel that are added at
		/// construction.
		/// </summary>
		private Layouts.SeparatedFlowLayoutPanel flowLayoutPanel;
	}
}
