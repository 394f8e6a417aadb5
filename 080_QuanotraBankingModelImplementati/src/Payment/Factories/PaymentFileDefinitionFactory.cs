/*
 * Creates PaymentFileDefinition objects. It passes the order id, the identification, the orders
 * grouped by string key, and the nullable generation sequence number and persistence flag straight
 * to the constructor, so null values arrive as null.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Base;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;

namespace Quanotra.Banking.Model.Implementation.Payment.Factories
{
  internal class PaymentFileDefinitionFactory :
    Factory<IPaymentFileDefinition, Payment.PaymentFileDefinition>,
    IPaymentFileDefinitionFactory
  {
    public IPaymentFileDefinition Create(Guid orderId, string identification, Dictionary<string, IEnumerable<string>> orders, int? generationSequenceNumber, bool? avoidFilePersistance)
    {
      return new Payment.PaymentFileDefinition(orderId, identification, orders, generationSequenceNumber, avoidFilePersistance);
    }
  }
}
