/*
 * Runs an add-elements-notifications command by fetching the notification engine and passing it
 * the command's user configuration, namespace and element ids as they are.
 */
using Quanotra.Banking.Engine.Notification;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class AddElementsNotificationsCommandRunner : CommandRunner<AddElementsNotificationsCommand>
    {
        public override void Run()
        {
            var notificationEngine = EngineProvider.Get<INotificationEngine>();
            notificationEngine.AddElementsNotifications(this.Command.UserConfig, this.Command.Namespace, this.Command.ElementsIds);
        }
    }
}
