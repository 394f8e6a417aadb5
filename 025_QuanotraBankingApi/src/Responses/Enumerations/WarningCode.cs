/*
 * Warning codes with implicit values, from DropboxDetected = 0 to FileNotRenamed = 51, so
 * inserting or moving a member renumbers every member after it. Members are grouped by name
 * prefix: order transmission, manual transmission, manual and automatic synchronisation, synchro,
 * accounting plans, transactions and files.
 */
namespace Quanotra.Banking.Api.Responses.Enumerations
{
    public enum WarningCode
    {
        DropboxDetected,
        UserConnectionTimeout,
        IncorrectPassword,
        InvalidEbicsUserExport,
        SessionExpired,
        NoInternetConnection,
        PayServerUnsupportedBankVersion,
        /// <summary>
        /// The Order group runs from 7 to 16: one accepted transmission followed by nine reasons
        /// for an order not being transmitted.
        /// </summary>
        OrderTransmittedAccepted,
        OrderNotTransmittedUnaccepted,
        OrderNotTransmittedContractError,
        OrderNotTransmittedUnrecognizedContractByBank,
        OrderNotTransmittedPainNotSupported,
        OrderNotTransmittedSessionExpired,
        OrderNotTransmittedAccountWithErrors,
        OrderNotTransmittedServerNoCreditTransfer,
        OrderNotTransmittedContractNotOperational,
        OrderNotTransmittedMaximumTransmissionsExceeded,
        ManualTransmissionNoUploadAttached,
        ManualTransmissionFileSavedFallbackPath,
        ManualTransmissionFileSaved,
        ManualTransmissionFileUnsaved,
        ManualTransmissionDefaultExportPath,
        ManualSynchronizationNoDownloadAttached,
        ManualSynchronizationServerNoStatusReport,
        ManualSynchronizationServerNoNotification,
        ManualSynchronizationServerNoStatement,
        ManualSynchronizationServerNoEDocument,
        ManualSynchronizationContractNotOperational,
        ManualSynchronizationContractError,
        AutoSynchronizationUnrecognizedContractByBank,
        AutoSynchronizationDefaultDownloadsPath,
        AutoSynchronizationFilesSavedFallbackPath,
        AutoSynchronizationFilesUnsaved,
        /// <summary>
        /// The Synchro codes, 33 to 39, match SynchroException.Errors names once the Synchro prefix
        /// is added, except SynchroAlreadyAttached, which matches no Errors name even without its
        /// prefix.
        /// </summary>
        SynchroAlreadyAttached,
        SynchroUnavailable,
        SynchroNoMandate,
        SynchroLocalMandate,
        SynchroUnloggedAccount,
        SynchroFileMoved,
        SynchroUnknownError,
        AccountingPlansUndefinedCurrency,
        AccountingPlansOverlappingPeriods,
        AccountingPlansSameTemplateId,
        AccountingPlansObsolete,
        TransactionsWithErrors,
        /// <summary>
        /// The File codes, 45 to 51, close the enum, so a member appended after FileNotRenamed
        /// takes 52 without shifting any existing value.
        /// </summary>
        FileNotFound,
        FileIgnored,
        FileAlreadyProcessed,
        FileSavedFallbackPath,
        FileSaved,
        FileUnsaved,
        FileNotRenamed,
    }
}
