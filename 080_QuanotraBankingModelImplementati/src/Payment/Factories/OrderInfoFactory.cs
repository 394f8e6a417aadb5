/*
 * Builds IOrderInfo values and registers converters with the Factory base for the two nested
 * interfaces an order holds: its generation options and its dates.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Implementation.Payment.Factories
{
    internal sealed class OrderInfoFactory : Factory<IOrderInfo, OrderInfo>, IOrderInfoFactory
    {
        public OrderInfoFactory()
            : base(
                new InterfaceConverter<IOrderGenerationOptions, OrderGenerationOptions>(),
                new InterfaceConverter<IOrderDates, OrderDates>()
            )
        {
        }

        /// <summary>
        /// Arguments reach OrderInfo in the same order. The payments and fileNames sequences are
        /// stored as given, neither copied nor enumerated.
        /// </summary>
        public IOrderInfo Create(Guid identification, Guid ibanAccountId, string title, string text, IOrderDates dates, TransmissionStatus? status, IOrderGenerationOptions generationOptions, IEnumerable<string> payments, bool? isArchived, IEnumerable<string> fileNames)
        {
            return new OrderInfo(identification, ibanAccountId, title, text, dates, status, generationOptions, payments, isArchived, fileNames);
        }
    }
}
