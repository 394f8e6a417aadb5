/*
 * Reads the "version" file of the user's data store and discards the content, so the command only
 * performs the read and any exception it raises leaves Run.
 */
namespace Quanotra.Banking.Api.Implementation.Commands
{
	using Quanotra.Banking.Base;
	using Quanotra.Banking.Storage.File;


	/// <summary>
	/// Run the DetectStoreAvailableCommand.
	/// </summary>
	internal class DetectStoreAvailableCommandRunner : CommandRunner<DetectStoreAvailableCommand>
	{
		public override void Run()
		{
			var fileReader = InterfaceProvider.Provide<IFileReader>();
			fileReader.Read(this.Command.UserConfig, "version");
		}
	}
}
