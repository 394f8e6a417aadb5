/*
 * Pairs a procedure identifier with a factory for an empty payload; the constructor rejects null
 * for either, and AlternativeInformationPayload.Parse matches text on the identifier, then calls
 * the factory.
 */
using System;

namespace SwissQRInvoice.Model
{
    public sealed class AlternativeProcedure
    {
        public AlternativeProcedure(
            string identifier,
            Func<AlternativeInformationPayload> create)
        {
            Identifier = identifier ?? throw new ArgumentNullException(nameof(identifier));
            Create = create ?? throw new ArgumentNullException(nameof(create));
        }

        public string Identifier { get; }

        public Func<AlternativeInformationPayload> Create { get; }
    }
}
