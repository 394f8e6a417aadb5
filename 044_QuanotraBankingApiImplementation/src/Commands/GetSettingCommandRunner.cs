/*
 * Reads the setting named by the command, passing true to Settings.Get, and dispatches its value
 * as a SettingEvent.
 */
using Quanotra.Banking.Api.Implementation.Responses;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class GetSettingCommandRunner: CommandRunner<GetSettingCommand>
    {
        public override void Run()
        {
            var value = Settings.Get(this.Command.Name, true);
            this.DispatchEvent(new SettingEvent(value));
        }
    }
}
