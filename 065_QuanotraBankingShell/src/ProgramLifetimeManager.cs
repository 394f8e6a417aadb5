/*
 * Holds one CancellationTokenSource whose token signals program shutdown. Exit cancels it, and the
 * shell's polling loops stop once GetToken reports cancellation. The instance is created on first
 * access.
 */
using System;
using System.Threading;

namespace Quanotra.Banking.Shell
{
    class ProgramLifetimeManager
    {
        private ProgramLifetimeManager()
        {
            CancellationSource = new CancellationTokenSource();
        }


        public CancellationToken GetToken()
        {
            return CancellationSource.Token;
        }


        /// <summary>
        /// Exceptions from Cancel are swallowed, so any shutdown path can call Exit; repeated calls
        /// after cancellation change nothing.
        /// </summary>
        public void Exit()
        {
            try
            {
                CancellationSource.Cancel();
            }
            catch (Exception)
            {
                //Nothing to do
            }
        }


        public static ProgramLifetimeManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ProgramLifetimeManager();
                }

                return instance;
            }
        }


        #region Instance fields


        private static ProgramLifetimeManager? instance = null;
        private readonly CancellationTokenSource CancellationSource;


        #endregion
    }
}
