/*
 * Builds order info from its ids, title, text, dates, optional status and archive flag, generation
 * options, and lists of payment and file names.
 */
using Quanotra.Banking.Base.Json;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Payment.Factories
{
    public interface IOrderInfoFactory : IJsonSerializable<IOrderInfo>
    {
        IOrderInfo Create(Guid identification, Guid ibanAccountId, string title, string text, IOrderDates dates,
            TransmissionStatus? status, IOrderGenerationOptions generationOptions, IEnumerable<string> payments,
            bool? isArchived, IEnumerable<string> fileNames);
    }
}
