/*
 * Messaging-protocol counterpart of HttpBackendModule, exposed as a lazily created singleton. It
 * can be launched only when messaging is the selected protocol, whereas the HTTP module also
 * launches for communication logging. Start, Dispose and Quit have empty bodies.
 */
using System;
using System.Threading.Tasks;
using Quanotra.Banking.Shell.Communication;

namespace Quanotra.Banking.Shell.Backend
{
    internal class MessagingBackendModule : IDisposable
    {
        public static MessagingBackendModule Instance
        {
            get
            {
                if (MessagingBackendModule.instance is null)
                {
                    MessagingBackendModule.instance = new MessagingBackendModule();
                }

                return MessagingBackendModule.instance;
            }
        }

        public static bool IsLaunchable()
        {
            return ProgramOptions.Instance.CommunicationProtocol == CommunicationProtocol.Messaging;
        }

        public void Start(Guid ownInstanceId, Guid? parentInstanceId)
        {
        }

        public void Dispose()
        {
        }

        public static async Task Quit(string data)
        {
            await Task.FromResult(true);
        }

        private static MessagingBackendModule instance;

        private MessagingBackendModule()
        {
        }
    }
}
