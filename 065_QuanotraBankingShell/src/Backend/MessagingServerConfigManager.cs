using System;

namespace Quanotra.Banking.Shell.Backend
{
    /// <summary>
    /// Endpoint of the messaging transport: the window handle the front end posts to, and routes
    /// named as for Http. No window is created, so the handle stays zero.
    /// </summary>
    internal class MessagingServerConfigManager
    {
        public static MessagingServerConfigManager Instance => MessagingServerConfigManager.instance;

        public IntPtr Hwnd { get; set; }

        public string GetRelativeRoute(string verb, bool version = true)
        {
            return HttpServerConfigManager.Instance.GetRelativeRoute(verb, version);
        }

        private MessagingServerConfigManager()
        {
            this.Hwnd = IntPtr.Zero;
        }

        private static readonly MessagingServerConfigManager instance = new MessagingServerConfigManager();
    }
}
