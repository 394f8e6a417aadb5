/*
 * Transmits a batch of payment orders one at a time, either automatically over a contract's stored
 * session or through manual transmission. Run first generates the valid order wrappers, then
 * dispatches warnings computed from all requested order IDs, then transmits, and finally logs out
 * of the wrappers' contracts when asked to. During transmission, the IDs of contracts whose
 * sessions were missing or expired are collected and reported in one event. The IDs of orders
 * counted as transmitted are recorded as notifications.
 */
namespace Quanotra.Banking.Api.Implementation.Commands
{
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Notification;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Banking.Transmission.Login;

internal class TransmitPaymentOrdersCommandRunner
    : CommandRunner<TransmitPaymentOrdersCommand>
{
    public override void Run()
    {
        var context = this.NewProcessingContext();
        // Sequence numbers are increased while the wrappers are generated, before any transmission
        // starts. Each wrapper carries an order, its contract and its bank.
        var wrappers = OrderGenerator.Instance.GenerateValidOrderWrappers (context, this.Command.OrdersIds, increaseSequenceNumber: true);

        // Warnings are based on every requested order ID, not only on the ones that produced a
        // wrapper.
        this.DispatchWarnings(context);

        this.TransmitOrders(context, wrappers);

        // Logout is skipped in forced offline mode, because every order then goes through manual
        // transmission and no session is used.
        if (!this.Command.ForceOfflineTransmission.ToValue ()
            && this.Command.Logout.ToValue())
        {
            this.Logout(context, wrappers);
        }
    }

    private void DispatchWarnings(ProcessingContext context)
    {
        var accountEngine = EngineProvider.Get<IBankAccountEngine>();
        var orderEngine = EngineProvider.Get<IOrderEngine>();

        var orders = this.Command.OrdersIds
                          .Select (id => orderEngine.GetOrderInfo (this.Command.UserConfig, id))
                          .ToList ();
        // Accounts are loaded once and shared by both warning passes.
        var accounts = accountEngine.GetAllIbanAccounts(this.Command.UserConfig).ToList();

        this.DispatchManualTransmissionWarnings (context, orders, accounts);
        this.DispatchAccountsWithErrorsWarnings (context, orders, accounts);
    }

    private void DispatchManualTransmissionWarnings
    (
        ProcessingContext context,
        IEnumerable<IOrderInfo> orders,
        IEnumerable<IBankAccount> accounts
    )
    {
        var bankEngine = EngineProvider.Get<IBankEngine>();
        var contractEngine = EngineProvider.Get<ITransmissionContractEngine>();
        var bankingServiceEngine = EngineProvider.Get<IBankingServiceEngine>();

        var banks = bankEngine.GetAllBanks(this.Command.UserConfig).ToList();
        var contracts = contractEngine.GetAllContracts(this.Command.UserConfig).ToList();

        foreach (var order in orders)
        {
            // An order is considered only when exactly one account carries its IBAN account ID;
            // zero or several matches skip it.
            var unorderedAccounts = accounts.Where (_account => _account.Identification == order.IbanAccountId).ToList ();

            if (unorderedAccounts.Count () != 1)
            {
                continue;
            }

            var account = unorderedAccounts.Single ();

            // An account without a bank ID gets no compatible contracts and therefore never
            // triggers this warning.
            var compatibleContracts = account.BankId.HasValue
                                          ? contracts.Where (contract => contract.BankId == account.BankId.Value).ToList ()
                                          : new List<ITransmissionContract>();
            var availableServices   = bankingServiceEngine.GetServicesFromBankAccount (this.Command.UserConfig, account.Identification)
                                                          .ToList ();
            // A service counts as uploadable when its name starts with "Upload". Only the distinct
            // contract IDs of those services are kept.
            var uploadableServices  = availableServices.Where(service => service.Service.ToString().StartsWith("Upload"))
                                                       .Select (service => service.ContractId)
                                                       .Distinct ()
                                                       .ToList ();
            
            // Warns when the account's bank has at least one contract but the account has no
            // upload service. For example, two contracts for the bank with only non-upload
            // services gives the warning.
            if (compatibleContracts.Any() && ! uploadableServices.Any ())
            {
                context.DispatchWarning (WarningCode.OrderNotTransmittedPainNotSupported, order.Identification + ";" + account.Identification);
            }
        }
    }

    private void DispatchAccountsWithErrorsWarnings
    (
        ProcessingContext context,
        IEnumerable<IOrderInfo> orders,
        IEnumerable<IBankAccount> accounts
    )
    {
        var accountEngine = EngineProvider.Get<IBankAccountEngine>();

        foreach (var order in orders)
        {
            var unorderedAccounts = accounts.Where (_account => _account.Identification == order.IbanAccountId).ToList ();

            if (unorderedAccounts.Count () != 1)
            {
                continue;
            }
            
            var account = unorderedAccounts.Single ();

            // The cast to object makes the null test a plain reference check. Only an account
            // whose validation reports at least one error gets a warning naming the order and the
            // account.
            if (((object) account.Validation != null)
                && (account.Validation.Errors.Count() > 0))
            {
                context.DispatchWarning (WarningCode.OrderNotTransmittedAccountWithErrors, order.Identification + ";" + account.Identification);
            }
        }
    }

    private void TransmitOrders
    (
        ProcessingContext context,
        IEnumerable<OrderTransmissionWrapper> wrappers
    )
    {
        // Each failing order adds its contract ID here, so one contract can appear several times;
        // it is made distinct when reported.
        var expiredSessions = new List<System.Guid>();

        var contractEngine = EngineProvider.Get<ITransmissionContractEngine>();
        var notificationEngine = EngineProvider.Get<INotificationEngine>();
        var transmittedOrders = new List<string>();

        if (wrappers.Count() > 0)
        {
            // chunkSize 1 makes every chunk hold exactly one wrapper, which Single relies on.
            // Progress goes to Completion, and Token is passed along with the work.
            wrappers.ChunkifyAndDispatchProgression (this.Completion, chunk =>
            {
                var wrapper = chunk.Single();

                // Automatic transmission needs forced offline off, a contract and that contract
                // not deactivated. Every other case goes to manual transmission.
                if (!this.Command.ForceOfflineTransmission.ToValue () && wrapper.Contract != null && !wrapper.Contract.Desactivated.ToValue())
                {
                    if (this.TransmitAutomatically (context, wrapper))
                    {
                        transmittedOrders.Add(wrapper.Order.Identification.ToString ());
                    }
                    else
                    {
                        // A false result means no usable session, so the contract is reported as
                        // expired and the order is not recorded as transmitted.
                        expiredSessions.Add (wrapper.Contract.Identification);
                    }
                }
                else
                {
                    // Use ManualTransmit if transmitForce or wrapper has no contract or no longer an active session
                    if(ManualTransmitter.Instance.TransmitManually (context, wrapper))
                    {
                        transmittedOrders.Add(wrapper.Order.Identification.ToString ());
                    }
                }
            },
            token: Token,
            chunkSize: 1);

            if (expiredSessions.Count > 0)
            {
                // One blocking event lists each expired contract once.
                this.DispatchEvent (new ExpiredSessionsEvent (expiredSessions.Distinct ()), blocking: true);
            }

            if (transmittedOrders.Any())
            {
                // Notifications are added only when at least one order counted as transmitted.
                notificationEngine.AddElementsNotifications(context.Config, "Orders-Transmitted", transmittedOrders.ToArray());
            }
        }
    }

    /// <summary>
    /// Returns false only when no session is stored or a SessionExpiredException occurs. In every
    /// other case it returns true, including when CanTransmitAutomatically skipped the order or
    /// another listed exception was turned into a warning.
    /// </summary>
    private bool TransmitAutomatically
    (
        ProcessingContext context,
        OrderTransmissionWrapper wrapper
    )
    {
        var session = EngineProvider.Get<ITransmissionContractEngine> ().RetrieveSession (this.Command.UserConfig, wrapper.Contract.Identification);
        var isSessionValid = (session != null);

        if (isSessionValid)
        {
            try
            {
                if (this.CanTransmitAutomatically (context, wrapper))
                {
                    var result = FileTransmitter.Instance.TransmitOrderFile (context, session, wrapper);

                    // A non-null first item is a session, which is saved for the contract. The
                    // second item chooses the warning code passed below.
                    if (result.Item1 != null)
                    {
                        CommunicationHelper.Instance.SaveSession (context, wrapper.Contract, result.Item1);
                    }

                    context.DispatchWarning (result.Item2 ? WarningCode.OrderTransmittedAccepted : WarningCode.OrderTransmittedAccepted,
                                             wrapper.Order.Identification + ";" +
                                             wrapper.Order.IbanAccountId + ";" +
                                             wrapper.Contract.Identification);
                }
            }
            catch (SessionExpiredException)
            {
                context.DispatchWarning (WarningCode.OrderNotTransmittedUnaccepted, wrapper.Order.Identification.ToString ());

                return false; // No fallback possible
            }
            catch (LoginException)
            {
                // A LoginException becomes a warning with the order, account and contract IDs, and
                // the method still returns true.
                context.DispatchWarning (WarningCode.OrderNotTransmittedSessionExpired, wrapper.Order.Identification + ";" + wrapper.Order.IbanAccountId + ";" + wrapper.Contract.Identification);
            }
            catch (EbicsOperationException ex)
            {
                // Contract errors also carry the error code and message, giving
                // "orderId;accountId;contractId;code;message".
                context.DispatchWarning (WarningCode.OrderNotTransmittedContractError,                                         
                                         wrapper.Order.Identification          + ";" +
                                         wrapper.Order.IbanAccountId           + ";" +
                                         wrapper.Contract.Identification       + ";" +
                                         ex.ErrorCode                          + ";" +
                                         ex.Message);
            }
            catch (EFinanceException ex)
            {
                context.DispatchWarning (WarningCode.OrderNotTransmittedContractError,                                         
                                         wrapper.Order.Identification          + ";" +
                                         wrapper.Order.IbanAccountId           + ";" +
                                         wrapper.Contract.Identification       + ";" +
                                         ex.ErrorCode                          + ";" +
                                         ex.Message);
            }
            catch (ClxException ex)
            {
                context.DispatchWarning (WarningCode.OrderNotTransmittedContractError,                                         
                                         wrapper.Order.Identification          + ";" +
                                         wrapper.Order.IbanAccountId           + ";" +
                                         wrapper.Contract.Identification       + ";" +
                                         ex.ErrorCode                          + ";" +
                                         ex.Message);
            }

            return true;
        }
        else
        {
            // With no stored session, the warning carries only the order ID, and the false result
            // makes the caller record the contract as expired.
            context.DispatchWarning (WarningCode.OrderNotTransmittedUnaccepted, wrapper.Order.Identification.ToString ());

            return false;
        }
    }

    private bool CanTransmitAutomatically
    (
        ProcessingContext context,
        OrderTransmissionWrapper wrapper
    )
    {
        // The Pain001_CreditTransfer order type check applies only to EBICS; for CLX, a matching server on the
        // platform is enough.
        if (wrapper.Contract.Type == ContractType.Ebics)
        {
            // A missing server list, or no server for the contract's platform, rejects the order
            // without a warning.
            if (wrapper.Bank.EbicsServers == null)
            {
                return false;
            }
            var hostServer = EbicsHelper.Instance.ExtractEbicsServer (wrapper.Bank, (wrapper.Contract as IEbicsContract).Platform);
            if (hostServer == null)
            {
                return false;
            }

            // A server that lacks the credit-transfer order type rejects the order, with a warning
            // naming the order, account and contract.
            if (!hostServer.SupportedOrderTypes.ContainsKey (EbicsOrderType.Pain001_CreditTransfer))
            {
                context.DispatchWarning (WarningCode.OrderNotTransmittedServerNoCreditTransfer,
                                         wrapper.Order.Identification + ";" +
                                         wrapper.Order.IbanAccountId + ";" +
                                         wrapper.Contract.Identification);
                return false;
            }
        }
        else if (wrapper.Contract.Type == ContractType.Clx)
        {
            if (wrapper.Bank.ClxServers == null)
            {
                return false;
            }
            var hostServer = ClxHelper.Instance.ExtractClxServer (wrapper.Bank, (wrapper.Contract as IClxContract).Platform);
            if (hostServer == null)
            {
                return false;
            }
        }

        // Reached by EBICS and CLX contracts that passed their server checks, and directly by any
        // other contract type.
        if (!BankingHelper.Instance.IsContractOperational (context, wrapper.Contract.Identification))
        {
            context.DispatchWarning (WarningCode.OrderNotTransmittedContractNotOperational,
                                     wrapper.Order.Identification + ";" +
                                     wrapper.Order.IbanAccountId + ";" +
                                     wrapper.Contract.Identification);
            return false;
        }

        return true;
    }

    public void Logout
    (
        ProcessingContext context,
        IEnumerable<OrderTransmissionWrapper> wrappers
    )
    {
        // Each contract is logged out once, even when several orders used it; wrappers without a
        // contract are ignored.
        var contractIds = wrappers.Where (wrapper => wrapper.Contract != null)
                                  .Select (wrapper => wrapper.Contract.Identification)
                                  .Distinct ()
                                  .ToArray ();

        CommunicationHelper.Instance.Logout (context, contractIds);
    }
}
}
