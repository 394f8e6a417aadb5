namespace Quanotra.Banking.Api.Implementation.Commands
{

	/// <summary>
	/// Run the MigrateCommand.
	/// </summary>
	internal class MigrateCommandRunner : CommandRunner<MigrateCommand>
	{
		/// <summary>
		/// Does nothing; running this command has no effect.
		/// </summary>
		public override void Run()
		{
		}
	}
}
