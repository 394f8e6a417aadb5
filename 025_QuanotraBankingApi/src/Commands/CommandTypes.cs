/*
 * Lists the command kinds, grouped by section comments into kernel, verification, payments,
 * orders, BVR, connections and contracts. No member sets a value, so each takes its position:
 * Dummy is 0, LoadIssuer 1, up to GetBvrs at 42.
 */
namespace Quanotra.Banking.Api.Commands
{
    public enum CommandTypes
    {
        /// <summary>
        /// As value 0, Dummy is also what an unassigned CommandTypes field holds.
        /// </summary>
        Dummy,

        // Kernel
        LoadIssuer,
        PingIssuer,

        // Verification

        RemoveNotifications,

        // Paiements

        CreatePayments,
        DeletePayments,
        ImportDtaOrder,
        ImportPayments,
        AddPayments,
        RemovePayments,

        // Ordres

        CreateOrder,
        DeleteOrder,
        CommitOrder,
        ArchiveOrder,
        UnarchiveOrder,
        SetOrderPaymentsStatus,
        ModifyOrderInfo,
        SetOrderUntransmitted,
        GenerateOrdersCopies,

        // BVR

        AckBvrs,
        UnackBvrs,
        RemoveBvrs,
        RestoreBvrs,

        TransmitPaymentOrders,

        // Connexions

        Synchronize,

        // Contrats

        // PostFinance J+

        CreatePostFinanceContract,
        LoginPostFinance,
        LoginPostFinancePasscode,
        MobileLoginPostFinance,
        MobileSessionPostFinance,
        Logout,
        RemoveContractPassword,

        CheckAllContractsActivation,
        CheckContractActivation,
        CreateEbicsContract,
        EbicsLogin,
        ExportEbicsUsers,
        ImportEbicsUser,

        // Gestion des contrats

        SetIbanAccount,
        SetBvrAccount,
        RemoveBankAccount,
        RemoveTransmissionContract,

        /// <summary>
        /// Appending new members after GetBvrs keeps every existing value; inserting one earlier
        /// renumbers all that follow.
        /// </summary>
        GetBvrs,
    }
}
