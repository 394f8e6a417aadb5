/*
 * Process-wide settings store. Program fills its properties during startup, and later code such as
 * ResponseSender and ServerLauncher reads them through the lazily created Instance.
 * DefaultCommunicationProtocol is the fallback CheckUseCommunication uses when configuration names
 * no protocol or "Default".
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Core;
using Quanotra.Banking.Base.Crypto;

namespace Quanotra.Banking.Shell
{
    #nullable enable

    class ProgramOptions
    {


        /// <summary>
        /// Null unless -c supplied a readable key file with a non-blank encryption key.
        /// </summary>
        public ISecurityInfo? SecurityInfo
        {
            get; set;
        }


        public bool Shared
        {
            get; set;
        }


        public bool LogCommunication
        {
            get; set;
        }


        public CommunicationProtocol CommunicationProtocol
        {
            get; set;
        }


        public static ProgramOptions Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ProgramOptions();
                }

                return instance;
            }
        }


        private ProgramOptions()
        {
            SecurityInfo = null;
            Shared = false;
            LogCommunication = false;
        }


        public static CommunicationProtocol DefaultCommunicationProtocol()
        {
            var platform = InterfaceProvider.Provide<IPlatform>();

            if (platform.IsRunningOnWindows())
            {
                return CommunicationProtocol.Http;
            }

            return CommunicationProtocol.Http;
        }


        #region Instance fields


        private static ProgramOptions? instance = null;


        #endregion
    }
}
