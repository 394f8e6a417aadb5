/*
 * Runs commands through a shared base. SetContext must come before Run or RunAsync, because every
 * member reads the fields it sets. The base gates its members by command kind: stateless commands
 * cannot reach the infrastructure, engines or settings. Async commands cannot use the observer,
 * the token, DispatchEvent or DispatchWarning. NewProcessingContext packages what the command may
 * use into the context that helpers receive.
 */
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Engine;
using Quanotra.Banking.Infrastructure;
using Quanotra.Banking.Storage.Log;
using System;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading;

namespace Quanotra.Banking.Api.Implementation.Commands
{

	internal interface ICommandRunner<in TCommand> where TCommand : ICommand
	{
		void SetContext(TCommand command, IInfrastructure infrastructure, IObserver<IApiResponse> observer, ISecurityInfo securityInfo, CancellationToken ct);
		void Run();
		IObservable<IApiResponse> RunAsync();
	}

	/// <summary>
	/// Implements ICommandRunner&lt;ICommand&gt;, so any runner can be held through one interface
	/// type. SetContext casts the command to T and throws when it is of another type.
	/// </summary>
	internal abstract class CommandRunner<T> : ICommandRunner<ICommand>
	{

		protected T Command;

		protected ILogger Logger;

		protected ISecurityInfo SecurityInfo;

		protected CommandCompletion Completion;


		protected CancellationToken token;

		protected IInfrastructure infrastructure;

		protected IObserver<IApiResponse> observer;

		public void SetContext(ICommand command, IInfrastructure infrastructure, IObserver<IApiResponse> observer, ISecurityInfo securityInfo, CancellationToken ct)
		{
			this.Command = (T) command;
			this.infrastructure = infrastructure;
			this.observer = observer;
			this.SecurityInfo = securityInfo;
			this.token = ct;
			// Stateless commands get the stateless form of the logger.
			this.Logger = command.IsStateless() ? InterfaceProvider.Provide<ILogger>().AsStateless() : InterfaceProvider.Provide<ILogger>();
			this.Completion = new CommandCompletion(observer, command, ct);
        }

		public virtual void Run()
		{
		}

		public virtual IObservable<IApiResponse> RunAsync()
		{
			return Observable.Empty<IApiResponse>();
		}

		protected void DispatchEvent(IEvent evt, bool blocking = true)
		{
			// The event carries the command's identification and user config so it can be matched
			// to its request. Because it goes through Observer, this throws for async commands.
			var requestId = ((ICommand) this.Command).Identification;
			var config = ((ICommand) this.Command).UserConfig;

			this.Observer.OnNext(ResponseConstructor.GenerateEvent(config, requestId, evt, blocking));
		}

		protected void DispatchWarning(WarningCode code, string message)
		{
			var requestId = ((ICommand) this.Command).Identification;
			var config = ((ICommand) this.Command).UserConfig;

			this.Observer.OnNext(ResponseConstructor.GenerateEvent(config, requestId, new WarningEvent(code, message), true));
		}

		protected Engine.IEngineProvider EngineProvider
		{
			get => this.Infrastructure.GetProvider();
		}

		protected ISettings Settings
		{
			get => this.Infrastructure.GetSettings();
		}

		/// <summary>
		/// Throws for stateless commands. EngineProvider and Settings read through it, so they
		/// throw as well.
		/// </summary>
		protected IInfrastructure Infrastructure
		{
			get
			{
				if (((ICommand) this.Command).IsStateless())
				{
					throw new InvalidOperationException("Cannot access Infrastructure from a stateless command");
				}

				return this.infrastructure;
			}
		}

		protected IObserver<IApiResponse> Observer
		{
			get
			{
				if (((ICommand) this.Command).IsAsync())
				{
					throw new InvalidOperationException("Cannot access Observer from an async command");
				}

				return this.observer;
			}
		}

		protected CancellationToken Token
		{
			get
			{
				if (((ICommand) this.Command).IsAsync())
				{
					throw new InvalidOperationException("Cannot access Token from an async command");
				}

				return this.token;
			}
		}

		protected ProcessingContext NewProcessingContext()
        {
			var command = (this.Command as Implementation.Commands.Command);

			// Reads a UserConfig property by reflection, public or not, so a command type without
			// one gets a null config rather than an error.
			var userConfig = command.GetType().GetTypeInfo().GetProperty("UserConfig", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) != null ? ((IUserConfig) command.GetType().GetTypeInfo().GetProperty("UserConfig", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(command)) : null;
			// Stateless commands get a null engine provider and null settings, which keeps the
			// Infrastructure getter from throwing. Async commands get CancellationToken.None
			// because Token throws for them. The two dispatch delegates still go through Observer
			// when they are invoked.
			return new ProcessingContext(command.IsStateless(), userConfig, !command.IsStateless() ? this.EngineProvider : null, !command.IsStateless() ? this.Settings : null,
				this.DispatchWarning, this.DispatchEvent, this.SecurityInfo, !command.IsAsync() ? this.Token : CancellationToken.None, this.Logger);
        }
	}
}
