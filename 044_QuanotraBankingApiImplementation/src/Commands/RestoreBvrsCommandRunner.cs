/*
 * Restores the command's BVRs chunk by chunk and revalidates each chunk right after it is
 * restored, using one processing context shared by all chunks.
 */
using System.Linq;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Engine.Bvr;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	internal class RestoreBvrsCommandRunner : CommandRunner<RestoreBvrsCommand>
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
				engine.RestoreBvrs(Command.UserConfig, ids.ToArray());
				// Runs after RestoreBvrs for the same ids, so the helper works on BVRs that are
				// already restored.
				BvrsHelper.Instance.CompleteAndUpdateBvrsValidation(context, ids);
			}, Token);
		}
	}
}
