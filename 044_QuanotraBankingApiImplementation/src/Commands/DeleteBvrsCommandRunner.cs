/*
 * Deletes the BVRs listed in the command by id. The ids are dispatched in chunks through
 * ChunkifyAndDispatchProgression with the runner's Completion and Token.
 */
using System.Linq;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Engine.Bvr;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	internal class DeleteBvrsCommandRunner : CommandRunner<DeleteBvrsCommand>
	{
		public override void Run()
		{
			var context = NewProcessingContext();
			WriteToStore(context);
		}

		private void WriteToStore(ProcessingContext context)
		{
			var engine = EngineProvider.Get<IBvrEngine>();

			Command.BvrsIds.ChunkifyAndDispatchProgression(Completion, ids =>
			{
				// Each chunk is turned into an array before the engine call.
				engine.DeleteBvrs(Command.UserConfig, ids.ToArray());
			}, Token);
		}
	}
}
