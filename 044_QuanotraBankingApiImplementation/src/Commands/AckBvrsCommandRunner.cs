/*
 * Acknowledges the BVRs whose ids the command lists. It hands them to the BVR engine chunk by
 * chunk through ChunkifyAndDispatchProgression, passing Completion and Token along.
 */
using System.Linq;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Engine.Bvr;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	internal class AckBvrsCommandRunner : CommandRunner<AckBvrsCommand>
	{
		public override void Run()
		{
			var engine = EngineProvider.Get<IBvrEngine>();

			this.Command
				.BvrsIds
				.ChunkifyAndDispatchProgression(Completion, ids => engine.AckBvrs(this.Command.UserConfig, ids.ToArray()), Token);
		}
	}
}
