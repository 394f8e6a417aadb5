/*
 * Order generation settings: salary and batch flags, advice mode, ISO flavour, charge bearer,
 * export path, status strategy, express and legacy flags, each possibly unset.
 */
namespace Quanotra.Banking.Model.Payment
{
    public interface IOrderGenerationOptions
    {
        bool? IsSalary { get; }

        bool? BatchBooking { get; }

        AdviceMode? AdviceMode { get; }

        IsoSpecifications? IsoSpecifications { get; }

        string ChargeBearer { get; }

        string ExportPath { get; }

        ExecutionStatusStrategy? ExecutionStatusStrategy { get; }

        bool? ExpressExecution { get; }

        bool? LoadedFromLegacyConfig { get; }
    }
}
