/*
 * Builds a panel that shows one salary-data download: the request and response ids and dates,
 * status rows chosen by the kind of salary result, and buttons that open tables of notifications,
 * LPP codes, employees, employee notifications and LPP contributions. The constructor first
 * creates the designer layout and then appends a two-column label/value layout and a button layout
 * to flowLayoutPanel, so InitializeComponent must run first. Each table has three methods: a
 * getter that pulls rows out of the response's SalaryResult, a Display check that adds the button
 * only when the getter yields a row, and a builder that turns the same rows into a DataTable for
 * DataGridViewForm when the button is clicked. The request and response are kept only by the
 * button actions, so each click reads them again.
 */
using Quanotra.Brirelio.Engine.Data;
using Quanotra.Brirelio.Gui.Forms;
using Quanotra.Brirelio.Gui.Layouts;
using Quanotra.Brirelio.Gui.Resources;
using Quanotra.Brirelio.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DownloadRequest = Quanotra.Brirelio.Engine.Data.DownloadRequest;
using DownloadResponse = Quanotra.Brirelio.Engine.Data.DownloadResponse;
using SalaryResult = Quanotra.Brirelio.Engine.Data.SalaryResult;

namespace Quanotra.Brirelio.Gui.UserControls
{
    public partial class DownloadDataUserControl :
        UserControl
    {
        /// <summary>
        /// Builds the designer layout first and then, outside design mode, fills it from the
        /// request and response. No field stores either object; they live on only inside the button
        /// actions created by InitializeButtons.
        /// </summary>
        public DownloadDataUserControl(DownloadRequest downloadRequest, DownloadResponse downloadResponse)
            : base()
        {
            this.InitializeComponent();

            // In design mode the control shows only its designer layout, and the request and
            // response are never read.
            if (!Util.InDesignMode)
            {
                this.InitializeDynamicComponent(downloadRequest, downloadResponse);
            }
        }

        /// <summary>
        /// Common controls come before buttons because each call appends its own sub-layout to
        /// flowLayoutPanel, and the flow panel shows its children in the order they were added.
        /// </summary>
        private void InitializeDynamicComponent(DownloadRequest downloadRequest, DownloadResponse downloadResponse)
        {
            this.InitializeCommonControls(downloadRequest, downloadResponse);
            this.InitializeButtons(downloadRequest, downloadResponse);
        }

        private void InitializeCommonControls(DownloadRequest downloadRequest, DownloadResponse downloadResponse)
        {
            // AddTwoColumnFlowLayout appends a new label/value layout. The rows below land in it
            // in call order: request id, request date, response id, response date, then the result
            // rows.
            var panel = this.flowLayoutPanel.AddTwoColumnFlowLayout();

            this.InitializeRequestId(panel, downloadRequest);
            this.InitializeRequestDate(panel, downloadRequest);

            this.InitializeResponseId(panel, downloadResponse);
            this.InitializeResponseDate(panel, downloadResponse);

            this.InitializeResults(panel, downloadResponse);
        }

        /// <summary>
        /// Adds up to five data buttons, each only when its table would have at least one row. Two
        /// buttons that open the request and response SOAP files follow, and these are added
        /// whatever the result.
        /// </summary>
        private void InitializeButtons(DownloadRequest downloadRequest, DownloadResponse downloadResponse)
        {
            var panel = this.flowLayoutPanel.AddButtonFlowLayout();

            // Each Display check enumerates the rows once, only to see whether one exists; the
            // click handler enumerates them again to fill the table.
            if (this.DisplayButtonGlobalNotifications(downloadResponse))
            {
                var text = Resources.Texts.ShowNotifications;
                // The lambda captures downloadResponse, so the table is built when the button is
                // clicked, not while the control is created.
                var action = new Action(() => this.HandleClickOnButtonShowNotifications(downloadResponse));

                panel.AddButton(text, action);
            }

            if (this.DisplayButtonLppCodes(downloadResponse))
            {
                var text = Resources.Texts.ShowLppCodes;
                var action = new Action(() => this.HandleClickOnButtonShowLppCodes(downloadResponse));

                panel.AddButton(text, action);
            }

            if (this.DisplayButtonEmployees(downloadResponse))
            {
                var text = Resources.Texts.ShowEmployees;
                var action = new Action(() => this.HandleClickOnButtonShowEmployees(downloadResponse));

                panel.AddButton(text, action);
            }

            if (this.DisplayButtonEmployeeNotifications(downloadResponse))
            {
                var text = Resources.Texts.ShowEmployeeNotifications;
                var action = new Action(() => this.HandleClickOnButtonShowEmployeeNotifications(downloadResponse));

                panel.AddButton(text, action);
            }

            if (this.DisplayButtonLppContributions(downloadResponse))
            {
                var text = Resources.Texts.ShowLppContributions;
                var action = new Action(() => this.HandleClickOnButtonShowLppContributions(downloadResponse));

                panel.AddButton(text, action);
            }

            // The count is read after the data buttons are added. When it reaches 4, the last
            // control gets a flow break so the controls added afterwards start a new line.
            // Example: a count of 5 puts the break on Controls[4]; a count of 3 adds no break, so
            // the file buttons stay on the same line.
            var controlCount = panel.Controls.Count;

            if (controlCount >= 4)
            {
                var displayedControl = panel.Controls[controlCount - 1];

                panel.SetFlowBreak(displayedControl, true);
            }
            
            {
                // The braces only scope text and action, so the same names can be reused for the
                // response button below.
                var text = Resources.Texts.ShowRequest;
                // Process.Start receives the SOAP file's full path only at click time, so any
                // failure to start it is raised from the click, not from construction.
                var action = new Action(() => Process.Start(downloadRequest.SoapFile.FullName));

                panel.AddButton(text, action);
            }

            {
                var text = Resources.Texts.ShowResponse;
                var action = new Action(() => Process.Start(downloadResponse.SoapFile.FullName));

                panel.AddButton(text, action);
            }
        }

        /// <summary>
        /// Each click builds a new DataTable from the response and hands it, together with this
        /// control, to DataGridViewForm.Show. The other four handlers follow the same pattern with
        /// their own table.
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

        #region Common controls

        /// <summary>
        /// The id text is passed to the layout unchanged, as the label's value.
        /// </summary>
        private void InitializeRequestId(TwoColumnFlowLayoutPanel panel, DownloadRequest downloadRequest)
        {
            var nameText = Resources.Texts.RequestId;
            var valueText = downloadRequest.Id;

            panel.AddLabeledValue(nameText, valueText);
        }

        private void InitializeRequestDate(TwoColumnFlowLayoutPanel panel, DownloadRequest downloadRequest)
        {
            var nameText = Resources.Texts.RequestDate;
            // Unlike the result dates further down, which use ToShortDateString, this uses the
            // parameterless ToString.
            var valueText = downloadRequest.Date.ToString();

            panel.AddLabeledValue(nameText, valueText);
        }

        private void InitializeResponseId(TwoColumnFlowLayoutPanel panel, DownloadResponse downloadResponse)
        {
            var nameText = Resources.Texts.ResponseId;
            var valueText = downloadResponse.Id;
            
            panel.AddLabeledValue(nameText, valueText);
        }

        private void InitializeResponseDate(TwoColumnFlowLayoutPanel panel, DownloadResponse downloadResponse)
        {
            var nameText = Resources.Texts.ResponseDate;
            var valueText = downloadResponse.Date.ToString();

            panel.AddLabeledValue(nameText, valueText);
        }

        /// <summary>
        /// Picks the status rows by SalaryResult.Type and, for Success, by the result's runtime
        /// class. Each branch casts the result, so overload resolution calls the InitializeResults
        /// overload for that class.
        /// </summary>
        private void InitializeResults(TwoColumnFlowLayoutPanel panel, DownloadResponse response)
        {
            var result = response.SalaryResult;

            // A Type value not listed here, or a Success result of any class not tested below,
            // throws NotImplementedException, which propagates out of the constructor.
            switch (result.Type)
            {
                case SalaryResultType.DataReleaseMissing:
                    // The casts are direct, so a result whose Type says DataReleaseMissing but
                    // whose class differs throws InvalidCastException here.
                    this.InitializeResults(panel, (SalaryResultDataReleaseMissing)result);
                    break;

                case SalaryResultType.Processing:
                    this.InitializeResults(panel, (SalaryResultProcessing)result);
                    break;

                case SalaryResultType.Error:
                    this.InitializeResults(panel, (SalaryResultError)result);
                    break;

                case SalaryResultType.Success:
                    // The is checks run in this order, and the first one that matches wins.
                    if (result is BvgLppSalaryResultSuccess)
                    {
                        this.InitializeResults(panel, result as BvgLppSalaryResultSuccess);
                    }
                    else if (result is TaxAtSourceSalaryResultSuccess)
                    {
                        this.InitializeResults(panel, result as TaxAtSourceSalaryResultSuccess);
                    }
                    else if (result is AhvAvsSalaryResultSuccess)
                    {
                        this.InitializeResults(panel, result as AhvAvsSalaryResultSuccess);
                    }
                    else if (result is SalaryQuittanceWithoutCompletion)
                    {
                        this.InitializeResults(panel, result as SalaryQuittanceWithoutCompletion);
                    }
                    else if (result is SalaryQuittanceWithCompletion)
                    {
                        this.InitializeResults(panel, result as SalaryQuittanceWithCompletion);
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }
                    break;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Shows a single status row; none of the result's own fields are read.
        /// </summary>
        private void InitializeResults(TwoColumnFlowLayoutPanel panel, SalaryResultDataReleaseMissing result)
        {
            var captionText = Resources.Texts.DownloadStatus;
            var valueText   = Resources.Texts.DataNotYetReleased;

            panel.AddLabeledValue(captionText, valueText);
        }

        private void InitializeResults(TwoColumnFlowLayoutPanel panel, SalaryResultProcessing result)
        {
            var captionText = Resources.Texts.DownloadStatus;
            var valueText   = Resources.Texts.DataNotYetAvailable;

            panel.AddLabeledValue(captionText, valueText);

            // The expected-date row is added only when the date is known, so a Processing result
            // yields either one row or two.
            if (result.ExpectedAvailabilityDate != null)
            {
                captionText = Resources.Texts.ExpectedDataAvailability;
                valueText   = result.ExpectedAvailabilityDate.Value.ToString();

                panel.AddLabeledValue(captionText, valueText);
            }
        }

        /// <summary>
        /// Starts with the Error status row, then adds fault type, message and detail rows only for
        /// the parts that are not null. For example, an error with a message but no fault code or
        /// detail gives two rows: status and message.
        /// </summary>
        private void InitializeResults(TwoColumnFlowLayoutPanel panel, SalaryResultError result)
        {
            var captionText = Resources.Texts.DownloadStatus;
            var valueText   = Resources.Texts.Error;

            panel.AddLabeledValue(captionText, valueText);

            if (result.Error.FaultCode != null)
            {
                captionText = Resources.Texts.ErrorType;
                // TextGenerator turns the fault code into display text rather than the raw value
                // being shown.
                valueText   = TextGenerator.GetFaultCodeString(result.Error.FaultCode.Value);

                panel.AddLabeledValue(captionText, valueText);
            }

            if (result.Error.Message != null)
            {
                captionText = Resources.Texts.Message;
                valueText   = result.Error.Message;

                panel.AddLabeledValue(captionText, valueText);
            }

            if (result.Error.Detail != null)
            {
                captionText = Resources.Texts.Detail;
                valueText   = result.Error.Detail;

                panel.AddLabeledValue(captionText, valueText);
            }
        }

        /// <summary>
        /// BvgLpp successes get six rows: the status, two dates in short-date form, and the
        /// identified, unknown and missing employee totals.
        /// </summary>
        private void InitializeResults(TwoColumnFlowLayoutPanel panel, BvgLppSalaryResultSuccess result)
        {
            {
                var captionText = Resources.Texts.DownloadStatus;
                var valueText   = Resources.Texts.Success;

                panel.AddLabeledValue(captionText, valueText);
            }

            {
                var captionText = Resources.Texts.DataValidityDate;
                var valueText   = result.ChangesConsideredUpTo.ToShortDateString();

                panel.AddLabeledValue(captionText, valueText);
            }

            {
                var captionText = Resources.Texts.DataValidAsOf;
                var valueText   = result.ValidAsOf.ToShortDateString();

                panel.AddLabeledValue(captionText, valueText);
            }

            {
                var captionText = Resources.Texts.NumberOfIdentifiedEmployees;
                // Each count reads Total from its group in EmployeeTotals, so EmployeeTotals and
                // all three groups must be non-null here.
                var valueText   = result.EmployeeTotals.Identified.Total.ToString();

                panel.AddLabeledValue(captionText, valueText);
            }

            {
                var captionText = Resources.Texts.NumberOfUnknownEmployees;
                var valueText   = result.EmployeeTotals.Unknown.Total.ToString();

                panel.AddLabeledValue(captionText, valueText);
            }

            {
                var captionText = Resources.Texts.NumberOfMissingEmployees;
                var valueText   = result.EmployeeTotals.Missing.Total.ToString();

                panel.AddLabeledValue(captionText, valueText);
            }
        }

        /// <summary>
        /// TaxAtSource successes show only the status and the date up to which changes were
        /// considered; the AhvAvs overload below does the same.
        /// </summary>
        private void InitializeResults(TwoColumnFlowLayoutPanel panel, TaxAtSourceSalaryResultSuccess result)
        {
            {
                var captionText = Resources.Texts.DownloadStatus;
                var valueText   = Resources.Texts.Success;

                panel.AddLabeledValue(captionText, valueText);
            }

            {
                var captionText = Resources.Texts.DataValidityDate;
                var valueText   = result.ChangesConsideredUpTo.ToShortDateString();

                panel.AddLabeledValue(captionText, valueText);
            }
        }

        private void InitializeResults(TwoColumnFlowLayoutPanel panel, AhvAvsSalaryResultSuccess result)
        {
            {
                var captionText = Resources.Texts.DownloadStatus;
                var valueText   = Resources.Texts.Success;

                panel.AddLabeledValue(captionText, valueText);
            }

            {
                var captionText = Resources.Texts.DataValidityDate;
                var valueText   = result.ChangesConsideredUpTo.ToShortDateString();

                panel.AddLabeledValue(captionText, valueText);
            }
        }

        /// <summary>
        /// Both quittance kinds show only a status row; the value text is the only thing that tells
        /// them apart.
        /// </summary>
        private void InitializeResults(TwoColumnFlowLayoutPanel panel, SalaryQuittanceWithoutCompletion result)
        {
            var captionText = Resources.Texts.DownloadStatus;
            var valueText   = Resources.Texts.QuittanceWithoutCompletion;

            panel.AddLabeledValue(captionText, valueText);
        }

        private void InitializeResults(TwoColumnFlowLayoutPanel panel, SalaryQuittanceWithCompletion result)
        {
            var captionText = Resources.Texts.DownloadStatus;
            var valueText   = Resources.Texts.QuittanceWithCompletion;

            panel.AddLabeledValue(captionText, valueText);
        }
        #endregion

        #region Notifications

        /// <summary>
        /// True when at least one global notification exists. Any stops after the first row, so
        /// only that row's projection runs.
        /// </summary>
        private bool DisplayButtonGlobalNotifications(DownloadResponse downloadResponse)
        {
            var notifications = this.GetGlobalNotifications(downloadResponse);

            return notifications.Any();
        }

        /// <summary>
        /// Builds a five-column string table whose column names are localized texts. Row values are
        /// taken by position from the lists made by GetList, so the column order here must match
        /// the list order there.
        /// </summary>
        private DataTable GetDataSourceForGlobalNotifications(DownloadResponse downloadResponse)
        {
            // Declared outside the try so that the catch can dispose a partly filled table before
            // rethrowing; on success the caller receives the table.
            DataTable dataTable = null;

            try
            {
                dataTable = new DataTable();

                var originColumnName              = Resources.Texts.NotificationOrigin;
                var typeColumnName                = Resources.Texts.NotificationType;
                var levelColumnName               = Resources.Texts.NotificationLevel;
                var codeColumnName                = Resources.Texts.NotificationCode;
                var descriptionColumnName         = Resources.Texts.NotificationDescription;

                dataTable.Columns.Add(originColumnName, typeof(string));
                dataTable.Columns.Add(typeColumnName, typeof(string));
                dataTable.Columns.Add(levelColumnName, typeof(string));
                dataTable.Columns.Add(codeColumnName, typeof(string));
                dataTable.Columns.Add(descriptionColumnName, typeof(string));

                foreach (var notification in this.GetGlobalNotifications(downloadResponse))
                {
                    var dataRow = dataTable.NewRow();

                    dataRow[originColumnName]      = notification[0];
                    dataRow[typeColumnName]        = notification[1];
                    dataRow[levelColumnName]       = notification[2];
                    dataRow[codeColumnName]        = notification[3];
                    dataRow[descriptionColumnName] = notification[4];

                    dataTable.Rows.Add(dataRow);
                }
            }
            catch (Exception)
            {
                if (dataTable != null)
                {
                    dataTable.Dispose();
                }

                // A throw with no operand rethrows the original exception with its stack trace
                // intact.
                throw;
            }

            return dataTable;
        }

        /// <summary>
        /// Joins five sequences in this order: the repartitor's informations and warnings from
        /// SalaryResult.Notifications, then the end receiver's informations, warnings and errors
        /// from the result. The source expressions, including the three GetResult calls, are
        /// evaluated when this method runs. Concat and select are lazy, so rows are projected only
        /// during enumeration.
        /// </summary>
        private IEnumerable<List<string>> GetGlobalNotifications(DownloadResponse downloadResponse)
        {
            // Starting from an empty list lets each block below be the same kind of Concat step.
            IEnumerable<List<string>> notifications = new List<List<string>>();

            notifications = notifications.Concat
            (
                from information
                in downloadResponse.SalaryResult.Notifications.Info
                select this.GetList
                (
                    Resources.Texts.Repartitor,
                    Resources.Texts.Information,
                    information
                )
            );

            notifications = notifications.Concat
            (
                from warning
                in downloadResponse.SalaryResult.Notifications.Warning
                select this.GetList
                (
                    Resources.Texts.Repartitor,
                    Resources.Texts.Warning,
                    warning
                )
            );

            notifications = notifications.Concat
            (
                from information
                in this.GetResultInformations(downloadResponse.SalaryResult)
                select this.GetList
                (
                    Resources.Texts.EndReceiver,
                    Resources.Texts.Information,
                    information
                )
            );

            notifications = notifications.Concat
            (
                from warning
                in this.GetResultWarnings(downloadResponse.SalaryResult)
                select this.GetList
                (
                    Resources.Texts.EndReceiver,
                    Resources.Texts.Warning,
                    warning
                )
            );

            // For every result other than SalaryResultError, GetResultErrors yields nothing, so
            // this step adds no rows.
            notifications = notifications.Concat
            (
                from error
                in this.GetResultErrors(downloadResponse.SalaryResult)
                select this.GetList
                (
                    Resources.Texts.EndReceiver,
                    Resources.Texts.Error,
                    error
                )
            );

            return notifications;
        }

        /// <summary>
        /// Returns the five cells in column order: origin, type, level text, code and description.
        /// DescriptionCode is converted with ToString.
        /// </summary>
        private List<string> GetList(string origin, string type, INotification notification)
        {
            var result = new List<string>()
            {
                origin,
                type,
                TextGenerator.GetLevelText(notification.QualityLevel),
                notification.DescriptionCode.ToString(),
                notification.Description
            };

            return result;
        }

        /// <summary>
        /// Returns an empty array rather than null for every non-Error result, so the Concat in
        /// GetGlobalNotifications always has a sequence to consume.
        /// </summary>
        private IEnumerable<INotification> GetResultErrors(SalaryResult result)
        {
            switch (result.Type)
            {
                case SalaryResultType.Error:
                    return ((SalaryResultError)result).Error.Errors;
                default:
                    return new INotification[0];
            }
        }
        #endregion

        #region LppCodes

        private bool DisplayButtonLppCodes(DownloadResponse downloadResponse)
        {
            var codes = this.GetLppCodes(downloadResponse);

            return codes.Any();
        }

        /// <summary>
        /// Two string columns, code and description, with one row for each LppCodeDefinition.
        /// </summary>
        private DataTable GetDataSourceForLppCodes(DownloadResponse downloadResponse)
        {
            DataTable dataTable = null;

            try
            {
                dataTable = new DataTable();

                var codeColumnName = Resources.Texts.LppCode;
                var descriptionColumnName = Resources.Texts.LppCodeDescription;

                dataTable.Columns.Add(codeColumnName, typeof(string));
                dataTable.Columns.Add(descriptionColumnName, typeof(string));

                foreach (var definition in this.GetLppCodes(downloadResponse))
                {
                    var dataRow = dataTable.NewRow();

                    dataRow[codeColumnName]        = definition.Code;
                    dataRow[descriptionColumnName] = definition.Description;

                    dataTable.Rows.Add(dataRow);
                }
            }
            catch (Exception)
            {
                if (dataTable != null)
                {
                    dataTable.Dispose();
                }

                throw;
            }

            return dataTable;
        }

        /// <summary>
        /// Only a Success result of class BvgLppSalaryResultSuccess supplies codes; every other
        /// case ends with the empty list at the bottom.
        /// </summary>
        private IEnumerable<LppCodeDefinition> GetLppCodes(DownloadResponse downloadResponse)
        {
            var result = downloadResponse.SalaryResult;

            switch (result.Type)
            {
                case SalaryResultType.Success:
                    if (result is BvgLppSalaryResultSuccess)
                    {
                        return (result as BvgLppSalaryResultSuccess).LppCodeDescriptions;
                    }
                    // A Success result of another class leaves the switch here and gets the empty
                    // list below.
                    break;
            }

            return new List<LppCodeDefinition>();
        }
        #endregion

        #region Employees
        
        private bool DisplayButtonEmployees(DownloadResponse downloadResponse)
        {
            var employees = this.GetEmployees(downloadResponse);

            return employees.Any();
        }

        /// <summary>
        /// Eight columns with one row per LppEmployee. Gender, civil status and category are turned
        /// into text by TextGenerator rather than shown as raw values.
        /// </summary>
        private DataTable GetDataSourceForEmployees(DownloadResponse downloadResponse)
        {
            DataTable dataTable = null;

            try
            {
                dataTable = new DataTable();

                var socialInsuranceIdColumnName = Resources.Texts.SocialInsuranceId;
                var avsInsuranceIdColumnName    = Resources.Texts.AvsInsuranceId;
                var lastNameColumnName          = Resources.Texts.LastName;
                var firstNameColumnName         = Resources.Texts.FirstName;
                var genderColumnName            = Resources.Texts.Gender;
                var birthDayColumnName          = Resources.Texts.BirthDay;
                var civilStatusColumnName       = Resources.Texts.CivilStatus;
                var categoryColumnName          = Resources.Texts.Category;

                dataTable.Columns.Add(socialInsuranceIdColumnName, typeof(string));
                dataTable.Columns.Add(avsInsuranceIdColumnName, typeof(string));
                dataTable.Columns.Add(lastNameColumnName, typeof(string));
                dataTable.Columns.Add(firstNameColumnName, typeof(string));
                dataTable.Columns.Add(genderColumnName, typeof(string));
                dataTable.Columns.Add(birthDayColumnName, typeof(DateTime));
                dataTable.Columns.Add(civilStatusColumnName, typeof(string));
                dataTable.Columns.Add(categoryColumnName, typeof(string));

                foreach (var employee in this.GetEmployees(downloadResponse))
                {
                    var dataRow = dataTable.NewRow();

                    dataRow[socialInsuranceIdColumnName] = employee.SocialInsuranceId;
                    dataRow[avsInsuranceIdColumnName]    = employee.AvsInsuranceId;
                    dataRow[lastNameColumnName]          = employee.LastName;
                    dataRow[firstNameColumnName]         = employee.FirstName;
                    dataRow[genderColumnName]            = TextGenerator.GetSexString(employee.Sex);
                    dataRow[birthDayColumnName]          = employee.BirthDay.ToString();
                    dataRow[civilStatusColumnName]       = TextGenerator.GetCivilStatusString(employee.CivilStatus);
                    dataRow[categoryColumnName]          = TextGenerator.GetEmployeeCategoryString(employee.Category);

                    dataTable.Rows.Add(dataRow);
                }
            }
            catch (Exception)
            {
                if (dataTable != null)
                {
                    dataTable.Dispose();
                }

                throw;
            }

            return dataTable;
        }

        /// <summary>
        /// Uses the same selection as GetLppCodes but returns LppPersons; every other result gets
        /// an empty list.
        /// </summary>
        private IEnumerable<LppEmployee> GetEmployees(DownloadResponse downloadResponse)
        {
            var result = downloadResponse.SalaryResult;

            switch (result.Type)
            {
                case SalaryResultType.Success:
                    if (result is BvgLppSalaryResultSuccess)
                    {
                        return (result as BvgLppSalaryResultSuccess).LppPersons;
                    }
                    break;
            }

            return new List<LppEmployee>();
        }
        #endregion

        #region EmployeeNotifications

        private bool DisplayButtonEmployeeNotifications(DownloadResponse downloadResponse)
        {
            var notifications = this.GetEmployeeNotifications(downloadResponse);

            return notifications.Any();
        }

        /// <summary>
        /// Eight string columns. The first four identify the employee and the last four describe
        /// the notification, matching the positions built by GetListForEmployeeNotification.
        /// </summary>
        private DataTable GetDataSourceForEmployeeNotifications(DownloadResponse downloadResponse)
        {
            DataTable dataTable = null;

            try
            {
                dataTable = new DataTable();

                var socialInsuranceIdColumnName = Resources.Texts.SocialInsuranceId;
                var avsInsuranceIdColumnName    = Resources.Texts.AvsInsuranceId;
                var lastNameColumnName          = Resources.Texts.LastName;
                var firstNameColumnName         = Resources.Texts.FirstName;
                var typeColumnName              = Resources.Texts.NotificationType;
                var levelColumnName             = Resources.Texts.NotificationLevel;
                var codeColumnName              = Resources.Texts.NotificationCode;
                var descriptionColumnName       = Resources.Texts.NotificationDescription;

                dataTable.Columns.Add(socialInsuranceIdColumnName, typeof(string));
                dataTable.Columns.Add(avsInsuranceIdColumnName, typeof(string));
                dataTable.Columns.Add(lastNameColumnName, typeof(string));
                dataTable.Columns.Add(firstNameColumnName, typeof(string));
                dataTable.Columns.Add(typeColumnName, typeof(string));
                dataTable.Columns.Add(levelColumnName, typeof(string));
                dataTable.Columns.Add(codeColumnName, typeof(string));
                dataTable.Columns.Add(descriptionColumnName, typeof(string));

                foreach (var notification in this.GetEmployeeNotifications(downloadResponse))
                {
                    var dataRow = dataTable.NewRow();

                    dataRow[socialInsuranceIdColumnName] = notification[0];
                    dataRow[avsInsuranceIdColumnName]    = notification[1];
                    dataRow[lastNameColumnName]          = notification[2];
                    dataRow[firstNameColumnName]         = notification[3];
                    dataRow[typeColumnName]              = notification[4];
                    dataRow[levelColumnName]             = notification[5];
                    dataRow[codeColumnName]              = notification[6];
                    dataRow[descriptionColumnName]       = notification[7];

                    dataTable.Rows.Add(dataRow);
                }
            }
            catch (Exception)
            {
                if (dataTable != null)
                {
                    dataTable.Dispose();
                }

                throw;
            }

            return dataTable;
        }

        /// <summary>
        /// An iterator: nothing runs until it is enumerated, and for any result that is not a
        /// BvgLpp success it reaches the break having yielded nothing. For each employee in
        /// LppPersons order, all informations come before all warnings. For example, two infos and
        /// one warning give three rows in that order.
        /// </summary>
        private IEnumerable<List<string>> GetEmployeeNotifications(DownloadResponse downloadResponse)
        {
            var result = downloadResponse.SalaryResult;

            switch (result.Type)
            {
                case SalaryResultType.Success:
                    if (result is BvgLppSalaryResultSuccess)
                    {
                        var success = result as BvgLppSalaryResultSuccess;

                        foreach (var employee in success.LppPersons)
                        {
                            foreach (var information in employee.Notifications.Info)
                            {
                                yield return this.GetListForEmployeeNotification
                                (
                                    employee,
                                    Resources.Texts.Information,
                                    information
                                );
                            }

                            foreach (var warning in employee.Notifications.Warning)
                            {
                                yield return this.GetListForEmployeeNotification
                                (
                                    employee,
                                    Resources.Texts.Warning,
                                    warning
                                );
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Copies the employee's identity into every row, so each notification row stands on its
        /// own in the grid.
        /// </summary>
        private List<string> GetListForEmployeeNotification(LppEmployee employee, string type, INotification notification)
        {
            var result = new List<string>()
            {
                employee.SocialInsuranceId,
                employee.AvsInsuranceId,
                employee.LastName,
                employee.FirstName,
                type,
                TextGenerator.GetLevelText(notification.QualityLevel),
                notification.DescriptionCode.ToString(),
                notification.Description
            };

            return result;
        }
        #endregion

        #region LppContributions

        private bool DisplayButtonLppContributions(DownloadResponse downloadResponse)
        {
            var contributions = this.GetLppContributions(downloadResponse);

            return contributions.Any();
        }

        /// <summary>
        /// Twelve columns. The three contribution amounts are typed decimal and the validity date
        /// DateTime, so those cells keep their value types instead of becoming text.
        /// </summary>
        private DataTable GetDataSourceForLppContributions(DownloadResponse downloadResponse)
        {
            DataTable dataTable = null;

            try
            {
                dataTable = new DataTable();

                var socialInsuranceIdColumnName = Resources.Texts.SocialInsuranceId;
                var avsInsuranceIdColumnName    = Resources.Texts.AvsInsuranceId;
                var lastNameColumnName          = Resources.Texts.LastName;
                var firstNameColumnName         = Resources.Texts.FirstName;
                var lppCodeColumnName           = Resources.Texts.LppCode;
                var mutationTypeColumnName      = Resources.Texts.LppCodeMutation;
                var mutationCodeColumnName      = Resources.Texts.LppCodeMutated;
                var employeColumnName           = Resources.Texts.LppContributionEmployee;
                var employerColumnName          = Resources.Texts.LppContributionEmployer;
                var thirdPartyColumnName        = Resources.Texts.LppContributionThirdParty;
                var validAsOfColumnName         = Resources.Texts.DataValidityDate;
                var errorColumnName             = Resources.Texts.Error;

                dataTable.Columns.Add(socialInsuranceIdColumnName, typeof(string));
                dataTable.Columns.Add(avsInsuranceIdColumnName, typeof(string));
                dataTable.Columns.Add(lastNameColumnName, typeof(string));
                dataTable.Columns.Add(firstNameColumnName, typeof(string));
                dataTable.Columns.Add(lppCodeColumnName, typeof(string));
                dataTable.Columns.Add(mutationTypeColumnName, typeof(string));
                dataTable.Columns.Add(mutationCodeColumnName, typeof(string));
                dataTable.Columns.Add(employeColumnName, typeof(decimal));
                dataTable.Columns.Add(employerColumnName, typeof(decimal));
                dataTable.Columns.Add(thirdPartyColumnName, typeof(decimal));
                dataTable.Columns.Add(validAsOfColumnName, typeof(DateTime));
                dataTable.Columns.Add(errorColumnName, typeof(string));

                foreach (var contribution in this.GetLppContributions(downloadResponse))
                {
                    var dataRow = dataTable.NewRow();

                    dataRow[socialInsuranceIdColumnName] = contribution[0];
                    dataRow[avsInsuranceIdColumnName]    = contribution[1];
                    dataRow[lastNameColumnName]          = contribution[2];
                    dataRow[firstNameColumnName]         = contribution[3];
                    dataRow[lppCodeColumnName]           = contribution[4];
                    dataRow[mutationTypeColumnName]      = contribution[5];
                    dataRow[mutationCodeColumnName]      = contribution[6];

                    // Amounts and the date are copied only when present; otherwise the cell keeps
                    // the new row's default, DBNull. Example: a valid contribution with an
                    // employee share of 120.50 and no employer share gives 120.50 in the employee
                    // cell and an empty employer cell.
                    if (contribution[7]  != null) dataRow[employeColumnName]    = contribution[7];
                    if (contribution[8]  != null) dataRow[employerColumnName]   = contribution[8];
                    if (contribution[9]  != null) dataRow[thirdPartyColumnName] = contribution[9];
                    if (contribution[10] != null) dataRow[validAsOfColumnName]  = contribution[10];
                    
                          dataRow[errorColumnName]       = contribution[11];

                    dataTable.Rows.Add(dataRow);
                }
            }
            catch (Exception)
            {
                if (dataTable != null)
                {
                    dataTable.Dispose();
                }

                throw;
            }

            return dataTable;
        }

        /// <summary>
        /// An iterator that yields one list for each contribution of each employee, in LppPersons
        /// order. For other results it yields nothing.
        /// </summary>
        private IEnumerable<List<object>> GetLppContributions(DownloadResponse downloadResponse)
        {
            var result = downloadResponse.SalaryResult;

            switch (result.Type)
            {
                case SalaryResultType.Success:
                    if (result is BvgLppSalaryResultSuccess)
                    {
                        var success = result as BvgLppSalaryResultSuccess;

                        foreach (var employee in success.LppPersons)
                        {
                            foreach (var contribution in employee.LppContributions)
                            {
                                yield return this.GetListForLppContribution
                                (
                                    employee,
                                    contribution
                                );
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds a twelve-item row in the column order used by GetDataSourceForLppContributions.
        /// Each optional part starts as null: the code and mutation texts depend on LppCode and its
        /// Mutation, the amounts and date come only from valid contributions, and the error text
        /// only from invalid ones.
        /// </summary>
        private List<object> GetListForLppContribution(LppEmployee employee, LppContribution contribution)
        {
            string lppCode        = null;
            string mutationType   = null;
            string mutationCode   = null;
            decimal? employee_    = null;
            decimal? employer     = null;
            decimal? thirdParty   = null;
            DateTime? validAsOf   = null;
            string error          = null;

            // Without an LppCode, the code and both mutation cells stay null. With a code but no
            // Mutation, only the code cell is filled.
            if (contribution.LppCode != null)
            {
                if (contribution.LppCode.Code != null)
                {
                    lppCode = contribution.LppCode.Code;
                }

                if (contribution.LppCode.Mutation != null)
                {
                    mutationType = TextGenerator.GetMutationTypeString(contribution.LppCode.Mutation.Kind);
                    mutationCode = contribution.LppCode.Mutation.Code;
                }
            }

            // Type decides the cast. Any other Type throws NotImplementedException, which can
            // surface through the enumeration in the click handler or, through the Display check,
            // in the constructor.
            switch (contribution.Type)
            {
                case LppContributionType.Valid:
                    var valid = (LppValidContribution)contribution;

                    // Each nullable is copied only when it is set, so a missing share stays null
                    // and later leaves its cell empty.
                    if (valid.EmployeeContribution != null) employee_  = valid.EmployeeContribution;
                    if (valid.EmployerContribution != null) employer   = valid.EmployerContribution;
                    if (valid.ThirdPartyContribution != null) thirdParty = valid.ThirdPartyContribution;
                    if (valid.ValidAsOf != null) validAsOf = valid.ValidAsOf;
                    
                    break;

                case LppContributionType.Invalid:
                    var invalid = (LppInvalidContribution)contribution;

                    // An invalid contribution has no amounts or date; only its Kind becomes the
                    // error text.
                    error = TextGenerator.GetInvalidLppContributionString(invalid.Kind);
                    break;
                
                default:
                    throw new NotImplementedException();
            }

            // The nullable amounts and date are boxed as they enter the list: with a value they
            // become decimal or DateTime objects, and without one they become null, which is what
            // the null checks in the table builder test.
            return new List<object>()
            {
                employee.SocialInsuranceId,
                employee.AvsInsuranceId,
                employee.LastName,
                employee.FirstName,
                lppCode,
                mutationType,
                mutationCode,
                employee_,
                employer,
                thirdParty,
                validAsOf,
                error
            };
        }
        #endregion

        #region Initialisation et libération

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds designer-created components that are not controls. Child controls
            // such as groupBox1 are disposed by base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Composants Windows Form

        /// <summary>
        /// Designer layout: a group box, configured from the resource file, holds flowLayoutPanel,
        /// which is the only container the dynamic code adds to. Layout is suspended while
        /// properties are set and resumed at the end. flowLayoutPanel must exist before
        /// InitializeDynamicComponent runs.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadDataUserControl));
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
            // DownloadDataUserControl
            // 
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
        /// Frames the flow panel; its caption and placement come from the resource file.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// Receives the two-column layout first and then the button layout.
        /// </summary>
        private Quanotra.Brirelio.Gui.Layouts.SeparatedFlowLayoutPanel flowLayoutPanel;
        #endregion

        #endregion

        #endregion
    }
}
