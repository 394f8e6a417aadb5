/*
 * Hands the command's order ids to OrderGenerator.GenerateValidOrderWrappers with a new processing
 * context and a false flag.
 */
using Quanotra.Banking.Api.Implementation.Commands.Helpers;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class GenerateOrdersFilesCommandRunner : CommandRunner<GenerateOrdersFilesCommand>
    {
        public override void Run()
        {
            var context = this.NewProcessingContext();
            OrderGenerator.Instance.GenerateValidOrderWrappers(context, this.Command.OrdersIds, false);
        }
    }
}
