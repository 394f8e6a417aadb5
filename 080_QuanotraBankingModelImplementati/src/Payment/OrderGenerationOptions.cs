/*
 * Holds the settings for generating an order as nine read-only values set once by the constructor.
 * Every non-string option is nullable, so an instance can record that an option was not given
 * instead of forcing false or a default enum value.
 */
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Model.Implementation.Payment
{
    internal sealed class OrderGenerationOptions : IOrderGenerationOptions
    {
        public OrderGenerationOptions(bool? isSalary, bool? batchBooking, AdviceMode? adviceMode, IsoSpecifications? isoSpecifications, string chargeBearer, string exportPath, ExecutionStatusStrategy? executionStatusStrategy, bool? expressExecution, bool? loadedFromLegacyConfig)
        {
            this.IsSalary = isSalary;
            this.BatchBooking = batchBooking;
            this.AdviceMode = adviceMode;
            this.IsoSpecifications = isoSpecifications;
            this.ChargeBearer = chargeBearer;
            this.ExportPath = exportPath;
            this.ExecutionStatusStrategy = executionStatusStrategy;
            this.ExpressExecution = expressExecution;
            this.LoadedFromLegacyConfig = loadedFromLegacyConfig;
        }

        public bool? IsSalary { get; }
        public bool? BatchBooking { get; }
        public AdviceMode? AdviceMode { get; }
        public IsoSpecifications? IsoSpecifications { get; }
        /// <summary>
        /// AtomicPayment also has a ChargeBearer. The two values are stored independently, and
        /// nothing here relates one to the other.
        /// </summary>
        public string ChargeBearer { get; }
        public string ExportPath { get; }
        public ExecutionStatusStrategy? ExecutionStatusStrategy { get; }
        public bool? ExpressExecution { get; }
        public bool? LoadedFromLegacyConfig { get; }
    }
}
