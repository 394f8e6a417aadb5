/*
 * Uploads an order's payment file over the channel that matches the login session's contract type
 * and, when the bank accepts it, marks the order as automatically transmitted. TransmitOrderFile
 * renames the file from the wrapper and hands it to TransmitFile. TransmitFile switches on
 * session.Type to the EFinance, Ebics or Clx upload, and each returns a pair of session and
 * accepted flag. The Ebics and Clx paths resolve the contract and its bank to find the server, and
 * a missing server is logged and treated as not accepted. Unauthorized uploads are rethrown as
 * channel-specific exceptions, and one lazily created instance is shared through Instance.
 */
using System;
using System.Linq;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Clx;
using Quanotra.Banking.Transmission.Clx;
using Quanotra.Banking.Transmission.Ebics;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Transmission.PostFinance;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Clx;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal class FileTransmitter
    {
        public Tuple<ILoginSession, bool> TransmitOrderFile(ProcessingContext context, ILoginSession session, OrderTransmissionWrapper wrapper)
        {
            var file = wrapper.GetPaymentFileWithTitleAsFileName();
            // The file sent is the renamed copy, so the uploaded name comes from the order title
            // and currencies rather than from the wrapper's original PaymentFile.
            var login = TransmitFile(context, session, wrapper.Contract.Identification, wrapper.Order, file);
            if (login.Item2)
            {
                // The status update runs only when Item2 is true, so a rejected file leaves the
                // order's transmission status unchanged and the caller gets (null, false) instead
                // of whatever session the channel returned.
                wrapper.Order.UpdateAsTransmitted(context, Model.Payment.TransmissionStatus.AutomaticallyTransmitted);
                context.Logger.WriteLine(context.Config, "Api::CommandProcessor - Transmission of payment file {0} correctly executed", file.FileName);
                return login;
            }

            context.Logger.WriteLine(context.Config, "Api::CommandProcessor - The file {0} has not been accepted", file.FileName);

            return new Tuple<ILoginSession, bool>(null, false);
        }

        private Tuple<ILoginSession, bool> TransmitFile(ProcessingContext context, ILoginSession session, Guid contractId, Model.Payment.IOrderInfo order, Base.Utils.IFile file)
        {
            // A session type other than these three falls through to (null, false) without any log
            // entry.
            switch (session.Type)
            {
                case ContractType.EFinance:
                    return TransmitEFinanceFile(context, session, order, file);
                case ContractType.Ebics:
                    return TransmitEbicsFile(context, session, contractId, order, file);
                case ContractType.Clx:
                    return TransmitClxFile(context, session, contractId, order, file);
            }

            return new Tuple<ILoginSession, bool>(null, false);
        }

        /// <summary>
        /// EFinance and Ebics always put null in Item1; only the Clx path passes through a session
        /// returned by its transmitter.
        /// </summary>
        private Tuple<ILoginSession, bool> TransmitEFinanceFile(ProcessingContext context, ILoginSession session, Model.Payment.IOrderInfo order, Base.Utils.IFile file)
        {
            var transmitter = InterfaceProvider.Provide<IEFinanceTransmitter>();

            return new Tuple<ILoginSession, bool>(null, transmitter.UploadPaymentFile(context.Config, session, file, order.Title, context.Token).RunSync());
        }

        private Tuple<ILoginSession, bool> TransmitEbicsFile(ProcessingContext context, ILoginSession session, Guid contractId, Model.Payment.IOrderInfo order, Base.Utils.IFile file)
        {
            var transmissionEngine = context.Provider.Get<ITransmissionContractEngine>();

            var bankEngine = context.Provider.Get<IBankEngine>();

            var transmitter = InterfaceProvider.Provide<IEbicsTransmitter>();

            // The contract and its bank are loaded so the Ebics server can be picked from the
            // bank's servers by the contract's Platform.
            var contract = transmissionEngine.GetContract(context.Config, contractId);
            var bank = bankEngine.GetBank(context.Config, contract.BankId);
            // The contract is cast to IEbicsContract, so a contract of another kind throws
            // InvalidCastException here rather than returning false.
            var ebicsServer = EbicsHelper.Instance.ExtractEbicsServer(bank, ((Model.Account.IEbicsContract)contract).Platform);
            // Payment files always go up as Pain001_CreditTransfer; the order type the server expects is read from
            // its SupportedOrderTypes map with this key.
            var type = Model.Account.EbicsOrderType.Pain001_CreditTransfer;

            if (ebicsServer == null)
            {
                context.Logger.WriteLine(context.Config, "Api::FileTransmitter - Ebics server is null but should not!!!");
                return new Tuple<ILoginSession, bool>(null, false);
            }

            try
            {
                return new Tuple<ILoginSession, bool>(null, transmitter.UploadPaymentFile(context.Config, session, ebicsServer.SupportedOrderTypes[type], file, context.Token).RunSync());
            }
            catch (UnauthorizedOperationException ex)
            {
                // Only UnauthorizedOperationException is converted, keeping the server's order
                // type and the original exception as inner exception; any other exception from the
                // upload propagates unchanged.
                throw new EbicsOperationException(ebicsServer.SupportedOrderTypes[type], Transmission.Exceptions.EbicsOperationException.Errors.UnauthorizedPaymentsUpload, ex);
            }
        }

        private Tuple<ILoginSession, bool> TransmitClxFile(ProcessingContext context, ILoginSession session, Guid contractId, Model.Payment.IOrderInfo order, Base.Utils.IFile file)
        {
            var transmissionEngine = context.Provider.Get<ITransmissionContractEngine>();
            var bankAccountEngine = context.Provider.Get<IBankAccountEngine>();
            var clxEngine = context.Provider.Get<IClxEngine>();
            var bankEngine = context.Provider.Get<IBankEngine>();

            var transmitter = InterfaceProvider.Provide<IClxTransmitter>();

            var contract = transmissionEngine.GetContract(context.Config, contractId);
            var bank = bankEngine.GetBank(context.Config, contract.BankId);
            // As in the Ebics path, the contract's Platform selects the Clx server of the bank,
            // and a null result ends the attempt with (null, false) before any access or account
            // lookup.
            var clxServer = ClxHelper.Instance.ExtractClxServer(bank, ((Model.Account.IClxContract)contract).Platform);

            if (clxServer == null)
            {
                context.Logger.WriteLine(context.Config, "Api::FileTransmitter - Clx server is null but should not!!!");
                return new Tuple<ILoginSession, bool>(null, false);
            }

            // The access record, the order's IBAN account and the contract number are all read
            // from storage for each upload.
            var access = clxEngine.GetAccess(context.Config, ((Quanotra.Banking.Model.Account.IClxContract)contract).AccessId);
            var version = InterfaceProvider.Provide<IServiceFactory>().GetApiVersion(3);
            var account = bankAccountEngine.GetAccount(context.Config, order.IbanAccountId) as Model.Account.IIbanAccount;

            try
            {
                // The Clx upload needs the contract number, the IBAN of the order's debit account,
                // the access record and the server's client id and public client secret.
                var login = transmitter.UploadPaymentFile(context.Config, session, ((Model.Account.IClxContract)contract).ContractNumber, account.Iban, file, access, clxServer.ClientId, clxServer.PublicClientSecret, version, context.Token).RunSync();

                if (login.Item2)
                {
                    // The access object passed to the upload is written back through the Clx
                    // engine only when the upload was accepted.
                    clxEngine.UpdateAccess(context.Config, access);
                }
                return login;
            }
            catch (UnauthorizedOperationException ex)
            {
                throw new ClxException("Unauthorized payment upload", ClxException.Errors.UnauthorizedPaymentsUpload, ex);
            }
        }

        /// <summary>
        /// The instance is created on first read, and the private constructor makes this property
        /// the only way to get one.
        /// </summary>
        public static FileTransmitter Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FileTransmitter();
                }

                return instance;
            }
        }

        private static FileTransmitter instance;

        private FileTransmitter() { }
    }
}
