using System.Threading.Tasks;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    class PingIssuerCommandRunner :
        CommandRunner<PingIssuerCommand>
    {
        public override async Task Run()
        {
            // Does nothing; the ping only has to reach the issuer.
            await Task.FromResult(true); // async execution required for runner interface
        }
    }
}
