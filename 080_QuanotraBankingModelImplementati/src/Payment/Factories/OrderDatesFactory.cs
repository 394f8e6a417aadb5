/*
 * Builds an IOrderDates by passing the four optional dates to the OrderDates constructor in the
 * same order; a null argument leaves that date absent.
 */
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using System;

namespace Quanotra.Banking.Model.Implementation.Payment.Factories
{
    internal sealed class OrderDatesFactory : Factory<IOrderDates, OrderDates>, IOrderDatesFactory
    {
        public IOrderDates Create(DateTime? creationDate, DateTime? transmissionDate, DateTime? lastModificationDate, DateTime? archivingDate)
        {
            return new OrderDates(creationDate, transmissionDate, lastModificationDate, archivingDate);
        }
    }
}
