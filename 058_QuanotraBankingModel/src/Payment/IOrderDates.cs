/*
 * Holds an order's creation, transmission, last modification and archiving dates, each of which
 * may be null.
 */
using System;

namespace Quanotra.Banking.Model.Payment
{
    public interface IOrderDates
    {
        DateTime? CreationDate { get; }

        DateTime? TransmissionDate { get; }

        DateTime? LastModificationDate { get; }

        DateTime? ArchivingDate { get; }
    }
}
