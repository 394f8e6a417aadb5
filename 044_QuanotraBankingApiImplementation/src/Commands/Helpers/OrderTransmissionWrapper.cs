/*
 * Bundles an order with its bank, debtor, currencies, transmission contract and generated payment
 * file for the manual and automatic transmitters. It also produces a file with the same content
 * whose name is built from the order title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Base;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal class OrderTransmissionWrapper
    {
        public OrderTransmissionWrapper(IOrderInfo order, IBank bank, IParty debtor, IEnumerable<string> currencies, ITransmissionContract contract, IFile paymentFile)
        {
            this.Order = order;
            this.Bank = bank;
            this.Debtor = debtor;
            this.Currencies = currencies;
            this.Contract = contract;
            this.PaymentFile = paymentFile;
        }

        public IFile GetPaymentFileWithTitleAsFileName()
        {
            var currenciesPart = StringExtensions.CombineTexts("_", this.Currencies
                .ToArray());

            // Backslash, slash and dot become "-", spaces become "_", and < > : " | ? * are
            // dropped before truncation to 26 characters. Example: title "Rent/Q1 v2.final" with
            // currencies CHF and EUR gives "pain001_Rent-Q1_v2-final_CHF_EUR", cut to
            // "pain001_Rent-Q1_v2-final_C.xml".
            return InterfaceProvider
                .Provide<IFileFactory>()
                .Create(($"pain001_{this.Order.Title.Replace('\\', '-').Replace('/', '-').Replace('.', '-').Replace(" ", "_").Replace("<", "").Replace(">", "").Replace(":", "").Replace("\"", "").Replace("|", "").Replace("?", "").Replace("*", "")}_{currenciesPart}").Truncate(26) + ".xml", PaymentFile.Content);
        }

        public IOrderInfo Order { get; }

        public IBank Bank { get; }

        public IParty Debtor { get; }

        public IEnumerable<string> Currencies { get; }

        public ITransmissionContract Contract { get; }

        public IFile PaymentFile { get; }
    }
}
