namespace Quanotra.Banking.Api.Implementation.Commands
{
    class RemoveEndpointCommandRunner :
        CommandRunner<RemoveEndpointCommand>
    {
        public override void Run()
        {
            // Does nothing here; the issuer removes the sender's endpoint before the command reaches it.
        }
    }
}
