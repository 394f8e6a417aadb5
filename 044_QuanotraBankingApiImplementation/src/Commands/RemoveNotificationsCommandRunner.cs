/*
 * Deletes the notifications in the command's namespaces for its user configuration through the
 * notification engine, passing the RemoveChildren flag on unchanged.
 */
namespace Quanotra.Banking.Api.Implementation.Commands
{
	using Quanotra.Banking.Engine.Notification;

    /// <summary>
    /// Run the RemoveNotificationsCommand.
    /// </summary>
    internal class RemoveNotificationsCommandRunner : CommandRunner<RemoveNotificationsCommand>
	{
		public override void Run()
		{
			var notificationEngine = EngineProvider.Get<INotificationEngine>();
			notificationEngine.DeleteNotifications(
				this.Command.UserConfig,
				this.Command.Namespaces,
				this.Command.RemoveChildren);
		}
	}
}
