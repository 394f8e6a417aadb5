/*
 * Marks an order as untransmitted by setting its transmission status to Untransmitted through the
 * order engine, using the command's user config and order id.
 */
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class SetOrderUntransmittedCommandRunner : CommandRunner<SetOrderUntransmittedCommand>
    {
        public override void Run()
        {
            var orderEngine = this.EngineProvider.Get<IOrderEngine>();

            orderEngine.SetOrderTransmissionStatus(
                this.Command.UserConfig,
                this.Command.OrderId,
                TransmissionStatus.Untransmitted);
        }
    }
}
