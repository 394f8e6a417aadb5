/*
 * Writes salary results to a flat text file, choosing a concrete writer by the runtime type of the
 * result. A file is a sequence of sections: a title line, then rows whose columns are joined by
 * U+0002, with every line ended by U+0001. An extra U+0001 closes each section, so a section end
 * shows as an empty line. Each value has both control characters removed and null replaced by an
 * empty string, so no value can break the layout. A writer opens the file when it is constructed
 * and closes it on Dispose.
 */
using Quanotra.Brirelio.Model;
using Quanotra.Brirelio.Engine.Data;
using System;
using System.IO;
using System.Linq;
using System.Text;
using SalaryResult = Quanotra.Brirelio.Engine.Data.SalaryResult;

namespace Quanotra.Brirelio.Engine
{
    internal class IntegrationFileWriter
    {
        #region Factory

        /// <summary>
        /// Any other result type, including null, matches neither branch, so no writer is created
        /// and no file is opened or written. The using blocks close the stream even when Write
        /// throws.
        /// </summary>
        public static void WriteIntegrationFile(FileInfo outputFile, string id, SalaryResult results)
        {
            if (results is BvgLppSalaryResultSuccess)
            {
                using (var writer = new BvgLppIntegrationFileWriter(outputFile, id, results as BvgLppSalaryResultSuccess))
                {
                    writer.Write();
                }
            }
            else if (results is TaxAtSourceSalaryResultSuccess)
            {
                using (var writer = new TaxAtSourceIntegrationFileWriter(outputFile, id, results as TaxAtSourceSalaryResultSuccess))
                {
                    writer.Write();
                }
            }
        }

        #endregion
    }


    /// <summary>
    /// Subclasses override Write, call base.Write first so the id section leads, and then add their
    /// own sections using the protected helpers.
    /// </summary>
    internal abstract class IntegrationFileWriter<T> : IDisposable where T : SalaryResult
    {
        #region Constants

        private static class Constants
        {
            public const char LineSeparator = '\u0001';
            public const char ColumnSeparator = '\u0002';
        }

        #endregion

        #region Constructors

        protected IntegrationFileWriter(FileInfo outputFile, string id, T results)
        {
            // Passing false for append truncates any existing file, and the file is opened here,
            // so a writer must be disposed even if Write is never called.
            this.outputStream = new StreamWriter(outputFile.FullName, false, Encoding.GetEncoding("Windows-1252"));
            this.id = id;
            this.results = results;
        }

        #endregion

        #region Public methods

        public virtual void Write()
        {
            this.WriteId();
        }

        public void Dispose()
        {
            if (this.outputStream != null)
            {
				this.outputStream.Dispose();
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Info notifications are written before warnings, and the type column holds "information"
        /// or "warning".
        /// </summary>
        protected void WriteGlobalNotifications()
        {
            var notifications = this.results.Notifications;
            this.WriteSectionStart("notifications");

            this.WriteGlobalNotificationsHeader();
            foreach (var notification in notifications.Info)
            {
                this.WriteGlobalNotificationLine(notification, "information");
            }
            foreach (var notification in notifications.Warning)
            {
                this.WriteGlobalNotificationLine(notification, "warning");
            }

            this.WriteSectionEnd();
        }

        protected void WriteGlobalNotificationsHeader()
        {
            this.WriteSectionLine("type", "level", "code", "description");
        }

        protected void WriteGlobalNotificationLine(INotification notification, string type)
        {
            var levelString = this.GetLevelString(notification.QualityLevel);

            this.WriteSectionLine(type,
                                  levelString,
                                  notification.DescriptionCode.ToString(),
                                  notification.Description);
        }
        protected void WriteSectionStart(string title)
        {
            var data = this.PrepareStringForOutput(title);
            this.outputStream.Write(data + Constants.LineSeparator.ToString());
        }

        /// <summary>
        /// Each item is cleaned and the items are joined. Example: ("a", null, "b" + U+0002 + "c")
        /// becomes a, U+0002, U+0002, bc, U+0001, with null giving an empty column and the embedded
        /// separator removed.
        /// </summary>
        protected void WriteSectionLine(params string[] items)
        {
            var processedItems = items.Select(i => this.PrepareStringForOutput(i)).ToArray();
            var joinedItems = String.Join(Constants.ColumnSeparator.ToString(), processedItems);
            this.outputStream.Write(joinedItems + Constants.LineSeparator.ToString());
        }

        protected void WriteSectionEnd()
        {
            // This terminator follows the last row's own line separator, so a closed section ends
            // with two U+0001 characters in a row.
            this.outputStream.Write(Constants.LineSeparator);
        }

        /// <summary>
        /// The output text equals each QualityLevel member name; unlisted levels throw
        /// NotImplementedException.
        /// </summary>
        protected string GetLevelString(QualityLevel level)
        {
            switch (level)
            {
                case QualityLevel.Acceptance:
                    return "Acceptance";
                case QualityLevel.Plausibility:
                    return "Plausibility";
                case QualityLevel.Validity:
                    return "Validity";
                case QualityLevel.Comment:
                    return "Comment";
                default:
                    throw new NotImplementedException();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The id section has no header row, only one row holding the id; a null id gives a single
        /// empty column.
        /// </summary>
        void WriteId()
        {
            var currentRequestId = this.id;

            this.WriteSectionStart("id");
            this.WriteSectionLine(currentRequestId);
            this.WriteSectionEnd();
        }

        /// <summary>
        /// Dropping the separators, rather than escaping them, means a reader cannot recover the
        /// original characters.
        /// </summary>
        private string PrepareStringForOutput(string data)
        {
            if (data == null) return "";
            else return data.Replace(Constants.LineSeparator.ToString(), "").Replace(Constants.ColumnSeparator.ToString(), "");
        }

        #endregion

        #region Private fields

        protected readonly StreamWriter outputStream;
        protected readonly string id;
        protected readonly T results;

        #endregion
    }
}
