/*
 * Passes the command's user config and order id to the order engine's UnarchiveOrder call, with no
 * other checks or steps.
 */
using Quanotra.Banking.Engine.Payment;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class UnarchiveOrderCommandRunner : CommandRunner<UnarchiveOrderCommand>
    {
        public override void Run()
        {
            var orderEngine = this.EngineProvider.Get<IOrderEngine>();

            orderEngine.UnarchiveOrder(this.Command.UserConfig, this.Command.OrderId);
        }
    }
}
