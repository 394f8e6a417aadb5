/*
 * Stores the command's named value in the settings of its user configuration, passing true as the
 * last argument.
 */
namespace Quanotra.Banking.Api.Implementation.Commands
{
	/// <summary>
	/// Run the SetSettingCommand.
	/// </summary>
	internal class SetSettingCommandRunner : CommandRunner<SetSettingCommand>
	{
		public override void Run()
		{
			this.Settings.Set(this.Command.UserConfig, this.Command.Name, this.Command.Value, true);
		}
	}
}
