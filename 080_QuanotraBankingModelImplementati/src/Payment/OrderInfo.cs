/*
 * Immutable summary of an order. It holds the order's identifiers, title and text, its nested
 * dates and generation options, its transmission status and archive flag, and the payments and
 * file names it covers.
 */
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Implementation.Payment
{
    internal sealed class OrderInfo : IOrderInfo
    {
        public OrderInfo(Guid identification, Guid ibanAccountId, string title, string text, IOrderDates dates, TransmissionStatus? status, IOrderGenerationOptions generationOptions, IEnumerable<string> payments, bool? isArchived, IEnumerable<string> fileNames)
        {
            this.Identification = identification;
            this.IbanAccountId = ibanAccountId;
            this.Title = title;
            this.Text = text;
            this.Dates = dates;
            this.Status = status;
            this.GenerationOptions = generationOptions;
            // Payments and FileNames keep the sequences passed in, not copies. A lazily built
            // sequence is enumerated again each time a reader walks it, and a mutable collection
            // can change under this object.
            this.Payments = payments;
            this.IsArchived = isArchived;
            this.FileNames = fileNames;
        }

        public Guid Identification { get; }
        public string Title { get; }
        public string Text { get; }
        public Guid IbanAccountId { get; }
        public IOrderDates Dates { get; }
        public TransmissionStatus? Status { get; }
        public bool? IsArchived { get; }
        public IOrderGenerationOptions GenerationOptions { get; }
        public IEnumerable<string> Payments { get; }
        public IEnumerable<string> FileNames { get; }
    }
}
