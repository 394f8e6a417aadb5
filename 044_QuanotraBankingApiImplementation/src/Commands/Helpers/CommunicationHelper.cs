/*
 * Holds one shared instance, created on first access, that ends and stores login sessions through
 * the contract engine taken from the processing context. Logout reads each contract's stored
 * session, sends a remote logout for the two e-finance session types, and deletes the stored
 * session. The save methods store the session under the contract id and, for Clx sessions, also
 * hand it to ClxHelper to store its refresh token.
 */
using System;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Storage.Log;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Transmission.PostFinance;
using Quanotra.Banking.Transmission.Exceptions;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal class CommunicationHelper
    {
        private static CommunicationHelper instance;

        public static CommunicationHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CommunicationHelper();
                }
                return instance;
            }
        }

        private CommunicationHelper()
        {
        }

        /// <summary>
        /// Ids are handled one at a time, so a failure on one id is logged and the loop goes on
        /// with the next; an empty id list does nothing. RetrieveSession is called outside the try,
        /// so an exception from it escapes and stops the remaining ids.
        /// </summary>
        public void Logout(ProcessingContext context, params Guid[] contractIds)
        {
            var contractEngine = context.Provider.Get<ITransmissionContractEngine>();
            
            foreach (var contractId in contractIds)
            {
                var session = contractEngine.RetrieveSession(context.Config, contractId);
                try
                {
                    // With no stored session there is nothing to end or delete.
                    if (session != null)
                    {
                        // Only the two e-finance types get a remote logout; other session types
                        // fall through and are just deleted locally.
                        switch (session.Type)
                        {
                            case ContractType.PostFinanceEFinance:
                            case ContractType.EFinance:
                            {
                                InterfaceProvider.Provide<IEFinanceSigner>()
                                                 .Logout(context.Config, session, context.Token)
                                                 .RunSync();
                                break;
                            }
                        }

                        // Deletion follows the remote logout inside the try, so if that logout
                        // throws (including on an expired session) the stored session is kept.
                        contractEngine.DeleteSession(context.Config, contractId);
                    }
                }
                catch (SessionExpiredException)
                {
                    context.Logger.WriteLine(context.Config, "Session of {0} contract ({1}) has expired during logout", session?.Type, contractId);
                }
                catch (Exception ex)
                {
                    context.Logger.WriteLine(context.Config, "Error logging out contract {0} ({1})", session?.Type, contractId);
                    context.Logger.WriteLine(context.Config, ex);
                }
            }
        }

        public void SaveSession(ProcessingContext context, Guid contractId, ILoginSession session)
        {
            context.Provider.Get<ITransmissionContractEngine>()
                .SaveSession(context.Config, contractId, session);

            // Clx sessions also refresh their stored token; a token that was never stored is not
            // created here.
            if (session.Type == ContractType.Clx)
            {
                ClxHelper.Instance.SaveRefreshToken(context, contractId, session, avoidIfNotAlreadySaved: true);
            }
        }
        
        /// <summary>
        /// Same as the id overload, but takes the contract object so the Clx token step receives
        /// the contract itself.
        /// </summary>
        public void SaveSession(ProcessingContext context, ITransmissionContract contract, ILoginSession session)
        {
            context.Provider.Get<ITransmissionContractEngine>()
                .SaveSession(context.Config, contract.Identification, session);

            if (session.Type == ContractType.Clx)
            {
                ClxHelper.Instance.SaveRefreshToken(context, contract as IClxContract, session, avoidIfNotAlreadySaved: true);
            }
        }

        /// <summary>
        /// Unlike SaveSession, the caller chooses whether to store the refresh token, and it is
        /// written even when none was stored before.
        /// </summary>
        public void SaveClxSession(ProcessingContext context, ITransmissionContract contract, ILoginSession session, bool saveRefreshToken)
        {
            // The session is stored before the token, so a failing token save still leaves the new
            // session in place.
            context.Provider.Get<ITransmissionContractEngine>()
                .SaveSession(context.Config, contract.Identification, session);

            if (saveRefreshToken)
            {
                ClxHelper.Instance.SaveRefreshToken(context, contract as IClxContract, session, avoidIfNotAlreadySaved: false);
            }
        }
    }
}
