/*
 * Builds an IOrderGenerationOptions by passing its nine arguments, all nullable or strings,
 * unchanged and in the same order to the OrderGenerationOptions constructor. It supplies no
 * defaults, so an argument left null stays null on the result.
 */
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;

namespace Quanotra.Banking.Model.Implementation.Payment.Factories
{
    internal sealed class OrderGenerationOptionsFactory : Factory<IOrderGenerationOptions, OrderGenerationOptions>, IOrderGenerationOptionsFactory
    {
        public IOrderGenerationOptions Create(bool? isSalary, bool? batchBooking, AdviceMode? adviceMode, IsoSpecifications? isoSpecifications, string chargeBearer, string exportPath, ExecutionStatusStrategy? executionStatusStrategy, bool? expressExecution, bool? loadedFromLegacyConfig)
        {
            return new OrderGenerationOptions(isSalary, batchBooking, adviceMode, isoSpecifications, chargeBearer, exportPath, executionStatusStrategy, expressExecution, loadedFromLegacyConfig);
        }
    }
}
