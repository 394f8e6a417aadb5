using System;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Commands
{
    /// <summary>
    /// The main interface to send commands to [the API](Quanotra.Banking.Api.IService)
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// Wether it needs to access [all data](Quanotra.Banking.Store.IStore.Session). It is used to determine the error recowering
        /// </summary>
        bool IsStateless();

        /// <summary>
        /// Wether it uses [async methods](Quanotra.Banking.Store.IStore.SessionAsync). It is used to determine the error recowering
        /// </summary>
        bool IsAsync();
        /// <summary>
        /// Responses refer back to the command through IResponse.CommandId.
        /// </summary>
        Guid Identification { get; }
        IUserConfig UserConfig { get; }
        CommandType Type { get; }
        /// <summary>
        /// Settable so the context can be replaced after the command is built.
        /// </summary>
        IContext Context { get; set; }
    }
}
