namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The service types supported by this software.
    /// </summary>
    public enum ServiceType
    {
        /// <summary>
        /// Service to upload payment orders
        /// </summary>
        UploadPaymentOrders,

        /// <summary>
        /// Download status reports
        /// </summary>
        DownloadStatusReports,

        /// <summary>
        /// Download notifications
        /// </summary>
        DownloadNotifications,

        /// <summary>
        /// Download statements
        /// </summary>
        DownloadStatements,

        /// <summary>
        /// Download Bvrs
        /// </summary>
        DownloadBvrs,

        /// <summary>
        /// Download Eedocuments
        /// </summary>
        DownloadEDocuments
    }
}
