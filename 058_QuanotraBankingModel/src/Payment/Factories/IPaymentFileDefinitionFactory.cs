/*
 * Builds a payment file definition for an order: its identification, a map from string keys to
 * string lists, and an optional sequence number and persistence flag.
 */
using Quanotra.Banking.Base.Json;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Payment.Factories
{
    public interface IPaymentFileDefinitionFactory : IJsonSerializable<IPaymentFileDefinition>
    {
        IPaymentFileDefinition Create(Guid orderId, string identification,
            Dictionary<string, IEnumerable<string>> orders, int? generationSequenceNumber,
            bool? avoidFilePersistance);
    }
}
