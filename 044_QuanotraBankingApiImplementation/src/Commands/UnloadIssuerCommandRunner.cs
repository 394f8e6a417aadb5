namespace Quanotra.Banking.Api.Implementation.Commands
{
    class UnloadIssuerCommandRunner :
        CommandRunner<UnloadIssuerCommand>
    {
        public override void Run()
        {
            // Does nothing here; the issuer marks itself unopened before the command reaches it.
        }
    }
}
