using Quanotra.Banking.Api.Responses;
using System.Collections.Generic;

namespace Quanotra.Banking.Api.Implementation.Responses
{
    /// <summary>
    /// Event containing information about the result of an import processor processing.
    /// </summary>
    /// <seealso cref="Quanotra.Banking.Api.Implementation.Responses.Event"/>
    internal sealed class ImportSummaryEvent : Event
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImportSummaryEvent"/> class.
        /// </summary>
        /// <param name="importedFiles">The imported files.</param>
        /// <param name="downloadedFiles">The downloaded files.</param>
        /// <param name="processedFiles">The processed files.</param>
        /// <param name="importedBvrsNo">The imported swiss bvrs no.</param>
        /// <param name="importedStatementsNo">The imported swiss statements no.</param>
        /// <param name="acceptedPaymentsNo">The accepted payments no.</param>
        /// <param name="rejectedPaymentsNo">The rejected payments no.</param>
        /// <param name="executedPaymentsNo">The executed payments no.</param>
        public ImportSummaryEvent(IEnumerable<string> importedFiles,  IEnumerable<string> downloadedFiles, IEnumerable<string> processedFiles, int importedBvrsNo, int importedStatementsNo,
            int acceptedPaymentsNo, int rejectedPaymentsNo, int executedPaymentsNo) : base(EventType.ImportSummary)
        {
            // All three file lists are stored as given and are not copied, so a lazy or mutable
            // sequence reflects later changes.
            ImportedFiles             = importedFiles;
            DownloadedFiles           = downloadedFiles;
            ProcessedFiles            = processedFiles;
            // The counts are stored without validation, and nothing here ties them to the lengths
            // of the file lists.
            ImportedBvrsNo            = importedBvrsNo;
            ImportedStatementsNo      = importedStatementsNo;
            AcceptedPaymentsNo        = acceptedPaymentsNo;
            RejectedPaymentsNo        = rejectedPaymentsNo;
            ExecutedPaymentsNo        = executedPaymentsNo;
        }

        /// <summary>
        /// Gets the imported files.
        /// </summary>
        /// <value>The imported files.</value>
        public IEnumerable<string> ImportedFiles { get; }

        /// <summary>
        /// Gets the downloaded files.
        /// </summary>
        /// <value>The downloaded files.</value>
        public IEnumerable<string> DownloadedFiles { get; }

        /// <summary>
        /// Gets the processed files.
        /// </summary>
        /// <value>The processed files.</value>
        public IEnumerable<string> ProcessedFiles { get; }

        /// <summary>
        /// Gets the imported Swiss BVRs no.
        /// </summary>
        /// <value>The imported  Swiss BVRs no.</value>
        public int ImportedBvrsNo { get; }

        /// <summary>
        /// Gets the imported Swiss statements no.
        /// </summary>
        /// <value>The imported Swiss statements no.</value>
        public int ImportedStatementsNo { get; }

        /// <summary>
        /// Gets the accepted payments no.
        /// </summary>
        /// <value>The accepted payments no.</value>
        public int AcceptedPaymentsNo { get; }

        /// <summary>
        /// Gets the rejected payments no.
        /// </summary>
        /// <value>The rejected payments no.</value>
        public int RejectedPaymentsNo { get; }
        /// <summary>
        /// Gets the executed payments no.
        /// </summary>
        /// <value>The executed payments no.</value>
        public int ExecutedPaymentsNo { get; }


    }
}
