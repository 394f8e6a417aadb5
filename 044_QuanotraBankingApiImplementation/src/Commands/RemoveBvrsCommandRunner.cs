/*
 * Removes the command's BVRs through the BVR engine, chunk by chunk via
 * ChunkifyAndDispatchProgression. Unlike the delete and restore runners, it builds no processing
 * context.
 */
using System.Linq;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Engine.Bvr;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	internal class RemoveBvrsCommandRunner : CommandRunner<RemoveBvrsCommand>
	{
		public override void Run()
		{
			var engine = EngineProvider.Get<IBvrEngine>();

			Command.BvrsIds.ChunkifyAndDispatchProgression(Completion, ids =>
			{
				engine.RemoveBvrs(Command.UserConfig, ids.ToArray());
			}, Token);
		}
	}
}
