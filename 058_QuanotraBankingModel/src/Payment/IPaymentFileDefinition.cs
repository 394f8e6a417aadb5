/*
 * Describes a file for an order: identification, a map from string keys to string lists, optional
 * sequence number and persistence flag.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Payment
{
    public interface IPaymentFileDefinition
    {
        Guid OrderId { get; }

        string Identification { get; }

        Dictionary<string, IEnumerable<string>> Orders { get; }

        int? GenerationSequenceNumber { get; }

        bool? AvoidFilePersistance { get; }
    }
}
