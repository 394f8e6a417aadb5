using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Engine.Notification
{
    /// <summary>
    /// Notifications attached to elements, by namespace.
    /// </summary>
    public interface INotificationEngine : IEngine
    {
        void DeleteNotifications(IUserConfig config, string[] namespaces, bool removeChildren);
        void AddElementsNotifications(IUserConfig config, string nameSpace, string[] elementsIds);
    }
}
