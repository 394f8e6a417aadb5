/*
 * Base for commands. It keeps the id, user config, type and a context that can be replaced after
 * creation. Subclasses override the defaults: Check only rejects a missing user config, and a
 * command is neither stateless nor async unless overridden.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal abstract class Command : ICommand
    {
        public Command(Guid identification, IUserConfig userConfig, IContext context, CommandType type)
        {
            this.Identification = identification;
            this.UserConfig = userConfig;
            this.Type = type;
            this.Context = context;
        }

		public virtual void Check()
        {
            // Subclass overrides should call this base so that a null UserConfig still throws.
            if( this.UserConfig==null )
            {
                throw new ArgumentNullException("UserConfig");
            }
        }

        public virtual bool IsStateless()
        {
            return false;
        }

        public virtual bool IsAsync()
        {
            return false;
        }

        public Guid Identification
        {
            get;
        }

        public IUserConfig UserConfig
        {
            get;
        }

        public CommandType Type
        {
            get;
        }

        public IContext Context
        {
            get;
            set;
        }
    }
}
