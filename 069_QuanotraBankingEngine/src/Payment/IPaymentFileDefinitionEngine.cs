/*
 * Contract for payment file definitions keyed by order id under an IUserConfig. SetDefinitions
 * accepts many definitions at once, while delete, get and exists each work on one orderId.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Engine.Payment
{
    /// <summary>
    /// Keeps the payment file definition of an order.
    /// </summary>
    public interface IPaymentFileDefinitionEngine : IEngine
    {
        void SetDefinitions(IUserConfig config, params IPaymentFileDefinition[] definitions);
        void DeleteDefinition(IUserConfig config, Guid orderId);
        /// <summary>
        /// The only read not keyed by an orderId.
        /// </summary>
        IEnumerable<IPaymentFileDefinition> GetUnarchivedDefinitions(IUserConfig config);
        IPaymentFileDefinition GetDefinition(IUserConfig config, Guid orderId);
        bool DefinitionExists(IUserConfig config, Guid orderId);
    }
}
