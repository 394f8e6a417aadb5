/*
 * Numbers every command that ICommand.Type can carry to IService.SendCommand, grouped in regions
 * for issuers, data, synchronisation, payments, orders, Bvrs, contracts and reconciliation. Every
 * member has an explicit value, and the values run without gaps or repeats from 0 to 88. Moving or
 * inserting a line therefore never changes an existing number. The next unused value is 89.
 */
namespace Quanotra.Banking.Api.Commands
{
    /// <summary>
    /// The list of all possible commands to be sent to [the API](Quanotra.Banking.Api.IService)
    /// </summary>
    public enum CommandType
    {
        #region Generic
        /// <summary>
        /// Dummy holds 0, so an unassigned CommandType field or default(CommandType) reads as
        /// Dummy.
        /// </summary>
        Dummy = 0,
        LoadIssuer = 1,
        UnloadIssuer = 2,
        #endregion
        #region Data
        RepareData = 3,
        SaveData = 4,
        SaveDataStateless = 5,
        RestoreData = 6,
        Migrate = 7,
        CreateBackup = 8,
        DetectStoreAvailable = 9,
        SetSetting = 10,
        #endregion
        #region Synchro
        CheckSynchro = 11,
        CheckUpdatesSubscription = 12,
        #endregion
        #region Accounting plans
        CheckAccountingPlanTemplates = 13,
        #endregion
        #region Notifications
        AddElementsNotifications = 14,
        RemoveNotifications = 15,
        #endregion
        #region Payments
        CreatePayments = 16,
        DeletePayments = 17,
        AddPayments = 18,
        RemovePayments = 19,
        ModifyPayment = 20,
        ModifyPaymentsIbanAccount = 21,
        #endregion
        #region Orders
        CreateOrder = 22,
        DeleteOrder = 23,
        ArchiveOrder = 24,
        UnarchiveOrder = 25,
        SetOrderPaymentsStatus = 26,
        ModifyOrderInfo = 27,
        SetOrderUntransmitted = 28,
        GenerateOrdersFiles = 29,
        #endregion
        #region Bvrs
        AckBvrs = 30,
        UnackBvrs = 31,
        RemoveBvrs = 32,
        RestoreBvrs = 33,
        DeleteBvrs = 34,
        TransmitPaymentOrders = 35,
        #endregion
        #region Transaction
        Synchronize = 36,
        #endregion
        #region EFinance
        CreateEFinanceContract = 37,
        ModifyEFinanceContract = 38,
        EFinancePostFinanceIdLogin = 39,
        EFinancePostFinanceIdPasscodeLogin = 40,
        EFinanceMobileIdLogin = 41,
        EFinanceMobileIdSessionLogin = 42,
        EFinancePostFinanceAppLogin = 43,
        EFinancePostFinanceAppSessionLogin = 44,
        Logout = 45,
        RemoveContractPassword = 46,
        CheckAllContractsActivation = 47,
        CheckContractActivation = 48,
        #endregion
        #region Ebics
        CreateEbicsContract = 49,
        ModifyEbicsContract = 50,
        EbicsLogin = 51,
        ExportEbicsUser = 52,
        ExportEbicsUsers = 53,
        ImportEbicsUser = 54,
        #endregion
        #region Clx
        CreateClxContract = 55,
        ModifyClxContract = 56,
        ClxLogin = 57,
        ClxSessionLogin = 58,
        SetIbanAccount = 59,
        SetBvrAccount = 60,
        RemoveBankAccount = 61,
        RemoveTransmissionContract = 62,
        #endregion
        #region Reconciliation
        SetReconciliationActivation = 63,
        ModifyReconciliationStartingDate = 64,
        ModifyReconciliationTransaction = 65,
        ModifyReconciliationTransactionsCustomManagement = 66,
        RemoveReconciliationTransactions = 67,
        RestoreReconciliationTransactions = 68,
        DeleteReconciliationTransactions = 69,
        Reconciliate = 70,
        UnreconciliateTransactions = 71,
        ReaccountAllTransactions = 72,
        DeaccountAllTransactions = 73,
        #endregion
        /// <summary>
        /// GetSetting and GenerateQRInvoices sit outside any region but follow directly on the
        /// reconciliation block, which ends at 73.
        /// </summary>
        GetSetting = 74,
        /// <summary>
        /// Highest value of the first block; the members after it continue from 76.
        /// </summary>
        GenerateQRInvoices = 75,
        #region Issuer lifecycle
        PingIssuer = 76,
        DisposeIssuer = 77,
        RemoveEndpoint = 78,
        RemoveBroadcastEndpoint = 79,
        Initialize = 80,
        DeleteApplicationData = 81,
        /// <summary>
        /// CommandIgnored shares its name with CommandOperationException.Errors.CommandIgnored, but
        /// the two belong to separate enums and their numbers are unrelated (82 here, 1 there).
        /// </summary>
        CommandIgnored = 82,
        #endregion
        /// <summary>
        /// GetBvrs, at 83, lies outside the Bvrs region, whose members hold 30 to 35, so sorting by
        /// value does not group it with them.
        /// </summary>
        GetBvrs = 83,
        #region PostFinance
        /// <summary>
        /// This PostFinance block, 84 to 88, is separate from the EFinance PostFinance login
        /// members at 39 to 44; similar names do not share values.
        /// </summary>
        CreatePostFinanceContract = 84,
        LoginPostFinance = 85,
        LoginPostFinancePasscode = 86,
        MobileLoginPostFinance = 87,
        MobileSessionPostFinance = 88,
        #endregion
    }
}
