/*
 * Passes the command's order fields, including ExpressExecution, straight to the order engine's
 * ModifyOrder. Unlike order creation, this runner fills in no account-based defaults and makes no
 * account existence check, so null values are handed on unchanged.
 */
using Quanotra.Banking.Engine.Payment;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class ModifyOrderInfoCommandRunner : CommandRunner<ModifyOrderInfoCommand>
    {
        public override void Run()
        {
            var orderEngine = EngineProvider.Get<IOrderEngine>();

            orderEngine.ModifyOrder(
                this.Command.UserConfig,
                this.Command.OrderId,
                this.Command.Title,
                this.Command.Text,
                this.Command.IbanAccountId,
                this.Command.IsSalary,
                this.Command.BatchBooking,
                this.Command.AdviceMode,
                this.Command.IsoSpecifications,
                this.Command.ChargeBearer,
                this.Command.ExpressExecution);
        }
    }
}
