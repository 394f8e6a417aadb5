/*
 * Builds order dates from optional creation, transmission, last modification and archiving dates,
 * with JSON conversion.
 */
using Quanotra.Banking.Base.Json;
using System;

namespace Quanotra.Banking.Model.Payment.Factories
{
    public interface IOrderDatesFactory : IJsonSerializable<IOrderDates>
    {
        IOrderDates Create(DateTime? creationDate, DateTime? transmissionDate, DateTime? lastModificationDate,
            DateTime? archivingDate);
    }
}
