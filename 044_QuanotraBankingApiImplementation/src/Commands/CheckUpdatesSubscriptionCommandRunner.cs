/*
 * Asks UpdatesSubscriptionHelper for the subscription state of the user's Issuer and dispatches it
 * as a blocking event; a null state dispatches nothing.
 */
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Api.Responses;
using System.Reactive.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	internal class CheckUpdatesSubscriptionCommandRunner : CommandRunner<CheckUpdatesSubscriptionCommand>
	{

		public override void Run()
		{
			var state = UpdatesSubscriptionHelper.Instance.Check(this.NewProcessingContext(), this.Command.UserConfig.Issuer);

			if (state != null)
			{
				this.DispatchEvent(new UpdatesSubscriptionStateEvent(state), true);
			}
		}
	}
}
