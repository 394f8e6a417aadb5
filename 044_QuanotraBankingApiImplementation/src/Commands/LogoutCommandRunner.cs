/*
 * Logs out the command's single contract through the shared communication helper, using a freshly
 * created processing context.
 */
using Quanotra.Banking.Api.Implementation.Commands.Helpers;


namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class LogoutCommandRunner : CommandRunner<LogoutCommand>
    {
        public override void Run()
        {
            var context = NewProcessingContext();

            CommunicationHelper.Instance
                .Logout(context, new[] { Command.ContractId });
        }
    }
}
