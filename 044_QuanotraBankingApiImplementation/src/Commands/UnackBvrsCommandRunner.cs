/*
 * Clears acknowledgement of the command's BVRs chunk by chunk and revalidates each chunk right
 * after, through a processing context shared by all chunks.
 */
using System.Linq;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Engine.Bvr;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	internal class UnackBvrsCommandRunner : CommandRunner<UnackBvrsCommand>
	{
		public override void Run()
		{
			var context = NewProcessingContext();
			WriteToStore(context);
		}

		private void WriteToStore(ProcessingContext context)
		{
			var engine = EngineProvider.Get<IBvrEngine>();

			this.Command
				.BvrsIds
				.ChunkifyAndDispatchProgression(Completion, ids => 
				{
					engine.UnackBvrs(this.Command.UserConfig, ids.ToArray());
					// Follows UnackBvrs for the same ids, so validation sees the updated state.
					BvrsHelper.Instance.CompleteAndUpdateBvrsValidation(context, ids);
				}, 
				Token);
		}
	}
}
