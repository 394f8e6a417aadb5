/*
 * Entry point for turning atomic payments into a payment file, and for building generation options
 * from legacy settings. Generate groups payments into orders by PaymentOrderKey and hands the
 * groups to the file generator. GetCustomOptionsFromLegacyConfig asks PainConverterExtensions for
 * the euro flag and the custom settings, then packs them through the options factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Exceptions;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Business.Payment.Generation;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Business.Implementation.Payment.Generation
{
    internal sealed class PaymentGenerator : IPaymentGenerator
    {
        public IPaymentFile Generate(
            IUserConfig config,
            string softwareName,
            string softwareVersion,
            Guid paymentFileId,
            IEnumerable<IAtomicPayment> payments,
            IParty debtor,
            IOrderGenerationOptions generationOptions,
            int sequenceNumber)
        {
            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::Generation - Starting generation procedure for order with id {0}", paymentFileId);

            // The grouping is a deferred query. A payment missing its execution date or currency
            // therefore throws PaymentGenerationException only when the file generator enumerates
            // the groups.
            return Generators.FileGenerator.GenerateFile(
                this.SplitIntoPaymentOrders(payments),
                config,
                softwareName,
                softwareVersion,
                paymentFileId,
                debtor,
                generationOptions,
                sequenceNumber);
        }

        /// <summary>
        /// Example: with no settings file, no registry values and a non-matching bank code, this
        /// yields the Six specification, null batch booking, advice mode and charge bearer, and
        /// false as the last argument.
        /// </summary>
        public IOrderGenerationOptions GetCustomOptionsFromLegacyConfig(
            IUserConfig config,
            IParty debtor,
            bool isSalary)
        {
            var optionsFactory = InterfaceProvider.Provide<IOrderGenerationOptionsFactory>();

            var hasEuroSpecifications = PainConverterExtensions.UseEuroSpecifications(debtor, config);
            var customPainSettings = PainConverterExtensions.GetCustomPainSettings(config, isSalary);

            // The last argument is true when any legacy value was found: euro specifications, a
            // batch booking, an advice mode or a non-blank charge bearer.
            return optionsFactory.Create(
                isSalary,
                customPainSettings.Item1,
                customPainSettings.Item2,
                hasEuroSpecifications ? IsoSpecifications.Epc : IsoSpecifications.Six,
                customPainSettings.Item3,
                null,
                null,
                null,
                hasEuroSpecifications || customPainSettings.Item1 != null || customPainSettings.Item2 != null || !string.IsNullOrWhiteSpace(customPainSettings.Item3));
        }

        /// <summary>
        /// Payments are grouped by key equality, which ignores local instrument and service level
        /// for non-salary payments. Two such payments with the same date, currency and method
        /// therefore land in one order.
        /// </summary>
        private IEnumerable<IGrouping<PaymentOrderKey, IAtomicPayment>> SplitIntoPaymentOrders(IEnumerable<IAtomicPayment> payments)
        {
            return from p in payments
                   group p by new PaymentOrderKey(
                       p.RequestedExecutionDate,
                       p.Currency,
                       p.PaymentMethod,
                       p.LocalInstrument,
                       p.ServiceLevel,
                       p.IsSalary) into g
                   select g;
        }
    }
}
