/*
 * Commits the order named by the command through the order engine, using the command's user
 * configuration; Run only delegates to WriteToStore, and nothing is dispatched or returned.
 */
using System;
using System.Threading.Tasks;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Payment;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	/// <summary>
	/// Commits an already existing order; the work is synchronous.
	/// </summary>
	internal class CommitOrderCommandRunner : CommandRunner<CommitOrderCommand>
	{
		public override void Run()
		{
			WriteToStore();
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
