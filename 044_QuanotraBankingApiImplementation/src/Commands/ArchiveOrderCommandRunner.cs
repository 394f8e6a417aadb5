/*
 * Archives an order by resolving the order engine and passing it the command's user configuration
 * and order id.
 */
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class ArchiveOrderCommandRunner : CommandRunner<ArchiveOrderCommand>
    {
        public override void Run()
        {
            var orderEngine = EngineProvider.Get<IOrderEngine>();
            orderEngine.ArchiveOrder(this.Command.UserConfig, this.Command.OrderId);
        }
    }
}
