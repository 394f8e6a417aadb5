/*
 * Builds order generation options; every flag and enum parameter is nullable, so each can be left
 * unset, and two strings give the charge bearer and export path.
 */
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Payment.Factories
{
    public interface IOrderGenerationOptionsFactory : IJsonSerializable<IOrderGenerationOptions>
    {
        IOrderGenerationOptions Create(bool? isSalary, bool? batchBooking, AdviceMode? adviceMode,
            IsoSpecifications? isoSpecifications, string chargeBearer, string exportPath,
            ExecutionStatusStrategy? executionStatusStrategy, bool? expressExecution, bool? loadedFromLegacyConfig);
    }
}
