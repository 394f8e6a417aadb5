/*
 * Runner for PingIssuerCommand whose Run does nothing and returns immediately.
 */
using System.Threading.Tasks;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    class PingIssuerCommandRunner :
        CommandRunner<PingIssuerCommand>
    {
        public override void Run()
        {
        }
    }
}
