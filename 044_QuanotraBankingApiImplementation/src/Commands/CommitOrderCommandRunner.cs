using System;
using System.Threading.Tasks;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Payment;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	/// <summary>
	/// Commits an already existing order; the work is synchronous and Run only wraps it in a task.
	/// </summary>
	internal class CommitOrderCommandRunner : CommandRunner<CommitOrderCommand>
	{
		public override async Task Run()
		{
			WriteToStore();
			await Task.FromResult(true);
		}

		private void WriteToStore()
		{
			EngineProvider
				.Get<IOrderEngine>()
				.CommitOrder(
					this.Command.UserConfig,
					this.Command.OrderId);
		}
	}
}
