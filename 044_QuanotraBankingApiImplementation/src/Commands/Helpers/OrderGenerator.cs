/*
 * Turns a set of payment order ids into validated, transmittable payment files.
 * GenerateValidOrderWrappers loads each order and keeps the untransmitted ones whose IBAN account
 * passed validation, using GenerateValidDebtors. For each kept order it calls GenerateOrder, then
 * attaches the account's upload contract. GenerateOrder resolves generation options, with order
 * values taking precedence over account values. It then generates the payment file using a
 * sequence number taken from any stored file definition, validates it, builds the raw file and,
 * unless persistence is to be avoided, stores the definition and the raw file.
 */
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Exceptions;
using Quanotra.Banking.Business.Payment.Generation;
using Quanotra.Banking.Engine;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    class OrderGenerator
    {
        private static OrderGenerator instance;
        public static OrderGenerator Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new OrderGenerator();
                }
                return instance;
            }
        }

        private OrderGenerator() { }

        /// <summary>
        /// Orders that are not Untransmitted, or whose account is missing from validDebtors, are
        /// dropped without a warning. Only MaximumTransmissionsException is caught per order, so
        /// any other generation error aborts the whole call. The final ToList runs generation and
        /// persistence for every order before returning.
        /// </summary>
        public IEnumerable<OrderTransmissionWrapper> GenerateValidOrderWrappers(ProcessingContext context, IEnumerable<System.Guid> ordersIds, bool increaseSequenceNumber)
        {
            var bServiceEngine = context.Provider.Get<IBankingServiceEngine>();
            var contractEngine = context.Provider.Get<ITransmissionContractEngine>();
            var orderEngine = context.Provider.Get<IOrderEngine>();

            var orders = ordersIds.Select(orderId => orderEngine.GetOrderInfo(context.Config, orderId)).ToList();
            var validDebtors = this.GenerateValidDebtors(context, orders);
            return orders.Where(order => order.Status == TransmissionStatus.Untransmitted && validDebtors.ContainsKey(order.IbanAccountId)).Select(order =>
            {
                try
                {
                    var debtor = validDebtors[order.IbanAccountId];
                    var generationResult = this.GenerateOrder(context, order, debtor.Item2, increaseSequenceNumber);

                    var contractId = bServiceEngine.GetContract(context.Config, order.IbanAccountId, ServiceType.UploadPaymentOrders);
                    // A missing contract id or Guid.Empty yields a null contract in the wrapper.
                    var contract = (contractId.HasValue && contractId.Value != System.Guid.Empty) ? contractEngine.GetContract(context.Config, contractId.Value) : null;

                    return new OrderTransmissionWrapper(order, debtor.Item1, debtor.Item2, generationResult.Item2, contract, generationResult.Item1);
                }
                catch (MaximumTransmissionsException)
                {
                    // The warning payload is the order id and the account id, joined by ";".
                    context.DispatchWarning(WarningCode.OrderNotTransmittedMaximumTransmissionsExceeded, order.Identification.ToString() + ";" + order.IbanAccountId.ToString());
                    return null;
                }
            }).Where(wrapper => wrapper != null).ToList();
        }

        /// <summary>
        /// Builds one entry per distinct IbanAccountId. An account qualifies only when Validation
        /// is non-null and reports zero errors. Without a BankId, a new bank is built from the
        /// account's BankBranch with a fresh Guid. With a BankId, SingleOrDefault gives null when
        /// no bank matches.
        /// </summary>
        public Dictionary<System.Guid, System.Tuple<IBank, IParty>> GenerateValidDebtors(ProcessingContext context, IEnumerable<IOrderInfo> orders)
        {
            var factory = InterfaceProvider.Provide<IBankFactory>();
            var debtors = new Dictionary<System.Guid, System.Tuple<IBank, IParty>>();
            var bankAccountEngine = context.Provider.Get<IBankAccountEngine>();
            var banks = context.Provider.Get<IBankEngine>().GetAllBanks(context.Config);
            foreach (var ibaId in orders.Select(order => order.IbanAccountId).Distinct())
            {
                var iBankAccount = bankAccountEngine.GetAccount(context.Config, ibaId) as IIbanAccount;

                var bank = iBankAccount.BankId.HasValue ? banks.SingleOrDefault(bnk => bnk.Identification == iBankAccount.BankId.Value) : factory.Create(System.Guid.NewGuid(), 1, 1, iBankAccount.BankBranch, new List<ContractType>());

                if (iBankAccount.Validation != null && iBankAccount.Validation.Errors.Count() == 0)
                {
                    debtors.Add(ibaId, new System.Tuple<IBank, IParty>(bank, iBankAccount.Party));
                }
            }



            return debtors;
        }

        /// <summary>
        /// Returns the raw file together with the distinct currencies of the order's payments.
        /// Validation runs before the raw file is built and before anything is persisted.
        /// </summary>
        public System.Tuple<IFile, IEnumerable<string>> GenerateOrder(ProcessingContext context, IOrderInfo orderInfo, IParty debtor, bool increaseSequenceNumber)
        {
            var generationOptions = this.ResolveGenerationOptions(context, orderInfo);
            var generationResult = this.GeneratePaymentFile(context, orderInfo, debtor, generationOptions, increaseSequenceNumber);
            var file = generationResult.Item1;
            var avoidPersistance = generationResult.Item3;

            this.ValidatePaymentFile(context.Config, file, generationOptions.IsoSpecifications);
            var rawFile = file.GenerateRawFile(context.Config);

            var definition = file.Definition;
            if (!avoidPersistance)
            {
                this.PersistPaymentFile(context, orderInfo.Identification, rawFile, definition);
            }

            return new System.Tuple<IFile, IEnumerable<string>>(rawFile, generationResult.Item2);
        }

        private System.Tuple<IPaymentFile, IEnumerable<string>, bool> GeneratePaymentFile(ProcessingContext context, IOrderInfo orderInfo, IParty debtor, IOrderGenerationOptions generationOptions, bool increaseSequenceNumber)
        {
            var generator = InterfaceProvider.Provide<IPaymentGenerator>();
            var orderEngine = context.Provider.Get<IOrderEngine>();
            var paymentFileDefinitionEngine = context.Provider.Get<IPaymentFileDefinitionEngine>();
            var paymentFileDefinition = paymentFileDefinitionEngine.DefinitionExists(context.Config, orderInfo.Identification) ? paymentFileDefinitionEngine.GetDefinition(context.Config, orderInfo.Identification) : null;
            var avoidPersistance = paymentFileDefinition?.AvoidFilePersistance ?? false;
            // Worked example: with no stored definition the number is 1. With a stored number of
            // 4, increaseSequenceNumber true and persistence allowed, it is 5; in every other case
            // it stays 4.
            var sequenceNumber = paymentFileDefinition?.GenerationSequenceNumber == null ? 1 : paymentFileDefinition.GenerationSequenceNumber.Value + ((increaseSequenceNumber && !avoidPersistance) ? 1 : 0);

            var apiVersion = InterfaceProvider.Provide<IServiceFactory>().GetCompleteApiVersion();
            // Payments are collected across every PaymentStatus value, so the file includes
            // payments in any status.
            var orderPayments = System.Enum.GetValues<PaymentStatus>().SelectMany(status => orderEngine.GetPaymentsFromOrder(context.Config, orderInfo.Identification, status)).Select(payment => payment.GenerateTypeInformation()).ToList();
            // The third item is true when the definition asks to avoid persistence, or when the
            // number is not increased and a definition already exists. In the second case,
            // regenerating with the same sequence number leaves the stored definition and raw file
            // untouched.
            return new System.Tuple<IPaymentFile, IEnumerable<string>, bool>(generator.Generate(context.Config, "Crésus Banking", apiVersion, orderInfo.Identification, orderPayments, debtor, generationOptions, sequenceNumber), orderPayments.Select(payment => payment.Currency).Distinct().ToList(), avoidPersistance || (!increaseSequenceNumber && paymentFileDefinition != null));
        }

        private IOrderGenerationOptions ResolveGenerationOptions(ProcessingContext context, IOrderInfo orderInfo)
        {
            var bankAccountEngine = context.Provider.Get<IBankAccountEngine>();
            var orderGenOptFactory = InterfaceProvider.Provide<IOrderGenerationOptionsFactory>();

            // Generation options at the order level take precedence over the bank account options.
            // If none is specified in both, the default value is used.
            var account = (IIbanAccount)bankAccountEngine.GetAccount(context.Config, orderInfo.IbanAccountId);
            return orderGenOptFactory.Create(
                orderInfo.GenerationOptions?.IsSalary ?? account.GenerationOptions?.IsSalary,
                orderInfo.GenerationOptions?.BatchBooking ?? account.GenerationOptions?.BatchBooking,
                orderInfo.GenerationOptions?.AdviceMode ?? account.GenerationOptions?.AdviceMode,
                orderInfo.GenerationOptions?.IsoSpecifications ?? account.GenerationOptions?.IsoSpecifications,
                orderInfo.GenerationOptions?.ChargeBearer.EnsureNull() ?? account.GenerationOptions?.ChargeBearer.EnsureNull(),
                "",
                executionStatusStrategy: null,
                expressExecution: orderInfo.GenerationOptions?.ExpressExecution ?? account.GenerationOptions?.ExpressExecution,
                loadedFromLegacyConfig: false);
        }

        private void ValidatePaymentFile(IUserConfig config, IPaymentFile file, System.Nullable<IsoSpecifications> isoSpecifications)
        {
            var fileFactory = InterfaceProvider.Provide<IPaymentFileFactory>();
            fileFactory.ValidatePaymentFile(config, file, isoSpecifications);
        }

        /// <summary>
        /// The definition is stored first; the raw file is then stored under the order id.
        /// </summary>
        private void PersistPaymentFile(ProcessingContext context, System.Guid orderId, IFile rawFile, IPaymentFileDefinition definition)
        {
            var definitionEngine = context.Provider.Get<IPaymentFileDefinitionEngine>();
            var rawPaymentFileEngine = context.Provider.Get<IRawPaymentFileEngine>();
            definitionEngine.SetDefinitions(context.Config, new[] { definition });
            rawPaymentFileEngine.SetRawFile(context.Config, orderId, rawFile);
        }
    }
}
