/*
 * Wraps a command dispatch queue obtained from IDispatchQueueFactory. Send feeds a command in,
 * GetCommands exposes the queue as an observable for the dispatcher to drain, and Dispose releases
 * the queue.
 */
using System;
using System.Threading.Tasks;

using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Utils;

namespace Quanotra.Banking.Shell.Backend
{
    internal class CommandQueue : IDisposable
    {
        public CommandQueue()
        {
            this.CommandsQueue = InterfaceProvider.Provide<IDispatchQueueFactory>().Create<ICommand>();
        }

        public void Dispose()
        {
            CommandsQueue.Dispose();
        }

        public async Task Send(ICommand command)
        {
            await this.CommandsQueue.Feed(command);
        }

        public IObservable<ICommand> GetCommands()
        {
            return this.CommandsQueue.Get();
        }

        private readonly IDispatchQueue<ICommand> CommandsQueue;
    }
}
