namespace Quanotra.Banking.Api.Implementation.Commands
{
    class InitializeCommandRunner :
        CommandRunner<InitializeCommand>
    {
        public override void Run()
        {
            // Does nothing here; the issuer loads its data, without recovery, before the command reaches it.
        }
    }
}
