/*
 * Describes an order: its id, linked IBAN account, title, text, dates, optional status and archive
 * flag, generation options, and names of payments and files.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Payment
{
    public interface IOrderInfo
    {
        Guid Identification { get; }

        Guid IbanAccountId { get; }

        string Title { get; }

        string Text { get; }

        IOrderDates Dates { get; }

        TransmissionStatus? Status { get; }

        bool? IsArchived { get; }

        IOrderGenerationOptions GenerationOptions { get; }

        /// <summary>
        /// Payments are held as strings, not as payment objects.
        /// </summary>
        IEnumerable<string> Payments { get; }

        IEnumerable<string> FileNames { get; }
    }
}
